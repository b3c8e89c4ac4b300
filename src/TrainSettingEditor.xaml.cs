using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Properties;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation
{
    /// <summary>
    /// TrainSettingEditor.xaml の相互作用ロジック
    /// </summary>
    public partial class TrainSettingEditor : Window
    {
        /// <summary>
        /// ViewModel を取得または設定します。
        /// </summary>
        public TrainSettingEditorViewModel ViewModel
        {
            // Returns null when the DataContext is not a TrainSettingEditorViewModel, and the handlers
            // below assume it is set.
            get { return DataContext as TrainSettingEditorViewModel; }
            internal set
            {
                DataContext = value;
                // The CollectionViewSources live in Resources, outside the element tree, so their
                // Source is handed over here rather than through a binding.
                ((CollectionViewSource)Resources["TrainNames"]).Source = value?.TrainNamesSelection;
                ((CollectionViewSource)Resources["ServiceInfos"]).Source = value?.ServiceInfosSelection;
                ((CollectionViewSource)Resources["Destinations"]).Source = value?.DestinationsSelection;
            }
        }

        public static Dictionary<Side, String> SideEnumDictionary
        {
            get;
            private set;
        }

        public static Dictionary<Direction, String> DirectionEnumDictionary
        {
            get;
            private set;
        }

        static TrainSettingEditor()
        {
            SideEnumDictionary = new Dictionary<Side, string>()
            {
                {Side.Left, "左側"},
                {Side.Right, "右側"}
            };

            DirectionEnumDictionary = new Dictionary<Direction, string>()
            {
                {Direction.Forward, "順方向"},
                {Direction.Opposite, "逆方向"}
            };
        }

        public TrainSettingEditor()
        {
            InitializeComponent();
        }

        private void OpenFileDialog_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.DeviceSettingsDirectory;
            fileDialog.FileName = File.Exists(ViewModel.FileInfo.DeviceSettingFile) ? Path.GetFileName(ViewModel.FileInfo.DeviceSettingFile) : string.Empty;
            fileDialog.Filter = "XML ファイル(.xml)|*.xml|すべてのファイル(*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                // The view model stores the path relative to the application folder, or as an
                // absolute local path outside it.
                ViewModel.DeviceSettingFile = fileDialog.FileName;
            }
        }

        private void UpdateFileInfo_Click(object sender, RoutedEventArgs e)
        {
            // Click runs before the button's command. Rebuilding the selection lists clears the
            // ref combo boxes, which would write -2 into the selected station's refs, so the
            // station is unselected first.
            Route.SelectedIndex = -1;
        }

        private void SaveAs()
        {
            var fileDialog = new SaveFileDialog();
            fileDialog.Title = "ファイル名を指定して保存";
            fileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.TrainSettingsDirectory;
            fileDialog.FileName = File.Exists(ViewModel.FileInfo.TrainSettingFile) ? Path.GetFileName(ViewModel.FileInfo.TrainSettingFile) : string.Empty;
            fileDialog.Filter = "XML ファイル(.xml)|*.xml|すべてのファイル(*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                Uri baseDirectory = new Uri(AppDomain.CurrentDomain.BaseDirectory, UriKind.Absolute);
                Uri target = new Uri(fileDialog.FileName, UriKind.Absolute);
                // TrainSettingFile must be set before SaveFile so the save goes to the chosen path:
                // relative to the application folder, or an absolute local path outside it.
                ViewModel.FileInfo.TrainSettingFile = baseDirectory.IsBaseOf(target)
                    ? Uri.UnescapeDataString(baseDirectory.MakeRelativeUri(target).ToString()).Replace('/', '\\')
                    : target.LocalPath;
                ViewModel.SaveFile();
                DialogResult = true;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // An existing route file is overwritten in place; a new or missing one goes through
            // Save As.
            if (File.Exists(ViewModel.FileInfo.TrainSettingFile))
            {
                ViewModel.SaveFile();
                // Setting DialogResult closes the window and only works when it was opened with
                // ShowDialog.
                DialogResult = true;
                return;
            }

            SaveAs();
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAs();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // This filter is shared by four lists and hides entries marked "NoChange"; every item
            // must be a TrainInfoSetting.
            e.Accepted = (e.Item as TrainInfoSetting).MetaData as string != "NoChange";
        }
    }
}
