/*
 * A user control that holds a PlotViewModel in a dependency property, so a parent can bind or set
 * it. Its code-behind only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for SkiaPlotView.xaml
    /// </summary>
    public partial class SkiaPlotView : UserControl
    {

        public static readonly DependencyProperty PlotViewModelProperty
            = DependencyProperty.Register(nameof(PlotViewModel), typeof(PlotViewModel), typeof(SkiaPlotView));

        public PlotViewModel PlotViewModel
        {
            get => (PlotViewModel)GetValue(PlotViewModelProperty);
            set => SetValue(PlotViewModelProperty, value);
        }

        public SkiaPlotView()
        {
            InitializeComponent();
        }

    }
}
