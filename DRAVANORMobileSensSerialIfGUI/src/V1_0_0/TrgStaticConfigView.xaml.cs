using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Interaction logic for TrgStaticConfigView.xaml
/// </summary>
public partial class TrgStaticConfigView : UserControl
{
    public TrgStaticConfigView()
    {
        // Loads the XAML layout. Named elements stay null until this runs.
        InitializeComponent();
    }
}
