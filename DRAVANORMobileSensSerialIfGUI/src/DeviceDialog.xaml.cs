/*
 * Code-behind for the device dialog window: it sets the given view model as data context before
 * loading the XAML and declares a bool dependency property, IsEditFactory, that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for DeviceDialog.xaml
    /// </summary>
    public partial class DeviceDialog : DlgWindow
    {
        /// <summary>
        /// Registered as attached, but read and written through the instance wrapper below.
        /// </summary>
        public static readonly DependencyProperty IsEditFactoryProperty =
            DependencyProperty.RegisterAttached("IsEditFactory", typeof(bool), typeof(DeviceDialog), new PropertyMetadata(false));

        public bool IsEditFactory
        {
            get => (bool)GetValue(IsEditFactoryProperty);
            set => SetValue(IsEditFactoryProperty, value);
        }

        public DeviceDialog(DeviceDialogViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
    }
}
