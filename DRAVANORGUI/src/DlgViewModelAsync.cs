/*
 * Task-based variant of the dialog view model: every lifecycle and button command is an
 * AsyncRelayCommand, the lifecycle ones with no can-execute check, OK and Cancel gated by
 * IsOkValid and IsCancelValid. The OK and Cancel wrappers run the overridable hook, then
 * OnCloseAsync, then Close. Subclasses override the On...Async methods rather than the underscore
 * wrappers.
 */
using System;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    public abstract class DlgViewModelAsync : DlgViewModelBase
    {
        public DlgViewModelAsync()
        {
			cmdLoaded = new AsyncRelayCommand(OnLoadedAsync, null);
			cmdClosing = new AsyncRelayCommand(OnClosingAsync, null);
			cmdClosed = new AsyncRelayCommand(OnClosedAsync, null);
			cmdOk = new AsyncRelayCommand(_OnOkAsync, IsOkValid, this);
			cmdCancel = new AsyncRelayCommand(_OnCancelAsync, IsCancelValid, this);
        }

		public AsyncRelayCommand cmdLoaded { get; }
		public override RelayCommandBase CmdLoaded => cmdLoaded;
		public AsyncRelayCommand cmdClosing { get; }
		public override RelayCommandBase CmdClosing => cmdClosing;
		public AsyncRelayCommand cmdClosed { get; }
		public override RelayCommandBase CmdClosed => cmdClosed;

		public AsyncRelayCommand cmdOk { get; }
		public override RelayCommandBase CmdOk => cmdOk;

		public AsyncRelayCommand cmdCancel { get; }
		public override RelayCommandBase CmdCancel => cmdCancel;

		virtual protected Task OnCloseAsync() {
			return Task.CompletedTask;
		}

		protected async Task _OnCloseAsync() {
			await OnCloseAsync();
			Close();
		}
	
		virtual protected Task OnOkAsync() {
			return Task.CompletedTask;
		}
	
		/// <summary>
		/// Setting IsClosing before the first await makes CanOk and CanCancel false while the hooks
		/// are still running. The final Close needs CloseAction to be assigned.
		/// </summary>
		protected async Task _OnOkAsync() {
			IsClosing = true;
			await OnOkAsync();
			await OnCloseAsync();
			Close();
		}
	
		virtual protected Task OnCancelAsync() {
			return Task.CompletedTask;
		}
	
		protected async Task _OnCancelAsync() {
			IsClosing = true;
			await OnCancelAsync();
			await OnCloseAsync();
			Close();
		}
	
		virtual protected Task OnLoadedAsync() { 
			return Task.CompletedTask;
		}
	
		virtual protected Task OnClosingAsync() {
			return Task.CompletedTask;
		}
	
		virtual protected Task OnClosedAsync() {
			return Task.CompletedTask;
		}
	}

}
