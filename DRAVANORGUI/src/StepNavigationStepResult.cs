using System.Xml.Serialization;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Outcome of one import step: continue, stop by choice, stop on failure, or go back to the
    /// step before (from the first step: leave the wizard).
    /// </summary>
    public enum StepNavigationStepResult
    {
        Ok,
        Abort,
        Error,
        GoBack,
    }
}
