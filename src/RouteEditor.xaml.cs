using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation
{
    /// <summary>
    /// RouteEditor.xaml の相互作用ロジック
    /// </summary>
    public partial class RouteEditor : Window
    {
        /// <summary>
        /// ViewModel を取得または設定します。
        /// </summary>
        public RouteEditorViewModel ViewModel
        {
            // Returns null when the DataContext is not a RouteEditorViewModel, and the handlers
            // below assume it is set.
            get { return DataContext as RouteEditorViewModel; }
            internal set { DataContext = value; }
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

        static RouteEditor()
        {
            SideEnumDictionary = new Dictionary<Side, string>()
            {
                {Side.Left, "左側"},
                {Side.Right, "右側"}
            };

            DirectionEnumDictionary = new Dictionary<Direction, string>()
            {
                {Direction.Normal, "順方向"},
                {Direction.Rev, "逆方向"}
            };
        }

        public RouteEditor()
        {
            InitializeComponent();
        }

        private void OpenFileDialog_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "DisplayDeviceSetting";
            fileDialog.FileName = File.Exists(ViewModel.FileInfo.DisplayDeviceSettingFile) ? Path.GetFileName(ViewModel.FileInfo.DisplayDeviceSettingFile) : string.Empty;
            fileDialog.Filter = "XML ファイル(.xml)|*.xml|すべてのファイル(*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                // This relies on BaseDirectory ending in a separator; without it, the last folder
                // would count as a file name and drop out of the relative path.
                Uri myCurrentDir = new Uri(AppDomain.CurrentDomain.BaseDirectory, UriKind.Absolute);
                Uri target = new Uri(fileDialog.FileName, UriKind.Absolute);
                // The path is stored relative to the application folder, with separators turned
                // back into backslashes.
                ViewModel.FileInfo.DisplayDeviceSettingFile = myCurrentDir.MakeRelativeUri(target).ToString().Replace('/', '\\');
            }
        }

        private void SaveAs()
        {
            var fileDialog = new SaveFileDialog();
            fileDialog.Title = "ファイル名を指定して保存";
            fileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "Routes";
            fileDialog.FileName = File.Exists(ViewModel.FileInfo.RouteFile) ? Path.GetFileName(ViewModel.FileInfo.RouteFile) : string.Empty;
            fileDialog.Filter = "XML ファイル(.xml)|*.xml|すべてのファイル(*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                Uri myCurrentDir = new Uri(AppDomain.CurrentDomain.BaseDirectory, UriKind.Absolute);
                Uri target = new Uri(fileDialog.FileName, UriKind.Absolute);
                // RouteFile must be set before SaveFile so the save goes to the chosen path.
                ViewModel.FileInfo.RouteFile = myCurrentDir.MakeRelativeUri(target).ToString().Replace('/', '\\');
                ViewModel.SaveFile();
                DialogResult = true;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // An existing route file is overwritten in place; a new or missing one goes through
            // Save As.
            if (File.Exists(ViewModel.FileInfo.RouteFile))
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
            // must be a MultiLanguageText.
            e.Accepted = (e.Item as MultiLanguageText).MetaData as string != "NoChange";
        }
    }
}
