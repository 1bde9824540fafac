/*
 * Backs the device dialog. On load it reads the hardware infos and a first battery voltage through
 * the task handler, starts a half-second timer, and loads the user and factory data from the
 * device. Each timer tick reads the device date/time and the raw battery voltage, adds the
 * converted voltage to a running average, and refreshes the PC time. The four commands run their
 * handlers through the task handler. The write commands store data on the device and then read it
 * back, so the properties show what the device holds. The timer field is shared by load, tick and
 * close, and closing stops and detaches the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DRAVANOR.GUI;
using DRAVANOR.Filter;
using DRAVANOR.SerialIf;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// ViewModel of the DeviceDialog
    /// </summary>
    public class DeviceDialogViewModel : DlgViewModelAsync, IDeviceTaskHandlerProvider
    {
        /// <summary>
        /// Both fields hold null when the device answers FileNotFound for that data, so bindings
        /// must accept a missing data set.
        /// </summary>
        private DeviceDataFactoryViewModel _deviceDataFactory = null;
        private DeviceDataUserViewModel _deviceDataUser = null;
        public bool IsEditFactory { get; }

        /// <summary>
        /// CmdSetDeviceDataFactory is a DeviceTaskCommand because its handler needs the whole
        /// MobileSens, with both serial interface and application protocol. The other three
        /// handlers only take the ApplicationProtocol.
        /// </summary>
        public DeviceTaskApplCommand CmdSetPCTime { get; }
        public DeviceTaskCommand CmdSetDeviceDataFactory { get; }
        public DeviceTaskApplCommand CmdSetDeviceDataUser { get; }
        public DeviceTaskApplCommand CmdClearDeviceData { get; }

        /// <summary>
        /// Set on load from DeviceGetHWInfos and null until then; HWItems turns null into an empty
        /// list.
        /// </summary>
        private DeviceHWItem[] _HWItems;
        /// <summary>
        /// Shared by load, tick and close. Close sets it to null, and a load still awaiting its
        /// reads checks for that before starting its timer.
        /// </summary>
        private DispatcherTimer? timer;

        public bool HasDevice => TaskHandler.IsConnected;

        /// <inheritdoc cref="IDeviceTaskHandlerProvider.TaskHandler"/>
        public IDeviceTaskHandler TaskHandler { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceDialogViewModel(IDeviceTaskHandler taskHandler, bool isEditFactory = false)
        {
            TaskHandler = taskHandler;
            CmdSetPCTime = new DeviceTaskApplCommand(this, OnSetPCTimeAsync);
            CmdSetDeviceDataFactory = new DeviceTaskCommand(this, OnSetDeviceDataFactoryAsync);
            CmdSetDeviceDataUser = new DeviceTaskApplCommand(this, OnSetDeviceDataUserAsync);
            CmdClearDeviceData = new DeviceTaskApplCommand(this, OnClearDeviceDataAsync);
            IsEditFactory = isEditFactory;
        }

        /// <summary>
        /// Interface to the HW-Device
        /// </summary>
        public DeviceDataFactoryViewModel DeviceDataFactory { 
            get => _deviceDataFactory;
            set => SetProperty(ref _deviceDataFactory, value);
        }

        /// <summary>
        /// Interface to the HW-Device
        /// </summary>
        public DeviceDataUserViewModel DeviceDataUser { 
            get => _deviceDataUser;
            set => SetProperty(ref _deviceDataUser, value);
        }

        /// <summary>
        /// The current Date and Time from on the Device 
        /// </summary>
        #region DeviceDateTime
        private DateTime deviceDateTime = DateTime.MinValue;
        /// <summary>
        /// Stays at DateTime.MinValue until the first successful timer tick. The device value is
        /// taken as UTC and shown in local time.
        /// </summary>
        public DateTime DeviceDateTime
        {
            get => deviceDateTime;
            set => SetProperty(ref deviceDateTime, value);
        }
        #endregion DeviceDateTime

        /// <summary>
        /// The current Date and Time of the PC 
        /// </summary>
        #region PCDateTime
        private DateTime _PCDateTime = DateTime.Now;

        public DateTime PCDateTime
        {
            get => _PCDateTime;
            set => SetProperty(ref _PCDateTime, value);
        }
        #endregion PCDateTime

        /// <summary>
        /// Nullable because _UBattAvg.Average is nullable. The change notification is raised by
        /// hand after each Set or Add on _UBattAvg.
        /// </summary>
        public double? UBatt
        {
            get
            {
                return _UBattAvg.Average;
            }
        }

        public IEnumerable<IString> HWItems
        {
            get
            {
                return _HWItems?.ToStrings() ?? Array.Empty<IString>();
            }
        }
        /// <summary>
        /// Built with 20 and a function that maps a difference above 1 to 20 and anything else to
        /// 1. Load seeds it with Set, and each tick feeds it with Add.
        /// </summary>
        private readonly AdaptiveMovingAverage _UBattAvg = new AdaptiveMovingAverage(20, diff => diff > 1 ? 20 : 1);

        /// <inheritdoc/>
        protected override Task OnLoadedAsync()
        {
            // Runs the whole load as one application-protocol task, so hardware infos, battery,
            // timer start and data load happen strictly in this order.
            return TaskHandler.ExecuteAppl(async (proto, token) => {
                var newTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(500)
                };
                // The timer is published before the awaits. If the dialog closes meanwhile,
                // OnClosedAsync nulls the field and the check below keeps this timer from
                // starting.
                timer = newTimer;
                {
                    var res = await proto.DeviceGetHWInfos();
                    // A failed read leaves HWItems empty, and the load goes on.
                    if (res.IsOk)
                    {
                        _HWItems = res.Value;
                        OnPropertyChanged(nameof(HWItems));
                    }
                }
                {
                    var res = await proto.DeviceUBattRawGetAsync();
                    if (res.IsOk)
                    {
                        _UBattAvg.Set(res.Value.UBattRawToV());
                        OnPropertyChanged(nameof(UBatt));
                    }
                }
                // The timer is started only if no close or newer load replaced it while the reads
                // were awaited. Otherwise it would tick after the dialog closed, with nothing left
                // to stop it.
                if (ReferenceEquals(timer, newTimer))
                {
                    newTimer.Tick += Timer_Tick;
                    newTimer.Start();
                }
                // The result is ignored. An error leaves the remaining data properties as they
                // were, and a user-data error also skips the factory read.
                await UpdateDeviceDataAsync(proto);
            });
        }


        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Uses Execute rather than ExecuteAppl, so the handler gets the MobileSens and checks
            // for an application protocol itself. Without one, only PCDateTime is refreshed.
            TaskHandler.Execute(async (mobile, token) => {
                try
                {
                    if (mobile?.ApplProto is { } proto)
                    {
                        var resDT = await proto.DeviceDateTimeGetAsync();
                        // Both reads must succeed before anything is updated, so date and voltage
                        // come from the same tick. An error return also skips the PCDateTime
                        // refresh below.
                        if (resDT.IsError)
                        {
                            return;
                        }

                        var res = await proto.DeviceUBattRawGetAsync();
                        if (res.IsError)
                        {
                            return;
                        }

                        DeviceDateTime = resDT.Value.ToDateTime().ToLocalTime();
                        _UBattAvg.Add(res.Value.UBattRawToV());
                        OnPropertyChanged(nameof(UBatt));
                    }
                }
                catch
                {
                    // An exception stops the polling for the rest of the dialog, since nothing
                    // restarts the timer. PCDateTime is still refreshed after the catch.
                    timer?.Stop();
                }
                PCDateTime = DateTime.Now;
            });
        }

        /// <inheritdoc/>
        protected override Task OnClosedAsync()
        {
            // Stops, unsubscribes and clears the timer. Clearing the field is what a load still in
            // progress checks before it starts its own timer.
            if (timer is { })
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
                timer = null;
            }
            return Task.CompletedTask;
        }

        #region Tasks

        /// <summary>
        /// Task to set the Device Time to the current PC time 
        /// </summary>
        private async Task OnSetPCTimeAsync(ApplicationProtocol proto, CancellationToken token)
        {
            // The device clock is set in UTC, and Timer_Tick converts the device time back with
            // ToLocalTime.
            var res = await proto.DeviceDateTimeSetAsync(DateTime.Now.ToUniversalTime());
            if (res.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to set Device time {Errors.GetErrorMessage(res)}".ToFixedString());
                return;
            }
        }

        #region updateData
        /// <summary>
        /// Reads user data first; an error there returns without reading factory data. FileNotFound
        /// is not treated as an error and only clears the matching property.
        /// </summary>
        private async Task<Result<SerialIfError>> UpdateDeviceDataAsync(ApplicationProtocol proto)
        {
            {
                var res = await UpdateDeviceDataUserAsync(proto);
                if (res.IsError)
                {
                    return res;
                }
            }
            return await UpdateDeviceDataFactoryAsync(proto);
        }
        private async Task<Result<SerialIfError>> UpdateDeviceDataFactoryAsync(ApplicationProtocol proto)
        {
            {
                var res = await DeviceDataFactoryHelpers.DeviceDataFactoryGetAsync(proto);
                if (res.IsError)
                {
                    // FileNotFound means no factory data is stored, shown as a null
                    // DeviceDataFactory. Any other error keeps the old value and is returned.
                    switch (res.Error)
                    {
                        case SerialIfError.FileNotFound:
                            DeviceDataFactory = null;
                            break;
                        default:
                            return res.Error;

                    }
                }
                else
                {
                    DeviceDataFactory = new DeviceDataFactoryViewModel(res.Value);
                }
            }

            return Result<SerialIfError>.Ok;
        }
        private async Task<Result<SerialIfError>> UpdateDeviceDataUserAsync(ApplicationProtocol proto)
        {
            {
                var res = await DeviceDataUserHelpers.DeviceDataUserGetAsync(proto);
                if (res.IsError)
                {
                    switch (res.Error)
                    {
                        case SerialIfError.FileNotFound:
                            DeviceDataUser = null;
                            break;
                        default:
                            return res.Error;

                    }
                }
                else
                {
                    DeviceDataUser = new DeviceDataUserViewModel(res.Value);
                }
            }

            return Result<SerialIfError>.Ok;
        }
        /// <summary>
        /// Writes factory data in three steps: to the device, into the MobileSens through
        /// SetDeviceData, then a fresh read. The first failure stops the chain, so a failed device
        /// write leaves both the local copy and the view model untouched.
        /// </summary>
        private async Task<Result<SerialIfError>> UpdateDeviceDataAsync(MobileSens mobile, DeviceDataFactory data)
        {
            if (mobile.ApplProto is null)
            {
                return SerialIfError.NotOpen;
            }
            {
                var res = await DeviceDataFactoryHelpers.DeviceDataFactoryWriteAsync(mobile.ApplProto, data);
                if (res.IsError)
                {
                    return res;
                }
            }
            {
                var res = mobile.SetDeviceData(data);
                if (res.IsError)
                {
                    return res;
                }
            }
            return await UpdateDeviceDataFactoryAsync(mobile.ApplProto);
        }

        /// <summary>
        /// Writes user data and reads it back, so DeviceDataUser shows what the device holds after
        /// the write.
        /// </summary>
        private async Task<Result<SerialIfError>> UpdateDeviceDataAsync(ApplicationProtocol proto, DeviceDataUser data)
        {
            {
                var res = await DeviceDataUserHelpers.DeviceDataUserWriteAsync(proto, data);
                if (res.IsError)
                {
                    return res;
                }
            }
            return await UpdateDeviceDataUserAsync(proto);
        }

        #endregion
        private async Task OnSetDeviceDataFactoryAsync(MobileSens mobile, CancellationToken token)
        {
            // Needs the serial interface to get the version and the application protocol for the
            // write; without either, the command does nothing.
            if (mobile?.SerialIf is null || mobile?.ApplProto is null)
            {
                return;
            }
            var resVersion = await mobile.SerialIf.GetApplVersionAsync();
            if (resVersion.IsError)
            {
                MessageService.Current.Send($"Failed to get Device Version({Errors.GetErrorMessage(resVersion)})".ToFixedString());
                return;
            }
            // The factory data dialog gets the application version and the current data, which is
            // null when none is stored. A null result means nothing is written.
            var data = DeviceDataFactoryDialogViewModel.GetDeviceData(resVersion.Value, DeviceDataFactory?.ToDeviceData());
            if (data is { })
            {
                var res = await UpdateDeviceDataAsync(mobile, data);
                if (res.IsError)
                {
                    MessageService.Current.Send($"Failed to Update Factory Data ({Errors.GetErrorMessage(res)})".ToFixedString());
                    return;
                }
            }
        }

        private async Task OnSetDeviceDataUserAsync(ApplicationProtocol proto, CancellationToken token)
        {
            if (proto is null)
            {
                return;
            }
            // Follows the same pattern as the factory data, without a version. A null result from
            // the dialog leaves the device untouched.
            var data = DeviceDataUserDialogViewModel.GetDeviceData(DeviceDataUser?.ToDeviceData());
            if (data is { })
            {
                var res = await UpdateDeviceDataAsync(proto, data);
                if (res.IsError)
                {
                    MessageService.Current.Send($"Failed to Update User Data ({Errors.GetErrorMessage(res)})".ToFixedString());
                    return;
                }
            }
        }

        private async Task OnClearDeviceDataAsync(ApplicationProtocol proto, CancellationToken token)
        {
            {
                // An erase error is only reported. The refresh below still runs so the dialog
                // shows what the device now holds.
                var res = await DeviceDataUserHelpers.DeviceDataEraseAsync(proto);
                if (res.IsError)
                {
                    MessageService.Current.Send($"Failed to Erase Factory Data ({Errors.GetErrorMessage(res)})".ToFixedString());
                }
            }
            {
                var res = await UpdateDeviceDataAsync(proto);
                if (res.IsError)
                {
                    MessageService.Current.Send($"Failed to Update Factory Data ({Errors.GetErrorMessage(res)})".ToFixedString());
                }
            }
        }
        #endregion Tasks


        /// <summary>
        /// Opens the DeviceDialog
        /// </summary>
        public static void ShowDialog(IDeviceTaskHandler taskHandler, Window? owner, bool isEditFactory = false)
        {
            // Without an owner, the currently active window is used. ShowDialog blocks until the
            // dialog closes.
            if (owner is null)
            {
                owner = WindowHandler.Instance.ActiveWindow;
            }
            Window dialog = new DeviceDialog(new DeviceDialogViewModel(taskHandler, isEditFactory));
            dialog.Owner = owner;
            dialog.ShowDialog();
        }
    }
}
