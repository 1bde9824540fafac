/*
 * Code-behind for a WPF user control; constructing it runs InitializeComponent, which builds the
 * elements declared in XAML.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Interaktionslogik für LogMemoryInfoView.xaml
/// </summary>
public partial class LogMemoryInfoView : UserControl
{
    public LogMemoryInfoView()
    {
        InitializeComponent();
    }
}
