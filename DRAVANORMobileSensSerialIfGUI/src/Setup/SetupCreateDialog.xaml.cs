/*
 * Code-behind for the setup-creation window. It hands the view model to the base window and sets
 * it as DataContext before InitializeComponent, so XAML bindings resolve against it.
 */
using DRAVANOR.Device.Sectors;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;
using DRAVANOR.MobileSens.SerialIf.Tasks;

using JetBrains.Annotations;

using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupCreateDialog.xaml
    /// </summary>
    public partial class SetupCreateDialog : DlgWindow
    {
        public SetupCreateDialog(SetupCreateDialogViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
    }
}
