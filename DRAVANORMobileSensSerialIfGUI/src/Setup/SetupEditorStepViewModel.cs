using DRAVANOR.GUI;
using DRAVANOR.GUI.Error;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Represents a step in the Setup Editor
    /// </summary>
    internal class SetupEditorStepViewModel : StepNavigationStepViewModel
    {
        /// <summary>
        /// Setup Data
        /// </summary>
        public SetupEditorSetupDataViewModel SetupData { get; }

        public SetupEditorStepViewModel(SetupEditorSetupDataViewModel setupData) : base()
        {
            SetupData = setupData;
        }

        /// <summary>
        /// Errors for step
        /// </summary>
        public override IErrorCollection LeaveError => SetupData.Errors;
    }
}
