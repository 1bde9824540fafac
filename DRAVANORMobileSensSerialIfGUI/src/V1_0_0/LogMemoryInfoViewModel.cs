/*
 * Shows one log memory's identifier and sector counts, each read from the model on every get; no
 * change events are raised here.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// View model of the sector usage of one log memory.
    /// </summary>
    public class LogMemoryInfoViewModel : ViewModelBase<LogMemoryInfo>
    {
        public LogMemoryInfoViewModel(LogMemoryInfo model) : base(model)
        {
        }

        /// <summary>
        /// The memory identifier is shown through its ToString form.
        /// </summary>
        public string Memory => Model.Memory.ToString();
        public uint NumSectors => Model.MemoryInfo.NumSectors;
        public uint SectorSize => Model.MemoryInfo.SectorSize;
        public uint UsedSectors => Model.MemoryInfo.UsedSectors;
        public uint FreeSectors => Model.MemoryInfo.FreeSectors;
    }
}
