using DRAVANOR;


namespace DRAVANOR.GUI
{
    /// <summary>
    ///   ActionProgressDlg
    /// 
    /// As dialog to wait while a variable task is working 
    /// </summary>
    public partial class ActionProgressDialogView : DlgWindow
    {
        public ActionProgressDialogView(ActionDialogViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent so bindings resolve against the view
            // model from the start.
            DataContext = vm;
            InitializeComponent();
        }
    }
}
