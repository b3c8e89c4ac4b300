/*
 * A Grid that builds its row and column definitions from the integer Rows and Columns properties,
 * trimming or appending definitions whenever either changes. New columns get a star width (equal
 * shares) or an auto width depending on DistributesColumnWidthEqually, and changing that flag
 * resizes every existing column the same way. When DistributesBlankSpace is set, the Loaded
 * handler turns the measured column widths into fixed pixel widths that together fill ActualWidth,
 * in proportion to each column's size.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PelveDor.NextStation.Controls
{
    public class TransferDisplayGrid : Grid
    {
        static TransferDisplayGrid()
        {
            // コントロールが既定のスタイルを使用することを指定する
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransferDisplayGrid), new System.Windows.FrameworkPropertyMetadata(typeof(TransferDisplayGrid)));
        }

        public TransferDisplayGrid() : base()
        {
            // Width redistribution happens only on Loaded; later size changes of the grid do not
            // trigger it.
            this.Loaded += TransferDisplayGrid_Loaded;
        }

        /// <summary>
        /// 読み込み時に、各列の現在の幅の比率に応じてグリッド全体の幅を各列へ配分します。
        /// </summary>
        private void TransferDisplayGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // 余白を配分する設定で画面サイズが定まったときに
            if (this.DistributesBlankSpace && !double.IsNaN(this.ActualWidth) && !double.IsInfinity(this.ActualWidth))
            {
                // 全列の幅を合算して。
                var all = this.ColumnDefinitions.Sum(d => d.ActualWidth);

                // A zero total, with no columns or nothing measured yet, is skipped so the
                // division below never divides by zero.
                if (all > 0d)
                {
                    // Example: ActualWidth 300 with columns measuring 50 and 100 (total 150) gives
                    // fixed widths of 100 and 200. These pixel widths replace any star or auto
                    // sizing the columns had.
                    foreach (var item in this.ColumnDefinitions)
                    {
                        // 全体に対する列の幅の割合でグリッドの幅を配分する。
                        item.Width = new GridLength(this.ActualWidth * item.ActualWidth / all);
                    }
                }
            }
        }

        /// <summary>
        /// Changing Rows runs OnRowsChanged, which resizes RowDefinitions to match; the default 0
        /// means no explicit rows.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(TransferDisplayGrid), new PropertyMetadata(0, OnRowsChanged));
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(TransferDisplayGrid), new PropertyMetadata(0, OnColumnsChanged));

        /// <summary>
        /// Removes surplus definitions from the end, then appends plain RowDefinitions until the
        /// count equals Rows; rows that remain keep their own settings.
        /// </summary>
        private void SetRowDefinition()
        {
            if (this.Rows < this.RowDefinitions.Count)
            {
                this.RowDefinitions.RemoveRange(this.Rows, this.RowDefinitions.Count - this.Rows);
            }
            while (this.Rows > this.RowDefinitions.Count)
            {
                this.RowDefinitions.Add(new RowDefinition());
            }
        }

        /// <summary>
        /// Trims the same way as rows. Only appended columns get the Star or Auto width, and
        /// columns that remain keep theirs until DistributesColumnWidthEqually changes.
        /// </summary>
        private void SetColumnDefinition()
        {
            if (this.Columns < this.ColumnDefinitions.Count)
            {
                this.ColumnDefinitions.RemoveRange(this.Columns, this.ColumnDefinitions.Count - this.Columns);
            }
            while (this.Columns > this.ColumnDefinitions.Count)
            {
                // With Star the value 1 gives every such column an equal share of the space; with
                // Auto the 1 has no effect and the column sizes to its content.
                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, DistributesColumnWidthEqually ? GridUnitType.Star : GridUnitType.Auto) });
            }
        }

        /// <summary>
        /// Rewrites the width of every column, which also discards pixel widths written by the
        /// Loaded redistribution.
        /// </summary>
        private void SetColumnWidthUnitType()
        {
            foreach (var item in this.ColumnDefinitions)
            {
                item.Width = new GridLength(1, DistributesColumnWidthEqually ? GridUnitType.Star : GridUnitType.Auto);
            }
        }

        private static void OnRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferDisplayGrid).SetRowDefinition();
        }

        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferDisplayGrid).SetColumnDefinition();
        }

        /// <summary>
        /// Read only in the Loaded handler and has no change callback, so setting it later has no
        /// effect until Loaded fires again.
        /// </summary>
        public bool DistributesBlankSpace
        {
            get { return (bool)GetValue(DistributesBlankSpaceProperty); }
            set { SetValue(DistributesBlankSpaceProperty, value); }
        }

        /// <summary>
        /// <see cref="DistributesBlankSpace"/>依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty DistributesBlankSpaceProperty = DependencyProperty.Register("DistributesBlankSpace", typeof(bool), typeof(TransferDisplayGrid), new PropertyMetadata(false));

        public bool DistributesColumnWidthEqually
        {
            get { return (bool)GetValue(DistributesColumnWidthEquallyProperty); }
            set { SetValue(DistributesColumnWidthEquallyProperty, value); }
        }

        /// <summary>
        /// <see cref="DistributesColumnWidthEqually"/>依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty DistributesColumnWidthEquallyProperty = DependencyProperty.Register("DistributesColumnWidthEqually", typeof(bool), typeof(TransferDisplayGrid), new PropertyMetadata(false, OnDistributesColumnWidthEquallyChanged));

        /// <summary>
        /// This rewrites every column and SetColumnDefinition reads the flag for new ones, so the
        /// widths end up the same whichever of Columns and this flag is set first.
        /// </summary>
        private static void OnDistributesColumnWidthEquallyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferDisplayGrid).SetColumnWidthUnitType();
        }
    }
}
