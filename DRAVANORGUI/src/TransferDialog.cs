using System.Threading.Tasks;
using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   TransferDialog
    ///   Show the TransferDialogWindow
    /// </summary>
    public static class TransferDialog
    {
        /// <summary>
        ///   Get an instance of the TransferDialog and show it
        /// </summary>
        /// <param name="Prog">the DataProgress objekt to work with</param>
        public async static Task ShowAsync(DataProgress Prog)
        {
            // Yielding first returns control to the caller, so the caller can start the transfer
            // before the modal dialog blocks this path.
            await Task.Yield();
            using (TransferDialogWindow oWindow = new TransferDialogWindow(Prog))
            {
                oWindow.Loaded += async (sender, e) => await Task.Yield();
                // ShowDialog blocks until the window closes; the using block then disposes it.
                oWindow.ShowDialog();                  // show and wait
            }
        }

    }
}
