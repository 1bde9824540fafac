/*
 * Presents one recorded event's descriptor for display. The constructor converts the raw fields
 * once: the Y2K timestamp to a DateTime, hundredths of a degree to degrees, and tenths of a hertz
 * to a sample period. It also picks the event colour from the maximum trigger value. The other
 * properties read the model directly or format these stored values into titles.
 */
using System;
using System.Windows.Media;
using DRAVANOR;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RecordDescrViewModel :ViewModelBase
    {
        public readonly RecordDescr Model;

        private readonly DateTime recordTime;
        private readonly bool tempAvailable;
        private readonly double temperature;

        private readonly TimeSpan sampleTime;

        public RecordDescrViewModel(RecordDescr model)
        {
            this.Model = model;
            recordTime = Y2KTimeTools.FromY2KTimestamp(Model.RecordTime);
            // For example, 2350 becomes 23.5.
            temperature = Model.Temp100thDeg / 100.0;
            tempAvailable = Model.IncTemp;
            // For example, 500 tenths of a hertz is 50 Hz, giving 0.02 s. A frequency of 0 makes
            // the period infinite, and TimeSpan.FromSeconds throws.
            sampleTime = TimeSpan.FromSeconds(1.0 / (Model.RecordFreq_10thHz / 10.0) );
            Color = RecordEventHelpers.GetColor(Model.MaxTriggerValue);
        }

        public string DeviceSerial => Model.DeviceSerial;

        public VersionExt DeviceFwVersion => Model.DeviceFwVersion;

        public DateTime RecordTime => recordTime;
        
        public double Temperature => temperature;

        public ushort MaxTriggerValue => Model.MaxTriggerValue;

        public ushort PreTriggerSamples => Model.PreTriggerSamples;

        public TimeSpan SampleTime => sampleTime;

        /// <summary>
        /// The sample period in milliseconds: 50 Hz gives 20.
        /// </summary>
        public double SampleTimeMS => 1000.0/SampleTimeHZ;

        public double SampleTimeHZ => Model.RecordFreq_10thHz / 10.0;

        public ushort RecordNumber => Model.RecordNumber;

        /// <summary>
        /// The temperature is appended only when the descriptor reports it as included.
        /// </summary>
        public string Title => tempAvailable? $"{RecordTime.AsISO8601Millis()}[{MaxTriggerValue}] {Temperature}°C" : $"{RecordTime.AsISO8601Millis()}[{MaxTriggerValue}]";

        public string TitleShort => $"{RecordTime.AsISO8601Millis()}[{MaxTriggerValue}]";

        public Color Color { get; }

        public string TitleMaxTriggerValue => $"{MaxTriggerValue,4}";

        public string TitleRecordTime => $"{RecordTime}";
        /// <summary>
        /// A new brush is created on each read.
        /// </summary>
        public Brush Brush => new SolidColorBrush(Color);
    }
}
