using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Shows the current page of a <see cref="BinDataViewModel"/>: addresses, hex bytes and ASCII text.
    /// Set through <see cref="BinDataViewerHelper"/>.AddData or directly.
    /// </summary>
    public partial class BinDataViewer : UserControl
    {
        public static readonly DependencyProperty BinDataProperty =
            DependencyProperty.Register(nameof(BinData), typeof(BinDataViewModel), typeof(BinDataViewer));

        public BinDataViewModel? BinData
        {
            get => (BinDataViewModel?)GetValue(BinDataProperty);
            set => SetValue(BinDataProperty, value);
        }

        public BinDataViewer()
        {
            InitializeComponent();
        }
    }
}
