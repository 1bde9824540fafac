using System;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// View model of the device's time counters; the counters are seconds and are shown as time
    /// spans.
    /// </summary>
    public class CountersViewModel : ViewModelBase<StatisticCounters>
    {
        public CountersViewModel(StatisticCounters model) : base(model)
        {
        }

        public TimeSpan DeployTime => TimeSpan.FromSeconds(Model.DeployTime);
        public TimeSpan BatteryTime => TimeSpan.FromSeconds(Model.BatteryTime);
        public TimeSpan SleepTime => TimeSpan.FromSeconds(Model.SleepTime);
        public TimeSpan ServiceTime => TimeSpan.FromSeconds(Model.ServiceTime);
        public uint RecCount => Model.RecCount;
    }
}
