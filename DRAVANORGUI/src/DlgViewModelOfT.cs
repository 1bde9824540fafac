/*
 * Adds a typed Result to the synchronous dialog: Ok stores the given value and closes, and Cancel
 * resets Result to default and closes.
 */
namespace DRAVANOR.GUI
{
    public abstract class DlgViewModel<T> : DlgViewModel
    {
		public DlgViewModel() : base() {	}

		public T Result { get; set; }
	
		protected override void OnOk() {
			if (!AllowOk) { return; }
			Ok(Result);
		}
	
		protected override void OnCancel() {
			Cancel();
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
