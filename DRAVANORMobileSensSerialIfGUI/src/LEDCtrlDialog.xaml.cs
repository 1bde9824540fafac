using System.Windows;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Dialog for LED Control.
/// </summary>
public partial class LEDCtrlDialog : DlgWindow
{
    /// <summary>
    /// Creates a new instance of the <see cref="LEDCtrlDialog"/> dialog window.
    /// </summary>
    /// <param name="vm">view model of the dialog</param>
    public LEDCtrlDialog(LEDCtrlDialogViewModel vm) : base(vm)
    {
        InitializeComponent();
        // The view model is bound after the XAML is built.
        DataContext = vm;
    }
}
