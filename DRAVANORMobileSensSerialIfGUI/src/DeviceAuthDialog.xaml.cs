using System.Windows;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Interaction logic for DeviceAuthDialogView.xaml
/// </summary>
public partial class DeviceAuthDialog : DlgWindow
{
    /// <summary>
    /// Creates a new <see cref="DeviceAuthDialog"/>.
    /// </summary>
    public DeviceAuthDialog(DeviceAuthDialogViewModel vm, Window owner) : base(vm, owner)
    {
        // The view model is bound before InitializeComponent.
        DataContext = vm;
        InitializeComponent();
    }
}
