using System.Windows;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Window to control the Memory Operations.
/// </summary>
public partial class MemoryAccessDialog : DlgWindow
{
    /// <summary>
    /// Creates a new instance of the <see cref="MemoryAccessDialog"/> dialog window.
    /// </summary>
    /// <param name="vm">view model of the dialog</param>
    public MemoryAccessDialog(MemoryAccessDialogViewModel vm) : base(vm)
    {
        InitializeComponent();
        // The view model is bound after the XAML is built.
        DataContext = vm;
    }
}
