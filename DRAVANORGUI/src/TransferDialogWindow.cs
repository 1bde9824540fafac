using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   TransferDialogWindow
    ///   This dialog is shown while a transfer is still running
    /// </summary>
    internal partial class TransferDialogWindow : Window, System.IDisposable
    {
        /// <summary>
        ///   The cancellation token for stopping the transfer
        /// </summary>
        public CancellationToken CancelToken { get { return _CancelTokenSource.Token; } }

        /// <summary>
        ///   the cancellation token source
        /// </summary>
        readonly private CancellationTokenSource _CancelTokenSource = new CancellationTokenSource();

        /// <summary>
        ///   The DataProgress object with information about transferred data
        /// </summary>
        readonly private DataProgress _Progress;

        /// <summary>
        ///   The DataProgress object with information about transferred data
        /// </summary>
        private DataProgress Progress { get { return _Progress; } }

        /// <summary>
        ///   Transferrate as string
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        public string BitRate { get { return Progress.Rate.ToString(); } }

        // ReSharper disable once ConvertToAutoProperty
        public string DataSize { get { return Progress.Rate.DataSize.ToString(); } }

        /// <summary>
        ///   contructor
        /// </summary>
        /// <param name="Prog">Progress reporter object</param>
        public TransferDialogWindow(DataProgress Prog)
        {
            // The progress object must be stored before InitializeComponent, because BitRate and
            // DataSize read it as soon as bindings resolve against this window.
            _Progress = Prog;
            DataContext = this;

            InitializeComponent();
            // Handlers are attached after InitializeComponent because they write to ProgressBar
            // and the labels, which exist only once the XAML is loaded.
            Progress.PropertyChanged += Progress_PropertyChanged;
            Progress.Done += Progress_Done;
            // With a known total size the bar fills from 0 to that size; without one it only
            // animates until Done arrives.
            if (Progress.TransferSize != null)
            {
                ProgressBar.Maximum = (double)Progress.TransferSize.Value;
            }
            else
            {
                ProgressBar.IsIndeterminate = true;
            }
        }

        /// <summary>
        ///   Event handler for DataProgress.Done
        /// </summary>
        /// <param name="oProgress">The DataProgress object for completion status</param>
        void Progress_Done(DataProgress oProgress)
        {
            // OK stays disabled in the XAML until the transfer reports completion, so the window
            // can only be closed with OK once Done has fired.
            bOk.IsEnabled = true;                               // enable the OK-button
            // An indeterminate bar never shows an end state, so on completion it is switched to a
            // fixed bar drawn full (100 of 100).
            if (Progress.TransferSize == null)
            {
                ProgressBar.IsIndeterminate = false;
                ProgressBar.Maximum = 100;
                ProgressBar.Value = 100;
            }
        }

        /// <summary>
        ///   Eventhandler for DataProgress.PropertyChanged
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">i.e. the property changed</param>
        void Progress_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored; the labels and bar are refreshed only when Rate
            // changes.
            if ("Rate" == e.PropertyName)    // only Rate is of interest at this time
            {
                if (Progress.TransferSize != null)
                {
                    // With a known total the label reads as "transferred/total", for example "3
                    // MB/10 MB", and the bar value follows the transferred amount.
                    lDataSize.Content = Progress.Rate.DataSize.ToString(false) + "/" + Progress.TransferSize.ToString();
                    ProgressBar.Value = (double)Progress.Rate.DataSize.Value;
                }
                else
                {
                    lDataSize.Content = Progress.Rate.DataSize.ToString();
                }
                lDataRate.Content = Progress.Rate.ToString();
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private void BOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // ReSharper disable once UnusedParameter.Local
        private void BCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only signals the token; the window stays open, and the code holding
            // CancelToken decides when the transfer stops.
            _CancelTokenSource.Cancel();
        }

        //------------------------------------------------
        // Section for IDisposable realisation
        public void Dispose()
        {
            // Close is called only while the window is active, so disposing a window that is
            // already closed or not in front does not close it again.
            if (IsActive)
            {
                Close();
            }
        }
        //-------------------------------------------------
    }
}
