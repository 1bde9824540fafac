/*
 * Signature for one notification carrying both the device view models added to a collection and
 * those removed from it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public delegate void DeviceViewModelCollectionChanged(IEnumerable<MobileSensViewModel> added, IEnumerable<MobileSensViewModel> removed);
}
