/*
 * Shared base for dialog view models. Subclasses supply the five commands, and whether OK or
 * Cancel is enabled comes from AllowOk, AllowCancel and the IsClosing flag.
 */
using System;

namespace DRAVANOR.GUI
{
    public abstract class DlgViewModelBase : ViewModelBase
    {
		public abstract RelayCommandBase CmdLoaded { get; }
		public abstract RelayCommandBase CmdClosing { get; }
		public abstract RelayCommandBase CmdClosed { get; }
		public abstract RelayCommandBase CmdOk { get; }
		public abstract RelayCommandBase CmdCancel { get; }

		/// <summary>
		/// Defaults to false, so the Cancel command stays disabled unless a subclass overrides
		/// this.
		/// </summary>
		public virtual bool AllowCancel => false;
	
		bool _IsClosing = false;
		protected bool IsClosing {
			get { return _IsClosing; }
			set {
				_IsClosing = value;
				CmdCancel.OnCanExecuteChanged();
				CmdOk.OnCanExecuteChanged();
				OnCanExecuteChanged();
			}
		}
	
		virtual public bool AllowOk => true;
	
		public bool CanCancel => AllowCancel && !IsClosing;
	   
		protected bool IsOkValid() => CanOk;

        protected bool IsCancelValid() => CanCancel;

        public bool CanOk => AllowOk && !IsClosing;	

		public Action CloseAction { get; set; } = null;

		/// <summary>
		/// The owning window must assign CloseAction first, as DlgWindow does in its constructor;
		/// otherwise this throws.
		/// </summary>
		protected virtual void Close() {
			if(CloseAction == null) {
				throw new System.IO.IOException("Missing Close Action");
			}
			CloseAction.Invoke();
		}
	}
}
