using System;
using System.ComponentModel;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// View model of a whole <see cref="Configuration"/>: one view model per section, each writing
    /// its edits straight into the configuration. <see cref="SubPropertiesChanged"/> reports every
    /// edit of a section (and of the name).
    /// </summary>
    public abstract class ConfigViewModel : ViewModelBase
    {
        protected ConfigViewModel(Configuration model)
        {
            Model = model;
            Ramp = new RampConfigViewModel(model.Ramp);
            Record = new RecordConfigViewModel(model.Record);
            Trigger = new TriggerConfigViewModel(model.Trigger);
            Device = new DeviceConfigViewModel(model.Device);
            LTL = new LTLConfigViewModel(model.LTL, model.IncLtl);
            Ramp.PropertyChanged += Section_PropertyChanged;
            Record.PropertyChanged += Section_PropertyChanged;
            Trigger.PropertyChanged += Section_PropertyChanged;
            Device.PropertyChanged += Section_PropertyChanged;
            LTL.PropertyChanged += Section_PropertyChanged;
        }

        /// <summary>
        /// Raised with the sender and the property of any edited section.
        /// </summary>
        public event PropertyChangedEventHandler? SubPropertiesChanged;

        public Configuration Model { get; }

        public string Name
        {
            get => Model.Name;
            set
            {
                if (SetProperty(v => Model.Name = v, () => Model.Name, value))
                {
                    SubPropertiesChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
                }
            }
        }

        public RampConfigViewModel Ramp { get; }
        public RecordConfigViewModel Record { get; }
        public TriggerConfigViewModel Trigger { get; }
        public DeviceConfigViewModel Device { get; }
        public LTLConfigViewModel LTL { get; }

        protected void Section_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SubPropertiesChanged?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Configuration with the high-g accelerometer (<see cref="ConfigHigh"/>).
    /// </summary>
    public class ConfigHighViewModel : ConfigViewModel
    {
        public ConfigHighViewModel(ConfigHigh model) : base(model)
        {
            Acc = new AccHighConfigViewModel((AccHighConfig)model.Acc);
            Acc.PropertyChanged += Section_PropertyChanged;
        }

        public AccHighConfigViewModel Acc { get; }
    }

    /// <summary>
    /// Configuration with the low-g accelerometer (<see cref="ConfigLow"/>).
    /// </summary>
    public class ConfigLowViewModel : ConfigViewModel
    {
        public ConfigLowViewModel(ConfigLow model) : base(model)
        {
            Acc = new AccLowConfigViewModel((AccLowConfig)model.Acc);
            Acc.PropertyChanged += Section_PropertyChanged;
        }

        public AccLowConfigViewModel Acc { get; }
    }

    /// <summary>
    /// Creates the view model matching the kind of a configuration.
    /// </summary>
    public static class ConfigViewModelFactory
    {
        public static ConfigViewModel CreateConfigViewModel(Configuration config) => config switch
        {
            ConfigHigh high => new ConfigHighViewModel(high),
            ConfigLow low => new ConfigLowViewModel(low),
            _ => throw new ArgumentException($"Unknown configuration {config.GetType().Name}", nameof(config)),
        };
    }
}
