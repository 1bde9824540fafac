using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Interaction logic for DeviceExportView.xaml
/// </summary>
/// <remarks>
/// Only generated due to the content loading, everything else is trivial.
/// </remarks>
public partial class DeviceExportView : UserControl
{
    /// <summary>
    /// Parameterless constructor lets XAML and designers create this view by type.
    /// </summary>
    public DeviceExportView()
    {
        // Loads DeviceExportView.xaml; without it the control stays empty.
        InitializeComponent();
    }
}
