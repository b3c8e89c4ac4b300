/*
 * Code-behind for the main display window. Unlike ControlWindow, it creates no view model, so
 * ViewModel stays null until a caller assigns one through the internal setter.
 */
using System.Windows;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// ViewModel を取得または設定します。
        /// </summary>
        public NextStationViewModel ViewModel
        {
            get { return DataContext as NextStationViewModel; }
            internal set { DataContext = value; }
        }

        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
