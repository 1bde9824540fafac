/*
 * Exposes an LTLConfig as text and switch properties for binding, writing each edit straight into
 * the wrapped model. Numeric and time setters parse the entered text and keep the old model value
 * when parsing fails. The getters format from the model on each read, so the view shows what is
 * stored. Temperatures are shown with two decimals and times as a local date to the minute.
 * Whether the LTL part is shown is decided from the constructor flag and exposed as a Visibility.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class LTLConfigViewModel : DRAVANOR.GUI.ViewModelBase
    {
        /// <summary>
        /// Edits write into this object, the one the caller passed in, so the caller sees the
        /// changes without a copy-back step.
        /// </summary>
        private readonly LTLConfig Model;
        /// <summary>
        /// Visible when the constructor's incLtl is true and Collapsed otherwise; it changes later
        /// only through LtlAvailable.
        /// </summary>
        private Visibility ltlAvailable;

        public LTLConfigViewModel(LTLConfig model, bool incLtl)
        {
            Model = model;
            if (incLtl)
            {
                ltlAvailable = Visibility.Visible;
            }
            else
            {
                ltlAvailable = Visibility.Collapsed;
            }
        }

        public string SampleTimeSec
        {
            get => Model.SampleTimeSec.ToString();
            set
            {
                // Rejected text such as "abc", or "-5" (negative for uint), leaves SampleTimeSec
                // as it was.
                if (uint.TryParse(value, out uint val))
                {
                    // The write and read lambdas let the base helper reach the model property,
                    // which has no field here to pass by ref.
                    this.SetProperty(_val => Model.SampleTimeSec = _val, () => Model.SampleTimeSec, val, nameof(SampleTimeSec));
                }
            }
        }
        public string DeltaTempDegCelcius
        {
            // Two decimals on display: 21.456 shows as "21.46", while the stored double keeps full
            // precision until a new value is entered.
            get => Model.DeltaTempDegCelcius.ToString("F2");
            set
            {
                // double.TryParse and ToString both use the current culture, so the decimal
                // separator follows the system settings.
                if (double.TryParse(value, out double val))
                {
                    this.SetProperty(_val => Model.DeltaTempDegCelcius = _val, () => Model.DeltaTempDegCelcius, val, nameof(DeltaTempDegCelcius));
                }
            }
        }
        public string AlarmTempMaxDegCelcius
        {
            get => Model.AlarmTempMaxDegCelcius.ToString("F2");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    this.SetProperty(_val => Model.AlarmTempMaxDegCelcius = _val, () => Model.AlarmTempMaxDegCelcius, val, nameof(AlarmTempMaxDegCelcius));
                }
            }
        }
        public string AlarmMaxSampleTimeSec
        {
            get => Model.AlarmMaxSampleTimeSec.ToString();
            set
            {
                if (uint.TryParse(value, out uint val))
                {
                    this.SetProperty(_val => Model.AlarmMaxSampleTimeSec = _val, () => Model.AlarmMaxSampleTimeSec, val, nameof(AlarmMaxSampleTimeSec));
                }
            }
        }
        public string AlarmTempMinDegCelcius
        {
            get => Model.AlarmTempMinDegCelcius.ToString("F2");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    this.SetProperty(_val => Model.AlarmTempMinDegCelcius = _val, () => Model.AlarmTempMinDegCelcius, val, nameof(AlarmTempMinDegCelcius));
                }
            }
        }
        public string AlarmMinSampleTimeSec
        {
            get => Model.AlarmMinSampleTimeSec.ToString();
            set
            {
                if (uint.TryParse(value, out uint val))
                {
                    this.SetProperty(_val => Model.AlarmMinSampleTimeSec = _val, () => Model.AlarmMinSampleTimeSec, val, nameof(AlarmMinSampleTimeSec));
                }
            }
        }

        public string PollingTimeSec
        {
            get => Model.PollingTimeSec.ToString();
            set
            {
                // ushort range: "70000" overflows and is ignored, while "600" is stored.
                if (ushort.TryParse(value, out ushort val))
                {
                    this.SetProperty(_val => Model.PollingTimeSec = _val, () => Model.PollingTimeSec, val, nameof(PollingTimeSec));
                }
            }
        }

        public bool EnLtl
        {
            get => Model.EnableLtl;
            // Boolean switches need no parsing and go straight to the model.
            set => this.SetProperty(_val => Model.EnableLtl = _val, () => Model.EnableLtl, value, nameof(EnLtl));
        }

        public bool UseStartTime
        {
            get => Model.UseStartTimestamp;
            set => this.SetProperty(_val => Model.UseStartTimestamp = _val, () => Model.UseStartTimestamp, value, nameof(UseStartTime));
        }
        public string StartTime
        {
            // The stored stamp is UTC: the getter shows it as local time and the setter takes the
            // entered local time back to UTC, so re-entering the shown text keeps the stamp.
            get => Y2KTimeTools.FromY2KTimestamp(Model.StartTimeStamp).ToLocalTime().ToString("yyyy.MM.dd HH:mm");
            set
            {
                if (DateTime.TryParse(value, out DateTime val))
                {
                    uint y2kVal = Y2KTimeTools.ToY2KTimestamp(val.ToUniversalTime());
                    this.SetProperty(_val => Model.StartTimeStamp = _val, () => Model.StartTimeStamp, y2kVal, nameof(StartTime));
                }
            }
        }

        public bool UseStopTime
        {
            get => Model.UseStopTimestamp;
            set => this.SetProperty(_val => Model.UseStopTimestamp = _val, () => Model.UseStopTimestamp, value, nameof(UseStopTime));
        }
        public string StopTime
        {
            get => Y2KTimeTools.FromY2KTimestamp(Model.StopTimeStamp).ToLocalTime().ToString("yyyy.MM.dd HH:mm");
            set
            {
                // Text without an offset parses with Unspecified kind, which ToUniversalTime
                // treats as local, giving the same local-to-UTC step as StartTime.
                if (DateTime.TryParse(value, out DateTime val))
                {
                    uint y2kVal = Y2KTimeTools.ToY2KTimestamp(val.ToUniversalTime());
                    this.SetProperty(_val => Model.StopTimeStamp = _val, () => Model.StopTimeStamp, y2kVal, nameof(StopTime));
                }
            }
        }

        /// <summary>
        /// Has a setter, so the view can also be switched after construction.
        /// </summary>
        public Visibility LtlAvailable
        {
            get => ltlAvailable;
            set => this.SetProperty(ref ltlAvailable, value, nameof(LtlAvailable));
        }
    }
}
