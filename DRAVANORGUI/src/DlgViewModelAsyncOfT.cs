/*
 * Adds a typed Result to the async dialog: the OK hook passes the current Result to Ok only when
 * AllowOk holds, the Cancel hook resets it to default, and Ok and Cancel each call Close.
 */
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    public abstract class DlgViewModelAsync<T> : DlgViewModelAsync
    {
        public DlgViewModelAsync() : base() { }
		
		public T Result { get; set; }

		protected override Task OnOkAsync() {
			if (!AllowOk) return Task.CompletedTask;
			Ok(Result);
            return Task.CompletedTask;
		}
	
		protected override Task OnCancelAsync() {
			Cancel();
            return Task.CompletedTask;
		}
	
		public void Cancel() {
			Result = default;
			Close();
		}
		public void Ok(T result) {
			Result = result;
			Close();
		}
	}

}
