using System;
using System.Threading;
using System.Threading.Tasks;
using DRAVANOR.Device;
using DRAVANOR.Logging;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.Plot.GUI;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Provides ViewModelBase for Plot Tabs.
    /// </summary>
    public abstract class StreamCtrlTabViewModel
        : DevicePlotTabViewModel
    {
        /// <summary>
        /// Cancellation token source of the current stream operation.
        /// </summary>
        private CancellationTokenSource? StreamCancelTokenSource;

        /// <summary>
        /// Implemented by derived tabs to run one stream session until cancellation or an error.
        /// </summary>
        protected abstract Task StreamTaskExecAsync(MobileSens device, CancellationToken tok);

        /// <summary>
        /// True if a stream operation is currently running.
        /// </summary>
        public bool IsStreaming => StreamCancelTokenSource != null;

        /// <summary>
        /// True if no stream operation is currently running.
        /// </summary>
        public bool IsNotStreaming => !IsStreaming;

        /// <summary>
        /// True when a MobileSens Device is set and IsSelected.
        /// </summary>
        public bool CanStream => IsValid && IsSelected;

        /// <inheritdoc/>
        public StreamCtrlTabViewModel(IMobileSensViewModelProvider deviceVMProvider, SemaphoreSlim streamSem)
            : base(deviceVMProvider)
        {
            StreamSem = streamSem;
        }

        /// <summary>
        /// Shared by all stream tabs, so only one of them streams at a time.
        /// </summary>
        private readonly SemaphoreSlim StreamSem;

        /// <summary>
        /// Asynchronously reads the sensor stream until canceled.
        /// 
        /// This function creates a tokenSource with a token linked to
        /// the given token.
        /// 
        /// Must be overriden by the derived class to define proper behaviour.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="token">The cancellation token to cancel the operation.</param>
        /// <remarks>
        /// The function will block until an error occurs or the token is canceled.
        /// </remarks>
        protected virtual async Task StreamAsync(MobileSens device, CancellationToken token)
        {
            // Another tab is streaming already: this one does not start.
            if (!StreamSem.Wait(0))
                return;

            // A linked source lets StopStream cancel this session without cancelling the caller's
            // token.
            StreamCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            OnPropertyChanged(nameof(IsStreaming));
            OnPropertyChanged(nameof(IsNotStreaming));

            try
            {
                await StreamTaskExecAsync(device, StreamCancelTokenSource.Token);
            }
            finally
            {
                StreamCancelTokenSource = null;
                StreamSem.Release();
                OnPropertyChanged(nameof(IsStreaming));
                OnPropertyChanged(nameof(IsNotStreaming));
            }
        }

        /// <summary>
        /// Function to stop the current stream task if its running.
        /// </summary>
        protected virtual void StopStream()
        {
            // Only cancels the session; IsStreaming stays true until StreamAsync has finished.
            if (IsNotStreaming)
                return;
            StreamCancelTokenSource!.Cancel();
        }

        /// <inheritdoc/>
        protected override void OnSelect()
        {
            // Selecting the tab starts streaming at once on the device task thread.
            TaskHandler?.Execute(async (device, token) =>
            {
                await StreamAsync(device, token);
            });
        }

        /// <inheritdoc/>
        protected override void OnDeselect()
        {
            // Deselecting the tab cancels a running stream so no hidden tab keeps reading.
            if(!IsStreaming)
                return;
            StopStream();
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // A running stream is cancelled before the base class releases its resources.
            OnDeselect();
            base.Dispose();
        }
    }
}
