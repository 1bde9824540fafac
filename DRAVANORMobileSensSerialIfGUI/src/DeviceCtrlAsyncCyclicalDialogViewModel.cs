#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Asynchronous device dialog that runs <see cref="TimerTickLockedAsync"/> every period once it
    /// is loaded. Ticks and <see cref="ExecuteLockedAsync"/> calls share one lock, so they never
    /// overlap; a tick that comes while the lock is held is skipped.
    /// </summary>
    public abstract class DeviceCtrlAsyncCyclicalDialogViewModel : DeviceCtrlAsyncDialogViewModel
    {
        private readonly DispatcherTimer Timer;
        private readonly SemaphoreSlim Lock = new(1, 1);
        private bool TimerEnded;

        /// <param name="deviceVMProvider">The provider of the device view model.</param>
        /// <param name="periodMs">The period of the timer in ms.</param>
        protected DeviceCtrlAsyncCyclicalDialogViewModel(IMobileSensViewModelProvider deviceVMProvider, int periodMs)
            : base(deviceVMProvider)
        {
            Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(periodMs) };
            Timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// The work of one tick, run under the lock.
        /// </summary>
        protected abstract Task TimerTickLockedAsync();

        /// <summary>
        /// Starts the timer once the dialog is loaded.
        /// </summary>
        protected override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            StartTimer();
        }

        /// <summary>
        /// Starts (or restarts) the timer, unless it was ended.
        /// </summary>
        public void StartTimer()
        {
            if (!TimerEnded && IsValid)
            {
                Timer.Start();
            }
        }

        public void StopTimer()
        {
            Timer.Stop();
        }

        /// <summary>
        /// Stops the timer for good and waits until a running tick or locked call has finished.
        /// </summary>
        public async Task EndTimerAsync()
        {
            TimerEnded = true;
            Timer.Stop();
            await Lock.WaitAsync();
            Lock.Release();
        }

        /// <summary>
        /// Runs <paramref name="func"/> under the lock shared with the ticks.
        /// </summary>
        public async Task ExecuteLockedAsync(Func<Task> func)
        {
            await Lock.WaitAsync();
            try
            {
                await func();
            }
            finally
            {
                Lock.Release();
            }
        }

        /// <summary>
        /// A failing tick stops the timer for good, so a lost device ends the polling.
        /// </summary>
        private async void Timer_Tick(object? sender, EventArgs e)
        {
            if (TimerEnded || !Lock.Wait(0))
            {
                return;
            }
            try
            {
                await TimerTickLockedAsync();
            }
            catch (Exception)
            {
                TimerEnded = true;
                Timer.Stop();
            }
            finally
            {
                Lock.Release();
            }
        }

        protected override async Task OnClosedAsync()
        {
            await EndTimerAsync();
            await base.OnClosedAsync();
        }

        public override void Dispose()
        {
            TimerEnded = true;
            Timer.Stop();
            Timer.Tick -= Timer_Tick;
            base.Dispose();
        }
    }
}
