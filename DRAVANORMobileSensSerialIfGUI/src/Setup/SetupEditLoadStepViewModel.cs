/*
 * First editor step when editing a setup: reads the setup file at the edit data's path into sector
 * control data. It hands that data to SetupEditDataViewModel.SetData, which fills the shared
 * editor data. The work itself is synchronous. The async wrapper only adds a one-second pause when
 * the result is Ok.
 */
using JetBrains.Annotations;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.MobileSens.SerialIf.Application.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;

using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// View Model for device configuration load step
    /// </summary>
    internal sealed class SetupEditLoadStepViewModel : StepNavigationActionGroupStepViewModel
    {
        private readonly SetupEditDataViewModel SetupData;

        /// <inheritdoc/>
        public override bool WaitNext => false;

        /// <summary>
        /// Create <see cref="SetupEditLoadStepViewModel"/>.
        /// </summary>
        /// <param name="setupData">cache for editing package data</param>
        public SetupEditLoadStepViewModel(SetupEditDataViewModel setupData)
            : base(FixedStringHelpers.ToFixedString("Gather Device Data"))
        {
            SetupData = setupData;
        }

        /// <inheritdoc/>
        protected override async Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            StepNavigationStepResult res = Execute(actionGroup);

            // The pause happens only on success; GoBack returns at once.
            if ( res == StepNavigationStepResult.Ok ) await Task.Delay(1000);

            return res;
        }

        private StepNavigationStepResult Execute(IActionGroup actionGroup)
        {
            // Called before each read of the setup file on every run of this step.
            MSSectorFileFactory.Setup();

            ISectorFileControl control;

            // Progress is shown on a count action, which is disposed at the end of the block,
            // including on the early GoBack return.
            using (ICountAction action = actionGroup.AddCountAction(FixedStringHelpers.ToFixedString("Load Setup File")))
            {
                // The converter is told to ignore errors; a null result marks the file as
                // unreadable.
                control = ControlDataReader.ReadSetupFile(SetupData.Path, new SetupSectorConverter() { IgnoreErrors = true }, MobileSens.DeviceBrand, action);

                if (control is null)
                {
                    action.SetError("Invalid Setup File".ToFixedString());
                    return StepNavigationStepResult.GoBack;
                }
            }

            // Reached only with a non-null control, whose data fills the editor.
            SetupData.SetData(control.Data);

            return StepNavigationStepResult.Ok;
        }
    }
}
