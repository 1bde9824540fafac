using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Interaction logic for <see cref="AccLowStaticConfigView"/>.
/// </summary>
public partial class AccLowStaticConfigView
{
    /// <summary>
    /// Default constructor
    /// </summary>
    public AccLowStaticConfigView()
    {
        // Builds the visual tree from the paired XAML; no other setup happens here.
        InitializeComponent();
    }
}
