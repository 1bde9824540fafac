/*
 * Drives a live accelerometer test for a device in service mode. On load it reads the sensor
 * stream configuration, finds the acceleration sensor and the byte offset of its values within a
 * data sample, then takes a first reading. After that, each timer tick reads a new sample and,
 * while Enabled is set, the two interrupt counters. Toggling Enabled sends the enable state to the
 * device, the reset command clears the counters, and closing resets the sensor's control state. A
 * failed device call posts an error message and closes the dialog.
 */
using System;
using System.Threading.Tasks;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.SerialIf;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using static DRAVANOR.FixedStringHelpers;
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class AccTestDialogViewModel : DeviceCtrlAsyncCyclicalDialogViewModel
    {
        /// <summary>
        /// Set by OnInitAcc and read by UpdateAcc. It stays null until the acc sensor has been
        /// found, and while it is null UpdateAcc refuses to read.
        /// </summary>
        private (AccSensor Acc, int DataIdx)? AccSensorData;
        public AccTestDialogViewModel(IMobileSensViewModelProvider deviceVMProvider) : base(deviceVMProvider, 500)
        {
            CmdResetIRQCount = new AsyncRelayCommand(OnResetIRQCount, this);
        }
        /// <summary>
        /// Shows the dialog modally and disposes the view model once the window has closed, so the
        /// instance must not be reused afterwards.
        /// </summary>
        public static void ShowDialog(IMobileSensViewModelProvider deviceVMProvider)
        {
            using (AccTestDialogViewModel vm = new (deviceVMProvider))
            {
                AccTestDialog dlg = new (vm);
                dlg.ShowDialog();
            }
        }
        /// <summary>
        /// Loading stops early and closes the window unless the device is in service mode, the acc
        /// sensor can be located and a first sample can be read. Base loading runs only after all
        /// three succeed.
        /// </summary>
        protected override async Task OnLoadedAsync()
        {
            if (this.IsService == false)
            {
                MessageService.Current.Send(MessageType.Error, "Invalid Device State".ToFixedString());
                this.Close();
                return;
            }

            Result<IString> initAccResult = await OnInitAcc();
            if (initAccResult.IsError)
            {
                MessageService.Current.Send(MessageType.Error, 
                    $"Failed to read acc data init Acc Data {initAccResult.Error}".ToFixedString());
                this.Close();
                return;
            }

            Result<IString> accDataRes = await this.OnUpdateAcc();
            if (accDataRes.IsError)
            {
                this.Close();
                MessageService.Current.Send(MessageType.Error, $"Failed to read acc data {accDataRes.Error}".ToFixedString());
                return;
            }
            await base.OnLoadedAsync();
        }

        /// <summary>
        /// The timer stays stopped while the device calls run and is restarted only at the end.
        /// When the sample read fails, the method returns before StartTimer, so polling ends along
        /// with the closed dialog.
        /// </summary>
        protected override async Task TimerTickLockedAsync()
        {
            this.StopTimer();
            Result<IString> accDataRes = await this.OnUpdateAcc();
            if (accDataRes.IsError)
            {
                this.Close();
                MessageService.Current.Send(MessageType.Error, $"Failed to read acc data {accDataRes.Error}".ToFixedString());
                return;
            }
            // Interrupt counts are queried only while the sensor is enabled; otherwise IRQ1Count
            // and IRQ2Count keep their last values.
            if (_Enable == true)
            {
                await this.UpdateAccIRQ1CountAsync();
                await this.UpdateAccIRQ2CountAsync();
            }
            this.StartTimer();
        }
        /// <summary>
        /// Reads the sensor stream configuration from the device, builds sensor objects from it and
        /// computes where the acc values begin inside one data sample. The stream is disposed by
        /// the using block before the sensors are created.
        /// </summary>
        private async Task<Result<IString>> OnInitAcc()
        {
            if (this.IsService == false)
                return Errors.GetResult(SerialIfError.PortInUse);

            Result<System.IO.MemoryStream, SerialIfError> res = await DeviceApplSensorTasks.SensorStreamGetConfig(this.TaskHandler);
            if(res.IsError)
                return Errors.GetResult(res.Error);
            if (res.Value is null)
                return Errors.GetResult(SerialIfError.NoData);
            Result<SensorDescr[], IString> res0;
            using (res.Value)
            {
                res0 = RecordStreamHelpers.ParseStreamData(res.Value);
            }
            if (res0.IsError)
                return Result<IString>.FromError(res0.Error);
            ISensor[] sensors = SensorFactory.CreateSensors(res0.Value);
            int dataStart = 0;
            AccSensor? accSens = null;
            for(int i = 0; i < sensors.Length; ++i)
            {
                if(sensors[i] is AccSensor acc)
                {
                    accSens = acc;
                    break;
                }
                // Each sensor ahead of the acc sensor occupies one byte plus its DataSize.
                // Example: sensors with DataSize 4 and 2 before the acc sensor give 5 + 3 = 8, and
                // the extra byte added after the loop makes the offset 9.
                dataStart += 1 + (int)sensors[i].DataSize;
            }
            // A configuration without an acc sensor is an error, and AccSensorData stays unset.
            if (accSens == null)
                return "Failed to find acc sensor".ToFixedResult();
            // The one byte that precedes each sensor's data is also skipped for the acc sensor, so
            // DataIdx points at its first value byte.
            dataStart += 1;
            AccSensorData = (accSens, dataStart);
            return Result<IString>.Ok;
        }
        /// <summary>
        /// Wraps UpdateAcc, reporting any failure and closing the dialog itself before returning
        /// the result to the caller.
        /// </summary>
        private async Task<Result<IString>> OnUpdateAcc()
        {
            Result<IString> updateAccResult = await this.UpdateAcc();
            if (updateAccResult.IsError)
            { 
                MessageService.Current.Send(MessageType.Error, updateAccResult.Error);
                this.Close();
            }
            return updateAccResult;
        }
        public AsyncRelayCommand CmdResetIRQCount
        {
            get;
        }
        /// <summary>
        /// Bound through CmdResetIRQCount; runs the reset through ExecuteLockedAsync like the other
        /// device calls of this view model.
        /// </summary>
        public Task OnResetIRQCount()
        {
            return this.ExecuteLockedAsync(this.ResetAccIRQCountAsync);
        }
        private double _X;
        public double X
        {
            get => _X;
            set => this.SetProperty(ref _X, value);
        }
        private double _Y;
        public double Y
        {
            get => _Y;
            set => this.SetProperty(ref _Y, value);
        }
        private double _Z;
        public double Z
        {
            get => _Z;
            set => this.SetProperty(ref _Z, value);
        }
        /// <summary>
        /// Backing field for Enabled; the timer tick reads it directly to decide whether to poll
        /// the interrupt counts.
        /// </summary>
        private bool _Enable = false;
        public bool Enabled
        {
            get => _Enable;
            // Besides storing the value, the setter starts UpdateEnabledAsync through
            // ExecuteLockedAsync to send the new state to the device; the returned task is not
            // awaited by the setter.
            set => this.SetExecuteProperty(ref _Enable, value, () => { this.ExecuteLockedAsync(this.UpdateEnabledAsync); });
        }
        /// <summary>
        /// Failures of the enable, count and reset operations in this group are reported as an
        /// error message and close the dialog.
        /// </summary>
        private async Task UpdateEnabledAsync()
        {
            Result<SerialIfError> setEnableRes = await this.UpdateAccEnableAsync();

            if(setEnableRes.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to Change Enable State {Errors.GetErrorMessage(setEnableRes)}".ToFixedString());
                Close();
            }
        }
        private async Task UpdateAccIRQ1CountAsync()
        {
            Result<SerialIfError> setEnableRes = await this.UpdateAccIRQ1AsyncCount();

            if (setEnableRes.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to get irq count {Errors.GetErrorMessage(setEnableRes)}".ToFixedString());
                Close();
            }
        }
        private async Task UpdateAccIRQ2CountAsync()
        {
            Result<SerialIfError> setEnableRes = await this.UpdateAccIRQ2AsyncCount();

            if (setEnableRes.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to get irq count {Errors.GetErrorMessage(setEnableRes)}".ToFixedString());
                Close();
            }
        }
        private async Task ResetAccIRQCountAsync()
        {
            Result<SerialIfError> setEnableRes = await this.ResetIRQCountAsync();

            if (setEnableRes.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to reset irq count {setEnableRes}".ToFixedString());
                Close();
            }
        }

        private uint _IRQ1Count = 0;
        public uint IRQ1Count
        {
            get => _IRQ1Count;
            set => this.SetProperty(ref _IRQ1Count, value);
        }
        private uint _IRQ2Count = 0;
        public uint IRQ2Count
        {
            get => _IRQ2Count;
            set => this.SetProperty(ref _IRQ2Count, value);
        }

        /// <summary>
        /// The base close runs first. If the device is still in service mode, the acc control is
        /// then reset, and the result of that call is not checked.
        /// </summary>
        protected override async Task OnClosedAsync()
        {
            await base.OnClosedAsync();

            if (this.IsService)
            {
                await DeviceApplSensorTasks.SensorAccCtrl_Reset(TaskHandler);
            }
        }

        /// <summary>
        /// Reads one raw sample and decodes x, y and z starting at the stored offset. Without
        /// service mode or a located acc sensor, it returns the PortInUse error and the values stay
        /// unchanged.
        /// </summary>
        private async Task<Result<IString>> UpdateAcc()
        {
            if (this.IsService == false || AccSensorData == null)
                return Errors.GetResult(SerialIfError.PortInUse);
            Result<Memory<byte>, SerialIfError> accData = await DeviceApplSensorTasks.SensorReadData(this.TaskHandler);
            if(accData.IsError)
                return Errors.GetResult(accData.Error);
            Span<byte> sample = accData.Value.Span; 
            (double x, double y, double z) = AccSensorData.Value.Acc.GetValue(sample.Slice(AccSensorData.Value.DataIdx));
            X = x;
            Y = y;
            Z = z;
            return Result<IString>.Ok;
        }

        private void OnEnableUpdateRequested()
        {
            this.ExecuteLockedAsync(this.UpdateEnabledAsync);
        }
        /// <summary>
        /// Sends the current Enabled value, so the backing field must already hold the new state
        /// when this runs.
        /// </summary>
        private async Task<Result<SerialIfError>> UpdateAccEnableAsync()
        {
            if (this.IsService == false)
                return SerialIfError.PortInUse;
            return await DeviceApplSensorTasks.SensorAccCtrl_Enable(this.TaskHandler, Enabled);
        }
        /// <summary>
        /// On success each counter read stores the device's count in its bound property. On error
        /// the result is passed on unchanged and the property keeps its old value.
        /// </summary>
        private async Task<Result<SerialIfError>> UpdateAccIRQ1AsyncCount()
        {
            if(this.IsService == false)
                return SerialIfError.PortInUse;
            Result<uint, SerialIfError> lclCount = await DeviceApplSensorTasks.SensorAccCtrl_GetCountIrq1(this.TaskHandler);
            if (lclCount.IsError)
                return lclCount;
            IRQ1Count = lclCount.Value;
            return Result<SerialIfError>.Ok;
        }
        private async Task<Result<SerialIfError>> UpdateAccIRQ2AsyncCount()
        {
            if(this.IsService == false)
                return SerialIfError.PortInUse;
            Result<uint, SerialIfError> lclCount = await DeviceApplSensorTasks.SensorAccCtrl_GetCountIrq2(this.TaskHandler);
            if (lclCount.IsError)
                return lclCount;
            IRQ2Count = lclCount.Value;
            return Result<SerialIfError>.Ok;
        }
        /// <summary>
        /// Only clears the counters on the device; IRQ1Count and IRQ2Count reflect this on the next
        /// tick, and only while Enabled is set.
        /// </summary>
        private async Task<Result<SerialIfError>> ResetIRQCountAsync()
        {
            if(this.IsService == false)
                return SerialIfError.PortInUse;
            Result<SerialIfError> resRes = await DeviceApplSensorTasks.SensorAccCtrl_ResetCount(this.TaskHandler);
            if (resRes.IsError)
                return resRes;
            return Result<SerialIfError>.Ok;
        }
    }
}
