/*
 * A control with no visuals of its own that shows one TransferDisplayRoot. Setting Source copies
 * it into DataContext, so the template and everything in it inherit the value for bindings.
 * ItemTemplate is registered as an attached property, and its static accessors work only on
 * TransferInfoPresenter instances. DistributesColumnWidthEqually is a plain flag with no callback,
 * kept for the template to read.
 */
using System.Windows;
using System.Windows.Controls;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Controls
{
    public class TransferInfoPresenter : Control
    {
        /// <summary>
        /// Defaults to null. The callback copies every new value, so clearing Source also clears
        /// DataContext.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(TransferDisplayRoot), typeof(TransferInfoPresenter), new PropertyMetadata(null, SourcePropertyChanged));


        static TransferInfoPresenter()
        {
            // コントロールが既定のスタイルを使用することを指定する
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TransferInfoPresenter), new System.Windows.FrameworkPropertyMetadata(typeof(TransferInfoPresenter)));
        }

        public TransferDisplayRoot Source
        {
            get { return (TransferDisplayRoot)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferInfoPresenter).ChangeDataContext();
        }

        private void ChangeDataContext()
        {
            // Replaces any DataContext that was inherited or set from outside, so Source takes
            // over once it is assigned. A DataContext set directly afterwards stays until Source
            // changes again.
            this.DataContext = Source;
        }

        /// <summary>
        /// Registered with RegisterAttached, but the CLR wrapper below stores it on the presenter
        /// itself; there is no default template.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.RegisterAttached("ItemTemplate", typeof(DataTemplate), typeof(TransferInfoPresenter), new PropertyMetadata());

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// The target must be a TransferInfoPresenter; this reads that instance's ItemTemplate.
        /// </summary>
        public static object GetItemTemplate(object target)
        {
            return (target as TransferInfoPresenter).ItemTemplate;
        }

        public static void SetItemTemplate(object target, object value)
        {
            // A value that is not a DataTemplate is ignored rather than stored.
            if (value is DataTemplate)
            {
                (target as TransferInfoPresenter).ItemTemplate = value as DataTemplate;
            }
        }

        /// <summary>
        /// 指定した複数の位置に項目を平均配置するかどうかを表す値を取得または設定します。
        /// </summary>
        public bool DistributesColumnWidthEqually
        {
            get { return (bool)GetValue(DistributesColumnWidthEquallyProperty); }
            set { SetValue(DistributesColumnWidthEquallyProperty, value); }
        }

        /// <summary>
        /// <see cref="DistributesColumnWidthEqually"/>依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty DistributesColumnWidthEquallyProperty = DependencyProperty.Register("DistributesColumnWidthEqually", typeof(bool), typeof(TransferInfoPresenter), new PropertyMetadata(false));
    }
}
