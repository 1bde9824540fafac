/*
 * Wraps a RecordConfig for binding. The recording frequency and the entry count are edited as text
 * and parsed to ushort, and three check boxes map onto bits 1, 2 and 3 of SensorFlags. Text that
 * does not parse leaves the model unchanged.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RecordConfigViewModel : ViewModelBase
    {
        private readonly RecordConfig Model;

        public RecordConfigViewModel(RecordConfig model)
        {
            this.Model = model;
        }

        public string Freq_10thHz
        {
            get => Model.Freq_10thHz.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.Freq_10thHz = v, () => Model.Freq_10thHz, val);
                }
            }
        }

        /// <summary>
        /// Sets the frequency from code without parsing, then raises the change notification for
        /// Freq_10thHz so bound views reread the text.
        /// </summary>
        public void Set_Freq10thHz(ushort freq10thHz)
        {
            this.Model.Freq_10thHz = freq10thHz;
            this.OnPropertyChanged(nameof(Freq_10thHz));
        }

        public string NumEntries
        {
            get => Model.NumEntries.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    this.SetProperty(v => Model.NumEntries = v, () => Model.NumEntries, val);
                }
            }
        }



        public bool Acc
        {
            get => Model.SensorFlags.GetBit(1);
            // The getter handed to SetProperty reads the flag back through this property, that is,
            // bit 1 of SensorFlags.
            set => SetProperty(v => Model.SensorFlags.ModBit(1, v), () => this.Acc, value);

        }

        public bool Ramp
        {
            get => Model.SensorFlags.GetBit(2);
            set => SetProperty(v => Model.SensorFlags.ModBit(2, v), () => this.Ramp, value);
        }

        public bool Trigger
        {
            get => Model.SensorFlags.GetBit(3);
            set => SetProperty(v => Model.SensorFlags.ModBit(3, v), () => this.Trigger, value);
        }
    }
}
