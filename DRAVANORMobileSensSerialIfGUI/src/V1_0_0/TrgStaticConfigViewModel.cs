using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// View model of the trigger settings stored with a record; every value is null while no
    /// settings are known.
    /// </summary>
    public class TrgStaticConfigViewModel : ViewModelBase
    {
        private TriggerStaticConfig? _Model;

        public TrgStaticConfigViewModel(TriggerStaticConfig? model)
        {
            _Model = model;
        }

        public TriggerStaticConfig? Model
        {
            get => _Model;
            set
            {
                SetProperty(ref _Model, value);
                // The values below derive from the model and have no change event of their own.
                OnPropertiesChanged(nameof(AlarmThreshold), nameof(TrgThreshold), nameof(HoldThreshold),
                    nameof(TrgThresholdTime), nameof(HoldTime), nameof(Lvl1Threshold), nameof(Lvl2Threshold),
                    nameof(Lvl2WindowTime));
            }
        }

        /// <summary>Alarm threshold in m/s².</summary>
        public double? AlarmThreshold => _Model?.AlarmThreshold_Mpss;
        /// <summary>Trigger threshold in m/s².</summary>
        public double? TrgThreshold => _Model?.TrgThreshold_Mpss;
        /// <summary>Hold threshold in m/s².</summary>
        public double? HoldThreshold => _Model?.HoldThreshold_Mpss;
        /// <summary>Trigger threshold time in ms.</summary>
        public ushort? TrgThresholdTime => _Model?.TrgThresholdTime_Ms;
        /// <summary>Hold time in ms.</summary>
        public ushort? HoldTime => _Model?.HoldTime_Ms;
        /// <summary>Level 1 threshold in m/s².</summary>
        public double? Lvl1Threshold => _Model?.Lvl1Threshold_Mpss;
        /// <summary>Level 2 threshold in m/s².</summary>
        public double? Lvl2Threshold => _Model?.Lvl2Threshold_Mpss;
        /// <summary>Level 2 window in ms.</summary>
        public ushort? Lvl2WindowTime => _Model?.Lvl2WindowTime_Ms;
    }
}
