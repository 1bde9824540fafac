/*
 * Base WPF window that hosts a dialog view model. It hands the view model its close callback and
 * forwards the Loaded, Closing and Closed events to the matching commands. It registers with
 * WindowHandler on load and calls its unload on close.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace DRAVANOR.GUI
{
    public abstract class DlgWindow : Window
    {
		private readonly DlgViewModelBase VM;
	
		/// <summary>
		/// Without an explicit owner, WindowHandler's active window is used; a null owner leaves
		/// Owner unset.
		/// </summary>
		public DlgWindow(DlgViewModelBase vm) : this(vm, WindowHandler.Instance.ActiveWindow) { }
		
		public DlgWindow(DlgViewModelBase vm, Window owner) {
			VM = vm;
			VM.CloseAction = ExecClose;
			if (owner != null) {
				Owner = owner;
			}
			Loaded += DlgWindow_Loaded;
			Closing += DlgWindow_Closing;
			Closed += DlgWindow_Closed;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
	
		private void DlgWindow_Closing(object sender, CancelEventArgs e) {
			VM.CmdClosing.Execute(null);
		}
	
		private void DlgWindow_Closed(object sender, EventArgs e) {
			this.Loaded -= DlgWindow_Loaded;
			this.Closing -= DlgWindow_Closing;
			this.Closed -= DlgWindow_Closed;
			VM.CmdClosed.Execute(null);
			WindowHandler.Instance.OnUnload();
		}
	
		private void DlgWindow_Loaded(object sender, RoutedEventArgs e) {
			WindowHandler.Instance.OnLoad(this);
	
			VM.CmdLoaded.Execute(null);
		}
	
		private void ExecClose() {
			DispatcherHelper.CheckInvokeOnUI(() => { this.Close(); });
		}
	}
}
