using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Shows the current page of a <see cref="BinDataViewModel"/> as addresses and hex bytes.
    /// Set through <see cref="BinDataViewerHelper"/>.AddData or directly.
    /// </summary>
    public partial class HexDataViewer : UserControl
    {
        public static readonly DependencyProperty BinDataProperty =
            DependencyProperty.Register(nameof(BinData), typeof(BinDataViewModel), typeof(HexDataViewer));

        public BinDataViewModel? BinData
        {
            get => (BinDataViewModel?)GetValue(BinDataProperty);
            set => SetValue(BinDataProperty, value);
        }

        public HexDataViewer()
        {
            InitializeComponent();
        }
    }
}
