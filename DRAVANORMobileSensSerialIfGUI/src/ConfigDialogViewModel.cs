/*
 * Backs the device configuration dialog: on load it reads the configuration from the device
 * through the task handler and wraps it in a ConfigViewModel for binding. Five commands set, save,
 * load, load defaults or delete the configuration on the device, and each runs through the task
 * handler with either the application protocol or the device. Two flags carry state between these
 * handlers: HasUnsetChanges marks a model that still has to be sent with set, and
 * HasUnsavedChanges marks one that still has to be saved. OK reads both flags to decide what to
 * send before closing, and closing detaches the edit handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class ConfigDialogViewModel : DlgViewModelAsync, IDeviceTaskHandlerProvider, ICanExecuteChangedSource
    {
        /// <summary>
        /// Configuration behind ConfigVM; only a non-null result passed to UpdateConfig replaces
        /// it, and set and OK send it to the device.
        /// </summary>
        private Configuration? ConfigM = null;
        public ConfigViewModel? configVM = null;
        /// <summary>
        /// Raised by any edit in ConfigVM and by load or load-default; cleared by a successful get,
        /// set or delete.
        /// </summary>
        private bool HasUnsetChanges = false;
        /// <summary>
        /// Raised by a successful set, load or load-default; cleared by a successful save or
        /// delete.
        /// </summary>
        private bool HasUnsavedChanges = false;

        public DeviceTaskApplCommand? CmdCfgSet { get; }
        public DeviceTaskCommand? CmdCfgSave { get; }
        public DeviceTaskApplCommand? CmdCfgLoad { get; }
        public DeviceTaskApplCommand? CmdCfgLoadDefault { get; }
        public DeviceTaskApplCommand? CmdCfgDelete { get; }
        public ConfigViewModel? ConfigVM { get => configVM; set => SetProperty(ref configVM, value); }

        public IDeviceTaskHandler TaskHandler { get; }
        public bool HasDevice => true;


        public ConfigDialogViewModel(
            IDeviceTaskHandler taskHandler)
        {
            TaskHandler = taskHandler;
            CmdCfgSet = new(this, OnCfgSetAsync);
            CmdCfgSave = new DeviceTaskCommand(this, OnCfgSaveAsync);
            CmdCfgLoad = new(this, OnCfgLoadAsync);
            CmdCfgLoadDefault = new(this, OnCfgLoadDefaultAsync);
            CmdCfgDelete = new(this, OnCfgDeleteAsync);
        }

        /// <summary>
        /// A null result keeps the previous model and view model. Each non-null result gets a fresh
        /// view model, and its SubPropertiesChanged event is hooked so that user edits raise
        /// HasUnsetChanges.
        /// </summary>
        private void UpdateConfig(Configuration? conf)
        {
            if (conf != null)
            {
                ConfigM = conf;
                ConfigVM = ConfigViewModelFactory.CreateConfigViewModel(ConfigM);
                ConfigVM.SubPropertiesChanged += ConfigVM_SubPropertiesChanged;
            }
        }

        private void ConfigVM_SubPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            HasUnsetChanges = true;
        }

        /// <summary>
        /// Base loading runs first, then the configuration is read from the device, which fills
        /// ConfigVM before the user can edit it.
        /// </summary>
        protected async override Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            await DeviceTaskApplHelpers.ExecuteAppl(TaskHandler, OnCfgGetAsync);
        }

        /// <summary>
        /// Sends the current model. On success the device holds it but it still needs saving, so
        /// the pending state moves from unset to unsaved. Nothing is sent while no model has been
        /// read.
        /// </summary>
        public async Task OnCfgSetAsync(ApplicationProtocol proto, CancellationToken token)
        {
            if (ConfigM == null)
            {
                return;
            }
            var r = await proto.ConfigSetAsync(ConfigM);
            if (r.IsError)
            {
                // The flags stay as they are, so a failed set is retried on OK.
                MessageService.Current.Send(MessageType.Error, $"Failed to set config {Errors.GetErrorMessage(r)}".ToFixedString());
                return;
            }
            HasUnsetChanges = false;
            HasUnsavedChanges = true;
        }

        public async Task OnCfgGetAsync(ApplicationProtocol proto, CancellationToken token)
        {
            var r = await proto.ConfigGetAsync();
            if (r.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to read Config {Errors.GetErrorMessage(r)}".ToFixedString());
                return;
            }
            // The model now matches the device, so pending edits are cleared; HasUnsavedChanges is
            // left as it was.
            UpdateConfig(r.Value);
            HasUnsetChanges = false;
        }

        /// <summary>
        /// Runs the save as one action of an action group under the helper, which receives the
        /// device's open and service state; SaveCfgAsync makes the protocol call.
        /// </summary>
        public async Task OnCfgSaveAsync(MobileSens device, CancellationToken token)
        {
            await RecordDeleteHelpers.ExecRecordQuickEraseAsync(
                device.ApplProto, device.IsOpen, device.IsService, "Save Config".ToFixedString(),
                action =>
                {
                    return SaveCfgAsync(device.ApplProto, action);
                });
        }

        private async Task SaveCfgAsync(ApplicationProtocol proto, IActionGroup actionGroup)
        {
            using var storeAction = actionGroup.AddAction("Save Config".ToFixedString());
            var r = await proto.ConfigSaveAsync();
            if (r.IsError)
            {
                storeAction.SetError(Errors.GetErrorMessage(r));
                return;
            }
            // Only a successful save clears HasUnsavedChanges; a failure is recorded on the action
            // and leaves the flag set.
            storeAction.Complete();
            HasUnsavedChanges = false;
        }

        public async Task OnCfgLoadAsync(ApplicationProtocol proto, CancellationToken token)
        {
            var r = await proto.ConfigLoadAsync();
            if (r.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to load Config {Errors.GetErrorMessage(r)}".ToFixedString());
                return;
            }
            // The loaded configuration is marked both unset and unsaved, so OK sends and saves it
            // unless the user runs set or save first.
            UpdateConfig(r.Value);
            HasUnsetChanges = true;
            HasUnsavedChanges = true;
        }

        public async Task OnCfgLoadDefaultAsync(ApplicationProtocol proto, CancellationToken token)
        {
            var r = await proto.ConfigSetDefaultAsync();
            if (r.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to load default Config {Errors.GetErrorMessage(r)}".ToFixedString());
                return;
            }
            // Defaults returned by the device are handled like a load: both flags are raised.
            UpdateConfig(r.Value);
            HasUnsetChanges = true;
            HasUnsavedChanges = true;
        }

        public async Task OnCfgDeleteAsync(ApplicationProtocol proto, CancellationToken token)
        {
            var r = await proto.ConfigDeleteAsync();
            if (r.IsError)
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to delete Config {Errors.GetErrorMessage(r)}".ToFixedString());
                return;
            }
            // After a delete nothing counts as pending, although the displayed model is kept.
            HasUnsetChanges = false;
            HasUnsavedChanges = false;
            return;
        }

        /// <summary>
        /// Builds the view model and the dialog, sets the owner and blocks until the modal dialog
        /// closes.
        /// </summary>
        public static void ShowDialog(IDeviceTaskHandler taskHandler, Window owner)
        {
            Window wnd = new ConfigDialog(new ConfigDialogViewModel(taskHandler))
            {
                Owner = owner
            };
            wnd.ShowDialog();
        }

        /// <summary>
        /// The whole OK path runs as one device task. Example: after an edit alone (unset true,
        /// unsaved false) both set and save run; after the Set command (unset false, unsaved true)
        /// only save runs. With pending changes, the dialog closes only when the helper reports
        /// success.
        /// </summary>
        protected override Task OnOkAsync()
        {
            return TaskHandler.Execute(async (device, token) =>
            {
                // With no pending changes nothing is sent and the dialog closes.
                if (HasUnsetChanges | HasUnsavedChanges)
                {
                    var r = await RecordDeleteHelpers.ExecRecordQuickEraseAsync(
                        device.ApplProto, device.IsOpen, device.IsService, "Confirm Config".ToFixedString(),
                        action => SetSaveCfgAsync(device.ApplProto, ConfigM, action, HasUnsetChanges, HasUnsavedChanges));
                    if (r.IsOk)
                    {
                        await base.OnOkAsync();
                    }
                }
                else
                {
                    await base.OnOkAsync();
                }
            });
        }
        /// <summary>
        /// Both steps always show up as actions, and a step whose flag is off is simply completed.
        /// Save runs when either flag is on, because a fresh set also has to be saved. A failed set
        /// returns before the save action is added.
        /// </summary>
        private async Task SetSaveCfgAsync(ApplicationProtocol? ApplProto, Configuration? Config, IActionGroup actionGroup, bool setCfg, bool saveCfg)
        {
            if (ApplProto != null && Config != null)
            {
                using (var setAction = actionGroup.AddAction("Set Config".ToFixedString()))
                {
                    if (setCfg)
                    {
                        var setResult = await ApplProto.ConfigSetAsync(Config);
                        if (setResult.IsError)
                        {
                            setAction.SetError(Errors.GetErrorMessage(setResult));
                            return;
                        }
                    }
                    setAction.Complete();
                    using (var storeAction = actionGroup.AddAction("Save Config".ToFixedString()))
                    {
                        if (saveCfg | setCfg)
                        {
                            var saveResult = await ApplProto.ConfigSaveAsync();
                            if (saveResult.IsError)
                            {
                                storeAction.SetError(Errors.GetErrorMessage(saveResult));
                                return;
                            }
                        }
                        storeAction.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the edit handler from the current ConfigVM so that it no longer raises
        /// HasUnsetChanges.
        /// </summary>
        protected override Task OnClosedAsync()
        {
            if (ConfigVM != null)
            {
                ConfigVM.SubPropertiesChanged -= ConfigVM_SubPropertiesChanged;
            }
            return Task.CompletedTask;
        }
    }
}
