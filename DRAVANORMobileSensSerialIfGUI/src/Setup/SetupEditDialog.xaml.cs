/*
 * Code-behind for the setup-edit window. It passes the view model to the base window and sets it
 * as DataContext before InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;

using JetBrains.Annotations;

using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupEditDialog.xaml
    /// </summary>
    public partial class SetupEditDialog : DlgWindow
    {
        public SetupEditDialog(SetupEditDialogViewModel vm)
            : base(vm)
        {
            DataContext = vm;

            InitializeComponent();
        }
    }
}
