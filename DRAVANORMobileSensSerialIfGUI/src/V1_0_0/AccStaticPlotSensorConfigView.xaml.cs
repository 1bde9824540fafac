/*
 * A WPF user control whose layout comes from its XAML, with one bindable boolean flag, IsAdvanced,
 * that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{

    public partial class AccStaticPlotSensorConfigView : UserControl
    {
        public static readonly DependencyProperty IsAdvancedProperty =
            DependencyProperty.Register(nameof(IsAdvanced), typeof(bool), typeof(AccStaticPlotSensorConfigView), new PropertyMetadata(false));

        public bool IsAdvanced
        {
            get => (bool)GetValue(IsAdvancedProperty);
            // WPF bindings call SetValue directly and skip this wrapper, so logic added here won't
            // run for bound values.
            set => SetValue(IsAdvancedProperty, value);
        }

        public AccStaticPlotSensorConfigView()
        {
            // Loads the XAML-defined content.
            InitializeComponent();
        }
    }
}
