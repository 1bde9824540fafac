namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Interaction logic for <see cref="AccHighStaticConfigView"/>.
/// </summary>
public partial class AccHighStaticConfigView
{
    /// <summary>
    /// Default constructor
    /// </summary>
    public AccHighStaticConfigView()
    {
        // Builds the visual tree from the paired XAML; no other setup happens here.
        InitializeComponent();
    }
}
