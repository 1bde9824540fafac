/*
 * Edits the plot configuration of a static accelerometer sensor and pushes it to the sensor once
 * it has changed. One group of setters (HP, FVM and CmdUpdate) goes through Update, which sends a
 * clone of Config and redraws the plot. The MSV+TL setters go through MSVTUpdate, which also sets
 * the sensor's sampling rate and rewrites the "Acc" series titles to show the active filters. Both
 * paths share the HasChanged flag and clear it when they push. Nothing is sent while the provider
 * has no AccStaticSensor.
 */
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class AccStaticPlotSensorConfigViewModel : AccPlotSensorConfigViewModel
    {
        private readonly IPlotSensorProvider SensorProvider;

        public RelayCommand CmdUpdate { get; }
        public IPlotSeriesEventHandler SeriesEventHandler { get; set; }

        /// <summary>
        /// Asks the provider on every access, so the sensor can appear or disappear between calls.
        /// </summary>
        private AccStaticSensor Sensor => SensorProvider.TryGetSensor<AccStaticSensor>(out var sensor) ? sensor : null;

        public override bool HP
        {
            get => base.HP;
            set
            {
                base.HP = value;
                // A change to HP is pushed at once instead of waiting for CmdUpdate.
                if (HasChanged)
                {
                    Update();
                }
            }
        }

        public override bool FVM
        {
            get => base.FVM;
            set
            {
                base.FVM = value;
                if (HasChanged)
                {
                    Update();
                }
            }
        }

        private bool HasSensor => Sensor != null;

        public bool CanChange => HasChanged && HasSensor;

        /// <summary>
        /// Upper limit for the low-pass frequency. MSVTUpdate also uses it to set the sampling
        /// frequency.
        /// </summary>
        public double MSVTLPMax = 100;

        public AccStaticPlotSensorConfigViewModel(IPlotSensorProvider sensorProvider, TimePlotViewModel plotVM, AccPlotSensorConfig config) : base(plotVM, config)
        {
            SensorProvider = sensorProvider;
            CmdUpdate = new RelayCommand(Update, () => CanChange, this);
        }

        private void Update()
        {
            // Clearing HasChanged first makes CanChange false, so later calls do nothing until
            // another edit. Without a sensor, the flag stays set.
            if (HasChanged && Sensor is { } sensor)
            {
                HasChanged = false;
                sensor.SetConfig(Config.Clone(), PlotVM);
                PlotVM.Invalidate();
                SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.TypeChange);
            }
        }

        #region MSV+TL Settings

        public bool MSVTHP
        {
            get => Config.AddHP;
            set
            {
                // HasChanged is set and the sensor updated only when the value actually changed.
                if (SetProperty(v => Config.AddHP = v, () => Config.AddHP, value))
                {
                    HasChanged = true;
                    MSVTUpdate();
                }
            }
        }

        public double MSVTHPFreq
        {
            get => Config.HPFreq;
            private set
            {
                if (SetProperty(v => Config.HPFreq = v, () => Config.HPFreq, value))
                {
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Unlike the private setter, this wrapper always raises its own notification and calls
        /// MSVTUpdate. MSVTUpdate only pushes if the private setter marked a change.
        /// </summary>
        public double MSVTHPFrequency
        {
            get => MSVTHPFreq;
            set
            {
                MSVTHPFreq = value;
                OnPropertyChanged();
                MSVTUpdate();
            }
        }

        public bool MSVTLP
        {
            get => Config.AddLP;
            set
            {
                if (SetProperty(v => Config.AddLP = v, () => Config.AddLP, value))
                {
                    HasChanged = true;
                    MSVTUpdate();
                }
            }
        }

        public double MSVTLPFreq
        {
            get => Config.LPFreq;
            private set
            {
                if (SetProperty(v => Config.LPFreq = v, () => Config.LPFreq, value))
                {
                    HasChanged = true;
                }
            }
        }

        public double MSVTLPFrequency
        {
            get => MSVTLPFreq;
            set
            {
                MSVTLPFreq = value;
                OnPropertyChanged();
                MSVTUpdate();
            }
        }

        public double MSVTLPMaximum
        {
            get => MSVTLPMax;
            set
            {
                MSVTLPMax = value;
                // Clamps the low-pass frequency. For example, lowering the maximum to 50 while the
                // frequency is 80 sets it to 50 through MSVTLPFrequency, which itself runs
                // MSVTUpdate, so MSVTUpdate runs twice here.
                if (MSVTLPFreq > MSVTLPMax)
                {
                    MSVTLPFrequency = MSVTLPMax;
                }
                OnPropertyChanged();
                MSVTUpdate();
            }
        }

        /// <summary>
        /// Sets the flag directly, without a notification and without marking HasChanged.
        /// </summary>
        public void SetMSVTFVM()
        {
            Config.AddFVM = true;
        }

        public bool MSVTFVM
        {
            get => Config.AddFVM;
            set
            {
                if (SetProperty(v => Config.AddFVM = v, () => Config.AddFVM, value))
                {
                    HasChanged = true;
                    MSVTUpdate();
                }
            }
        }

        private void MSVTUpdate()
        {
            // Runs on every call, even when nothing changed. For example, the default maximum of
            // 100 gives a sampling frequency of 200.
            Sensor?.MSVTSetSamplingFrequency(MSVTLPMaximum * 2);
            if (HasChanged && Sensor is { } sensor)
            {
                HasChanged = false;
                sensor.MSVTSetConfig(Config.Clone(), PlotVM);
                if (PlotVM.Series != null)
                {
                    foreach (var series in PlotVM.Series)
                    {
                        var title = series.Title;
                        // Only series whose titles start with "Acc" are renamed.
                        if (title.StartsWith("Acc"))
                        {
                            if (title.IndexOf('[') != -1)
                            {
                                // Drops any earlier filter suffix from "[" onward, so suffixes do
                                // not pile up. For example, "Acc X [HP]" with only low-pass
                                // enabled becomes "Acc X [LP]". With neither filter it becomes
                                // plain "Acc X".
                                title = title.Substring(0, title.IndexOf('[')).Trim();
                            }
                            if (Config.AddHP && !Config.AddLP)
                            {
                                title += " [HP]";
                            }
                            else if (!Config.AddHP && Config.AddLP)
                            {
                                title += " [LP]";
                            }
                            else if (Config.AddHP && Config.AddLP)
                            {
                                title += " [HP + LP]";
                            }
                            series.MSVTSetTitle(title);
                        }
                    }
                }
                PlotVM.Invalidate();
            }
        }

        #endregion
    }
}
