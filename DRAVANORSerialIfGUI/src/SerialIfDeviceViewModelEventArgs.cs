using JetBrains.Annotations;
using System.Collections.Generic;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// A signature for changes in the provided device view model providers.
    /// </summary>
    /// <param name="added">the added devices</param>
    /// <param name="removed">the removed devices</param>
    public delegate void DeviceViewModelCollectionChanged([CanBeNull, ItemNotNull] IEnumerable<SerialIfDeviceViewModel> added,
        [CanBeNull, ItemNotNull] IEnumerable<SerialIfDeviceViewModel> removed);
}
