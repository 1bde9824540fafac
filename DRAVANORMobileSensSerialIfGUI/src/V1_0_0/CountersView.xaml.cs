/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Interaktionslogik für CountersView.xaml
/// </summary>
public partial class CountersView : UserControl
{
    public CountersView()
    {
        InitializeComponent();
    }
}
