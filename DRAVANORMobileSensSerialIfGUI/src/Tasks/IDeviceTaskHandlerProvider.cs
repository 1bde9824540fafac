using System.Diagnostics.CodeAnalysis;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// A non generic task handler provider that handles adding and removing of new device tasks.
    /// </summary>
    public interface IDeviceTaskHandlerProvider : ICanExecuteChangedSource
    {
        /// <summary>
        /// Can a new device task be added as HasDevice is true
        /// </summary>
        [MemberNotNullWhen(true, nameof(TaskHandler))]
        bool HasDevice {  get; }
        /// <summary>
        /// Access to the task handler <see cref="IDeviceTaskHandler"/>
        /// </summary>
        IDeviceTaskHandler? TaskHandler { get; }
    }
}
