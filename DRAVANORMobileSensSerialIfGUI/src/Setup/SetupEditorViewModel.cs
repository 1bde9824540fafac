using System.Threading.Tasks;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor
{
    /// <summary>
    /// Wizard of the setup editor: the given load step, then editing the setup data, then saving
    /// the setup file.
    /// </summary>
    public sealed class SetupEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// The step navigation the view shows.
        /// </summary>
        public StepNavigationViewModel Navigation { get; }

        internal SetupEditorViewModel(SetupEditorSetupDataViewModel setupData, StepNavigationStepViewModel loadStep)
        {
            Navigation = new StepNavigationViewModel(
                [loadStep, new SetupEditorStepViewModel(setupData), new SetupEditorStepSaveViewModel(setupData)],
                waitOk: false);
        }

        /// <summary>
        /// Runs the wizard until it is saved (true) or cancelled (false).
        /// </summary>
        public Task<bool> ExecuteAsync() => Navigation.ExecuteAsync();
    }
}
