/*
 * Code-behind for a modal dialog that shows firmware information. It passes its view model to the
 * base window and binds to it.
 */
using DRAVANOR.GUI;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for FirmwareInfoDialog.xaml
    /// </summary>
    public partial class FirmwareInfoDialog : DlgWindow
    {
        public bool IsInternal
        {
            get { return (bool)GetValue(IsInternalProperty); }
            set { SetValue(IsInternalProperty, value); }
        }
        public static readonly DependencyProperty IsInternalProperty = DependencyProperty.RegisterAttached("IsInternal", typeof(bool), typeof(FirmwareInfoDialog), new PropertyMetadata(false));

        public FirmwareInfoDialog(FirmwareInfoDialogViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so bindings created while loading the XAML already
            // resolve against the view model.
            this.DataContext = vm;
            InitializeComponent();
        }
    }
}
