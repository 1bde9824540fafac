using DRAVANOR.GUI;

using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Implementation of dialog window for LED Control.
/// </summary>
public class LEDCtrlDialogViewModel : DeviceCtrlAsyncDialogViewModel
{
    /// <summary>
    /// LED control view model.
    /// </summary>
    public LEDCtrlViewModel LED { get; }

    /// <summary>
    /// Creates a new LED control dialog.
    /// </summary>
    /// <param name="vmProvider">device view model provider</param>
    public LEDCtrlDialogViewModel(IMobileSensViewModelProvider vmProvider) : base(vmProvider)
    {
        // The LED view model takes the same provider, so it works on the same device.
        this.LED = new(vmProvider);
    }
    
    /// <summary>
    /// Create a new <see cref="LEDCtrlDialogViewModel"/> viewmodel instance and shows a <see cref="LEDCtrlDialog"/> dialog window.
    /// </summary>
    public static void ShowDialog(IMobileSensViewModelProvider vmProvider)
    {
        using LEDCtrlDialogViewModel vm = new(vmProvider);
        // The dialog is modal; vm is disposed only after the window closes.
        LEDCtrlDialog window = new(vm);

        window.ShowDialog();
    }
}
