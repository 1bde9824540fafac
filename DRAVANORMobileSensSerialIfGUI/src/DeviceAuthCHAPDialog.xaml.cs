using System.Windows;

using DRAVANOR.Cryptography;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Interaction logic for DeviceAuthCHAPDialog.xaml
/// </summary>
public partial class DeviceAuthCHAPDialog : DlgWindow
{
    /// <summary>
    /// Creates a new <see cref="DeviceAuthCHAPDialog"/>.
    /// </summary>
    public DeviceAuthCHAPDialog(DeviceAuthCHAPDialogViewModel vm, Window owner) : base(vm, owner)
    {
        // The DataContext is set before InitializeComponent here, so bindings see the view model
        // while the XAML loads.
        DataContext = vm;
        InitializeComponent();
    }
}
