/*
 * Wraps a TriggerConfig for binding, showing thresholds as text with three decimals and times as
 * whole milliseconds. Each setter parses with the current culture, using double for thresholds and
 * ushort for times. Only values that parse are passed to SetProperty; other text is dropped and
 * the model keeps its previous value.
 */
using System.ComponentModel.DataAnnotations;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class TriggerConfigViewModel : ViewModelBase
    {
        private readonly TriggerConfig Model;

        public TriggerConfigViewModel(TriggerConfig model)
        {
            this.Model = model;
        }

        public string AccAlarmThreshold
        {
            // "F3" shows 9.81 as "9.810". A stored value with more decimals is shown rounded, and
            // it becomes rounded in the model only if that text is written back.
            get => Model.AlarmThreshold_Mpss.ToString("F3");
            set
            {
                // double.TryParse uses the current culture, so the decimal separator expected here
                // follows the system settings. Input such as "1,5" can therefore parse differently
                // from one culture to another.
                if (double.TryParse(value, out double val))
                {
                    SetProperty(v => Model.AlarmThreshold_Mpss = v, () => Model.AlarmThreshold_Mpss, val);
                }
            }
        }

        public string AccTrgThreshold
        {
            get => Model.TrgThreshold_Mpss.ToString("F3");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    SetProperty(v => Model.TrgThreshold_Mpss = v, () => Model.TrgThreshold_Mpss, val);
                }
            }
        }

        public string AccHoldThreshold
        {
            get => Model.HoldThreshold_Mpss.ToString("F3");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    SetProperty(v => Model.HoldThreshold_Mpss = v, () => Model.HoldThreshold_Mpss, val);
                }
            }
        }

        public string AccTrgTime
        {
            get => Model.TrgThresholdTime_Ms.ToString();
            set
            {
                // Times are limited to 0 to 65535 ms; negative or larger input fails to parse and
                // is ignored.
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.TrgThresholdTime_Ms = v, () => Model.TrgThresholdTime_Ms, val);
                }
            }
        }

        public string AccHoldTime
        {
            get => Model.HoldTime_Ms.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.HoldTime_Ms = v, () => Model.HoldTime_Ms, val);
                }
            }
        }

        public string Lvl1Threshold
        {
            get => Model.Lvl1_Mpss.ToString("F3");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    SetProperty(v => Model.Lvl1_Mpss = v, () => Model.Lvl1_Mpss, val);
                }
            }
        }

        public string Lvl2Threshold
        {
            get => Model.Lvl2_Mpss.ToString("F3");
            set
            {
                if (double.TryParse(value, out double val))
                {
                    SetProperty(v => Model.Lvl2_Mpss = v, () => Model.Lvl2_Mpss, val);
                }
            }
        }

        public string Lvl2WindowTime
        {
            get => Model.Lvl2Window_Ms.ToString();
            set
            {
                // Same ushort limit as the other millisecond fields, so the window cannot exceed
                // 65535 ms.
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.Lvl2Window_Ms = v, () => Model.Lvl2Window_Ms, val);
                }
            }
        }
    }
}
