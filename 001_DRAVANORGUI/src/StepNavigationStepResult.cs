using System.Xml.Serialization;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Outcome of one import step: continue, stop by choice, or stop on failure.
    /// </summary>
    public enum StepNavigationStepResult
    {
        Ok,
        Abort,
        Error
    }
}
