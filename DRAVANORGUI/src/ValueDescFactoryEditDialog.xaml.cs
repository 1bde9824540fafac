using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for ValueDescFactoryEditDialog.xaml
    /// </summary>
    public partial class ValueDescFactoryEditDialog : DlgWindow
    {
        /// <summary>
        /// Constructor of the dialog
        /// </summary>
        /// <param name="vm"></param>
        public ValueDescFactoryEditDialog(ValueDescFactoryEditDialogViewModel vm)
            : base(vm)
        {
            InitializeComponent();
            // Set after InitializeComponent; the bindings to Name, Factories and CmdSelectFactory
            // resolve against vm.
            DataContext = vm;
        }
    }
}
