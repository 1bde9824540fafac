/*
 * Dialog view model for creating a setup from the configuration currently on the device. The
 * constructor builds a control wrapper over the task handler and a shared setup-data model. It
 * passes both into an editor whose first step loads the device data. When the window loads, the
 * editor runs its steps, and afterwards the dialog closes itself.
 */
using System;
using System.Threading.Tasks;

using JetBrains.Annotations;

using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// View Model for <see cref="SetupCreateDialog"/>.
    /// </summary>
    public sealed class SetupCreateDialogViewModel : DlgViewModelAsync
    {
        private readonly IDeviceTaskHandler TaskHandler;
        private readonly SetupEditorSetupDataViewModel SetupData;
        private readonly MobileSenseControl Control;

        public SetupEditorViewModel Editor { get; }

        /// <summary>
        /// Create <see cref="SetupCreateDialogViewModel"/>.
        /// </summary>
        /// <param name="taskHandler">task handler to communicate with device</param>
        public SetupCreateDialogViewModel([NotNull] IDeviceTaskHandler taskHandler, [NotNull] SectorCollectionOptions options)
        {
            TaskHandler = taskHandler;
            // The control wrapper and the load step share this task handler for device access.
            Control = new MobileSenseControl(TaskHandler);
            SetupData = new SetupEditorSetupDataViewModel(options);
            // SetupData is shared by the editor and the load step, so data the step reads from the
            // device shows up in the editor.
            Editor = new SetupEditorViewModel(SetupData, new SetupCreateLoadStepViewModel(Control, SetupData));
        }

        public static void ShowDialog(IDeviceTaskHandler taskHandler, SectorCollectionOptions options)
        {
            SetupCreateDialogViewModel vm = new SetupCreateDialogViewModel(taskHandler, options);
            SetupCreateDialog dlg = new SetupCreateDialog(vm);

            dlg.ShowDialog();
        }

        protected override async Task OnLoadedAsync()
        {
            await Editor.ExecuteAsync();

            // Reached only after the editor's step sequence completes; if ExecuteAsync throws,
            // Close is skipped.
            Close();
        }
    }
}
