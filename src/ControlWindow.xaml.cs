/*
 * Code-behind for the control window. It creates its own ControlWindowViewModel as the DataContext
 * and forwards each button click and the window's closing to that view model; the editor call
 * receives true for a new train setting and false to edit the current one.
 */
using System;
using System.Windows;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation
{
    /// <summary>
    /// ControlWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ControlWindow : Window
    {
        /// <summary>
        /// ViewModel を取得または設定します。
        /// </summary>
        public ControlWindowViewModel ViewModel
        {
            // The cast uses as, so this returns null if the DataContext is ever replaced with an
            // object of another type.
            get { return DataContext as ControlWindowViewModel; }
            internal set { DataContext = value; }
        }

        public ControlWindow()
        {
            InitializeComponent();
            ViewModel = new ControlWindowViewModel();
        }

        private void EditTrainSetting_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowTrainSettingEditor(false);
        }

        private void NewTrainSetting_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowTrainSettingEditor(true);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // 表示ウィンドウをすべて閉じる
            ViewModel.CloseAllWindows();
        }
    }
}
