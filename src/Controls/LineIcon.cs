/*
 * A WPF control with no visuals of its own: its look comes from a theme style found through its
 * own type, and it only holds dependency properties for that template to bind to. The properties
 * give the icon kind, two line brushes, a letter brush and the letter text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelveDor.NextStation.Controls
{
    public class LineIcon :Control
    {
        /// <summary>
        /// Defaults to LineIconKey.LineColor, so an icon with no IconType set shows that variant.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty
            = DependencyProperty.Register("IconType", typeof(LineIconKey), typeof(LineIcon), new PropertyMetadata(LineIconKey.LineColor));

        /// <summary>
        /// The three Brush properties register empty metadata, so each is null until a style,
        /// setter or binding supplies a brush.
        /// </summary>
        public static readonly DependencyProperty PrimaryLineColorProperty
            = DependencyProperty.Register("PrimaryLineColor", typeof(Brush), typeof(LineIcon), new PropertyMetadata());

        public static readonly DependencyProperty SecondaryLineColorProperty
            = DependencyProperty.Register("SecondaryLineColor", typeof(Brush), typeof(LineIcon), new PropertyMetadata());

        public static readonly DependencyProperty LineLetterColorProperty
            = DependencyProperty.Register("LineLetterColor", typeof(Brush), typeof(LineIcon), new PropertyMetadata());

        /// <summary>
        /// Defaults to an empty string rather than null, so a template that binds text to it shows
        /// nothing when it is unset.
        /// </summary>
        public static readonly DependencyProperty LineLetterProperty
            = DependencyProperty.Register("LineLetter", typeof(string), typeof(LineIcon), new PropertyMetadata(string.Empty));


        static LineIcon()
        {
            // Makes WPF look up the theme style keyed to LineIcon instead of the one for the base
            // Control; without it the control has no template and draws nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LineIcon), new System.Windows.FrameworkPropertyMetadata(typeof(LineIcon)));
        }

        public LineIconKey IconType
        {
            get { return (LineIconKey)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        public Brush PrimaryLineColor
        {
            get { return (Brush)GetValue(PrimaryLineColorProperty); }
            set { SetValue(PrimaryLineColorProperty, value); }
        }

        public Brush SecondaryLineColor
        {
            get { return (Brush)GetValue(SecondaryLineColorProperty); }
            set { SetValue(SecondaryLineColorProperty, value); }
        }

        public Brush LineLetterColor
        {
            get { return (Brush)GetValue(LineLetterColorProperty); }
            set { SetValue(LineLetterColorProperty, value); }
        }

        public string LineLetter
        {
            get { return (string)GetValue(LineLetterProperty); }
            set { SetValue(LineLetterProperty, value); }
        }
    }
}
