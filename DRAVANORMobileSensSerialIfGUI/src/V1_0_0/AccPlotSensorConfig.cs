using OxyPlot;
using OxyPlot.Annotations;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public static class AccPlotSensorConfigExtensions
    {
        /// <summary>
        /// Checks if the <paramref name="config"/> has changed in a way, that requires FVM backup.
        /// <see cref="HasToBackupData"/>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool UpdateFVM(this AccPlotSensorConfig config, AccPlotSensorConfig other)
        {
            // Only a change to AddFVM counts; the other settings are not compared here.
            return config.AddFVM != other.AddFVM;
        }

        /// <summary>
        /// Checks if the <paramref name="config"/> has changed in a way, that requires HP backup.
        /// <see cref="HasToBackupData"/>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool UpdateHP(this AccPlotSensorConfig config, AccPlotSensorConfig other)
        {
            // A new frequency counts as a change even while the HP stays switched off.
            return config.AddHP != other.AddHP || config.HPFreq != other.HPFreq;
        }

        /// <summary>
        /// Checks if the <paramref name="config"/> has changed in a way, that requires backup.
        /// <see cref="UpdateHP"/>
        /// <see cref="UpdateFVM"/>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool HasToBackupData(this AccPlotSensorConfig config,
                                           AccPlotSensorConfig other)

        {
            // HP or FVM changes call for a backup.
            return config.UpdateHP(other) || config.UpdateFVM(other);
        }

        /// <summary>
        /// Checks if the <paramref name="config"/> has changed in a way, that requires update.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool HasToUpdate(this AccPlotSensorConfig config, AccPlotSensorConfig other)
        {
            // Depends on how Equals is defined for AccPlotSensorConfig; if it is only reference
            // equality, two separate instances always count as changed.
            return !config.Equals(other);
        }
    }

    public class AccPlotSensorConfigViewModel : ViewModelBase
    {
        protected readonly TimePlotViewModel PlotVM;

        public readonly AccPlotSensorConfig Config;

        private bool hasChanged = false;

        /// <summary>
        /// Is <c>true</c> if the HP should be added.
        /// </summary>
        public virtual bool HP
        {
            get => Config.AddHP;
            set
            {
                // HasChanged is set only when the value actually changed, so writing the same
                // value does not mark the config as dirty.
                if (SetProperty(v => Config.AddHP = v, () => Config.AddHP, value))
                {
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// The current frequency used for the HP.
        /// </summary>
        public virtual double Freq
        {
            get => Config.HPFreq;
            protected set
            {
                if (SetProperty(v => Config.HPFreq = v, () => Config.HPFreq, value))
                {
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Is <c>true</c> if the FVM should be added.
        /// </summary>
        public virtual bool FVM
        {
            get => Config.AddFVM;
            set
            {
                if (SetProperty(v => Config.AddFVM = v, () => Config.AddFVM, value))
                {
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Used by the UI to get the current Frequency.
        /// </summary>
        public string FreqValS
        {
            get => Freq.ToString();
            set
            {
                // Text that doesn't parse is ignored, and Freq keeps its old value. Parsing uses
                // the current culture, so "0,5" and "0.5" are read differently depending on
                // locale.
                if (double.TryParse(value, out double val))
                {
                    Freq = val;
                    // Raised again so the text box shows the value as Freq formats it, e.g. "5.0"
                    // comes back as "5".
                    OnPropertyChanged(nameof(FreqValS));
                }
            }
        }


        public bool HasChanged
        {
            get => hasChanged;
            // Setting the property through SetExecuteProperty also notifies; setting it is limited
            // to this class and subclasses.
            protected set => this.SetExecuteProperty(ref hasChanged, value);
        }

        public AccPlotSensorConfigViewModel(TimePlotViewModel plotVM, AccPlotSensorConfig config)
        {
            PlotVM = plotVM;
            Config = config;
        }
    }
}
