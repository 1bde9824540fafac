using System.Windows;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Prompts the user whether statistic and/or counter memory should be freed.
    /// </summary>
    public partial class StatFreeMemDialog : DlgWindow
    {
        /// <summary>
        /// WindowsView is created using <see cref="StatFreeMemDialogViewModel"/> and calls InitializeComponent() method.
        /// </summary>
        ///
        /// <param name="vm">Window model which holds all the information needed for the window to display.</param>
        /// <param name="owner">Owner window of the dialog.</param>
        public StatFreeMemDialog(StatFreeMemDialogViewModel vm, Window owner) : base(vm, owner)
        {
            // The data context is set before the XAML loads, so bindings resolve against the view
            // model right away.
            DataContext = vm;
            InitializeComponent();
        }
    }
}
