/*
 * Exposes a high-range accelerometer's static configuration to the UI as read-only values, each
 * available both as a typed nullable and as display text. The Model setter swaps in a new
 * configuration and then raises change notifications for every text property, so bound views
 * refresh together. The flag-based settings are read from single bits of the model's Flags word.
 * Every value is null while no model is set.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class AccHighStaticConfigViewModel : AccStaticConfigViewModel
    {
        #region Model

        private AccHighStaticConfig _Model;

        public AccHighStaticConfigViewModel(AccHighStaticConfig model)
        {
            _Model = model;
        }

        public override AccStaticConfig Model
        {
            get => _Model;
            set
            {
                // A model that is not an AccHighStaticConfig is ignored and the old one is kept,
                // but the notifications below are still raised.
                if (value is AccHighStaticConfig model)
                {
                    SetProperty(ref _Model, model);
                }
                // Only the string properties are announced, so views should bind to these rather
                // than to the nullable values.
                OnPropertyChanged(nameof(DataRateS));
                OnPropertyChanged(nameof(FreqLowPassS));
                OnPropertyChanged(nameof(LowNoiseS));
                OnPropertyChanged(nameof(EnHighPassS));
                OnPropertyChanged(nameof(EnLowPassS));
                OnPropertyChanged(nameof(EnFilterSettleS));
            }
        }

        #endregion

        #region Settings

        private readonly EnumListItemCollection<AccHighConfig.eDataRate> dataRates = new();
        public EnumListItemCollection<AccHighConfig.eDataRate> DataRates => dataRates;

        /// <summary>
        /// Gives the enum member's name, or null when no model is set; the LowNoiseS-style
        /// properties below use bool.ToString() instead, giving "True" or "False".
        /// </summary>
        public string DataRateS => DataRate.HasValue ? System.Enum.GetName(DataRate.Value) : null;

        public AccHighConfig.eDataRate? DataRate => _Model?.DataRate;

        private readonly EnumListItemCollection<AccHighConfig.eLowPassBandwidth> freqLowPass = new();
        public EnumListItemCollection<AccHighConfig.eLowPassBandwidth> FreqLowPass => freqLowPass;

        public string FreqLowPassS => FreqsLowPass.HasValue ? System.Enum.GetName(FreqsLowPass.Value) : null;

        public AccHighConfig.eLowPassBandwidth? FreqsLowPass => _Model?.FreqLowPass;

        public string LowNoiseS => LowNoiseVal.HasValue ? LowNoiseVal.ToString() : null;

        /// <summary>
        /// IsFlag shifts Flags right by the flag's value and tests the lowest bit. For example,
        /// with Flags 0b0101 and a flag value of 2, shifting gives 0b01, so the result is true.
        /// </summary>
        public bool? LowNoiseVal => IsFlag(AccHighConfig.eFlags.LowNoise);

        public string EnHighPassS => EnHighPassVal.HasValue ? EnHighPassVal.ToString() : null;

        public bool? EnHighPassVal => IsFlag(AccHighConfig.eFlags.EnHighPass);

        public string EnLowPassS => EnLowPassVal.HasValue ? EnLowPassVal.ToString() : null;

        public bool? EnLowPassVal => IsFlag(AccHighConfig.eFlags.EnLowPass);

        public string EnFilterSettleS => EnFilterSettleVal.HasValue ? EnFilterSettleVal.ToString() : null;

        public bool? EnFilterSettleVal => IsFlag(AccHighConfig.eFlags.EnFilterSettle);

        /// <summary>
        /// The flag values are bit positions within Flags.
        /// </summary>
        private bool? IsFlag(AccHighConfig.eFlags bit) => _Model is null ? null : ((_Model.Flags >> (int)bit) & 1) != 0;

        #endregion
    }
}
