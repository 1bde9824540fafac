using System.Diagnostics.CodeAnalysis;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// Base of view models that queue jobs on the device of a <see cref="IDeviceTaskHandlerProvider"/>.
    /// </summary>
    public abstract class DeviceTaskViewModel : ViewModelBase
    {
        protected DeviceTaskViewModel(IDeviceTaskHandlerProvider deviceTaskProvider)
        {
            DeviceTaskProvider = deviceTaskProvider;
        }

        protected IDeviceTaskHandlerProvider DeviceTaskProvider { get; }

        /// <inheritdoc cref="IDeviceTaskHandlerProvider.HasDevice"/>
        [MemberNotNullWhen(true, nameof(TaskHandler))]
        public bool HasDevice => DeviceTaskProvider.HasDevice && TaskHandler is not null;

        /// <inheritdoc cref="IDeviceTaskHandlerProvider.TaskHandler"/>
        public IDeviceTaskHandler? TaskHandler => DeviceTaskProvider.TaskHandler;
    }
}
