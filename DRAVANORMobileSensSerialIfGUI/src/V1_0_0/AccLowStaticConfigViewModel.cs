/*
 * Exposes a low-range accelerometer's static configuration (range, first filter bandwidth,
 * oversampling rate) to the UI as nullable enums plus their names as text. The Model setter
 * replaces the configuration and raises change notifications for the three text properties. Each
 * value is null while no model is set.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class AccLowStaticConfigViewModel : AccStaticConfigViewModel
    {
        #region Model

        private AccLowStaticConfig _Model;

        public AccLowStaticConfigViewModel(AccLowStaticConfig model)
        {
            _Model = model;
        }

        public override AccStaticConfig Model
        {
            get => _Model;
            set
            {
                // Other configuration types leave the current model in place, yet the
                // notifications below still fire.
                if (value is AccLowStaticConfig model)
                {
                    SetProperty(ref _Model, model);
                }

                OnPropertyChanged(nameof(RangeS));
                OnPropertyChanged(nameof(Filt1BWS));
                OnPropertyChanged(nameof(OversamplingRateS));
            }
        }

        #endregion

        #region Settings

        private readonly EnumListItemCollection<AccLowConfig.eRange> ranges = new();
        public EnumListItemCollection<AccLowConfig.eRange> Ranges => ranges;

        /// <summary>
        /// Gives the enum member name, or null when there is no model or Range is null.
        /// </summary>
        public string RangeS => Range.HasValue ? System.Enum.GetName(Range.Value) : null;

        public AccLowConfig.eRange? Range => _Model?.Range;

        private readonly EnumListItemCollection<AccLowConfig.eFilt1BW> filt1BWs = new();
        public EnumListItemCollection<AccLowConfig.eFilt1BW> Filt1BWs => filt1BWs;

        public string Filt1BWS => Filt1BW.HasValue ? System.Enum.GetName(Filt1BW.Value) : null;

        public AccLowConfig.eFilt1BW? Filt1BW => _Model?.Filt1BW;

        private readonly EnumListItemCollection<AccLowConfig.eOversamplingRate> oversamplingRates = new();
        public EnumListItemCollection<AccLowConfig.eOversamplingRate> OversamplingRates => oversamplingRates;

        public string OversamplingRateS => OversamplingRate.HasValue ? System.Enum.GetName(OversamplingRate.Value) : null;

        public AccLowConfig.eOversamplingRate? OversamplingRate => _Model?.OversamplingRate;

        #endregion
    }
}
