namespace DRAVANOR.GUI
{
    public abstract class DlgViewModel : DlgViewModelBase
    {
        /// <summary>
        /// OK and Cancel use IsOkValid and IsCancelValid as their can-execute checks, so they
        /// follow AllowOk, AllowCancel and IsClosing.
        /// </summary>
        public DlgViewModel() {
			cmdLoaded = new RelayCommand(OnLoaded);
			cmdClosing = new RelayCommand(OnClosing);
			cmdClosed = new RelayCommand(OnClosed);
			cmdOk = new RelayCommand(_OnOk, IsOkValid, this);
			cmdCancel = new RelayCommand(_OnCancel, IsCancelValid, this);
		}

		public RelayCommand cmdLoaded { get;  }
		public override RelayCommandBase CmdLoaded => cmdLoaded;
		public RelayCommand cmdClosing { get;  }
		public override RelayCommandBase CmdClosing => cmdClosing;
		public RelayCommand cmdClosed { get; }
		public override RelayCommandBase CmdClosed => cmdClosed;

		public RelayCommand cmdOk { get; }
		public override RelayCommandBase CmdOk => cmdOk;

		public RelayCommand cmdCancel { get; }
		public override RelayCommandBase CmdCancel => cmdCancel;
	

		/// <summary>
		/// Ok Button of Dialog Pressed
		/// </summary>
		virtual protected void OnOk() { }
		/// <summary>
		/// IsClosing is set before OnOk runs, so OK and Cancel are already disabled while the
		/// handler works. Close then invokes CloseAction.
		/// </summary>
		protected void _OnOk() {
			IsClosing = true;
			OnOk();
			Close();
		}
	
		/// <summary>
		/// Cancel Button of Dialog Pressed
		/// </summary>
		virtual protected void OnCancel() { }
		/// <summary>
		/// Same order as _OnOk: disable both buttons, run OnCancel, then close.
		/// </summary>
		protected void _OnCancel() {
			IsClosing = true;
			OnCancel();
			Close();
		}

		/// <summary>
		/// Activate Additional Command when Dialog was loaded
		/// </summary>
		virtual protected void OnLoaded() { }

		/// <summary>
		/// Called after dialog was closed, do not override close
		/// </summary>
		virtual protected void OnClosed() { }
	
		/// <summary>
		/// Called before dialog is being closed
		/// </summary>
		virtual protected void OnClosing() { }

    }
}
