/*
 * Code-behind for the configuration dialog window: it passes its view model to the dialog base and
 * sets it as data context before InitializeComponent, so the XAML bindings find it while they
 * load.
 */
using System.Windows;
using System.Windows.Controls;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;


namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for ConfigDialog.xaml
    /// </summary>
    public partial class ConfigDialog : DlgWindow
    {
        public ConfigDialog(ConfigDialogViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
    }
}
