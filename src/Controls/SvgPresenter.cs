/*
 * Draws an SVG file, named by the Source path, into an Image part of the control's template.
 * Loading goes through a static cache keyed by full path and shared by every instance, so each
 * file is parsed once with SharpVectors and its Drawing is reused. A Source set before the
 * template exists is held until OnApplyTemplate finds the ImageHost part and calls ChangeSource;
 * later changes go straight to ChangeSource.
 */
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelveDor.NextStation.Controls
{
    public class SvgPresenter : Control
    {
        /// <summary>
        /// One settings object is passed to every reader this class creates.
        /// </summary>
        private static WpfDrawingSettings Setting = new WpfDrawingSettings() { IncludeRuntime = false };
        /// <summary>
        /// Parsed drawings keyed by absolute path. Entries are only ever added, so a file is read
        /// from disk just once per process.
        /// </summary>
        private static Dictionary<string, Drawing> SvgDrawingDictionary = new Dictionary<string, System.Windows.Media.Drawing>();

        public static readonly DependencyProperty SourceProperty
            = DependencyProperty.Register("Source", typeof(string), typeof(SvgPresenter), new PropertyMetadata(string.Empty, OnSourceChanged));


        static SvgPresenter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SvgPresenter), new System.Windows.FrameworkPropertyMetadata(typeof(SvgPresenter)));
        }

        private static Drawing Load(string filePath)
        {
            // Converting to a full path lets relative and absolute spellings of the same file
            // share one cache entry; relative paths resolve against the process's current
            // directory.
            filePath = System.IO.Path.GetFullPath(filePath);
            // The existence check comes before the cache lookup, so a missing file throws even if
            // it was cached earlier.
            if(!System.IO.File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }
            if (!SvgDrawingDictionary.ContainsKey(filePath))
            {
                // The reader is given the SVG file's own directory.
                using (var reader = new FileSvgReader(false, false, new DirectoryInfo(Path.GetDirectoryName(filePath)), Setting))
                {
                    reader.Read(filePath);

                    SvgDrawingDictionary.Add(filePath, reader.Drawing);
                }
            }

            return SvgDrawingDictionary[filePath];
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as SvgPresenter;
            // テンプレートの適用前は ImageHost がまだないので、OnApplyTemplate が反映する。
            if (presenter.ImageHost != null) presenter.ChangeSource();
        }

        private System.Windows.Controls.Image ImageHost { get; set; }

        private void ChangeSource()
        {
            // An empty Source returns early and leaves whatever image is already shown; it does
            // not clear ImageHost.
            if(string.IsNullOrEmpty(this.Source))
            {
                return;
            }

            // Each change wraps the cached Drawing in a new DrawingImage; a missing file surfaces
            // here as the FileNotFoundException from Load.
            ImageHost.Source = new DrawingImage(Load(this.Source));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The SVG only appears if the template contains an Image named ImageHost.
            this.ImageHost = this.Template.FindName("ImageHost", this) as System.Windows.Controls.Image;
            this.ChangeSource();
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
