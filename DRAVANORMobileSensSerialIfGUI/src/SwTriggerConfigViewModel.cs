using System;
using DRAVANOR.GUI;
using static DRAVANOR.GUI.ViewModelBase;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// ViewModel used for the software trigger configuration window.
    /// </summary>
    public class SwTriggerConfigViewModel: ViewModelBase
    {
        /// <summary>
        /// Command that will call the <see cref="Update"/> method.
        /// </summary>
        public RelayCommand CmdUpdate { get; }

        /// <summary>
        /// Configuration.
        /// </summary>
        public SwTriggerConfig Config { get; }

        /// <summary>
        /// Is called once an update event in the window happens so that the window can
        /// process it.
        /// </summary>
        private readonly Action Updated;

        /// <summary>
        /// Initializes a new instance of the SwTriggerConfigViewModel class.
        /// </summary>
        /// <param name="config">The configuration object associated with the view model.</param>
        /// <param name="updated">A callback function invoked when the configuration has been updated.</param>
        public SwTriggerConfigViewModel(SwTriggerConfig config, Action updated)
        {
            Config = config;
            // The update command is only enabled while unapplied edits are pending.
            CmdUpdate = new RelayCommand(OnUpdate,
                () => IsUpdated,
                this);
            Updated = updated;
        }

        /// <summary>
        /// Indicates whether the configuration has been updated.
        /// </summary>
        public bool IsUpdated { get; private set; }

        /// <summary>
        /// Indicates whether the software trigger is enabled.
        /// </summary>
        public bool Enable
        {
            get => Config.Enable;
            set
            {
                // Toggles apply at once through OnUpdate; numeric fields only set IsUpdated and
                // wait for the update command.
                if (SetProperty(v => Config.Enable = v,
                    () => Config.Enable,
                    value,
                    nameof(Enable)))
                {
                    IsUpdated = true;
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// The measurement window duration (in ms) after which a trigger event is detected.
        /// </summary>
        public uint WindowMS
        {
            get => Config.WindowMS;
            set
            {
                if (SetProperty(v => Config.WindowMS = v,
                    () => Config.WindowMS,
                    value,
                    nameof(WindowMS)))
                {
                    IsUpdated = true;
                    // The string view of the same value is refreshed so a bound text box shows the
                    // change.
                    OnPropertyChanged(nameof(WindowMSS));
                }
            }
        }

        /// <summary>
        /// The measurement window in ms after which a trigger event is detected in string format.
        /// </summary>
        public string WindowMSS
        {
            get => WindowMS.ToString();
            set
            {
                // Text that does not parse, including negative numbers, is ignored and the
                // previous value stays.
                if (uint.TryParse(value, out uint val))
                {
                    WindowMS = val;
                }
            }
        }

        /// <summary>
        /// Indicates whether noise below <see cref="Lvl1"/> should be filtered.
        /// </summary>
        public bool FilterLvl1
        {
            get => Config.FilterLvl1;
            set
            {
                if (SetProperty(v => Config.FilterLvl1 = v,
                    () => Config.FilterLvl1,
                    value,
                    nameof(FilterLvl1)))
                {
                    IsUpdated = true;
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// The lower filter threshold used to detect and filter noise.
        /// </summary>
        public double Lvl1
        {
            get => Config.Lvl1;
            set
            {
                if (SetProperty(v => Config.Lvl1 = v,
                    () => Config.Lvl1,
                    value,
                    nameof(Lvl1)))
                {
                    IsUpdated = true;
                    OnPropertyChanged(nameof(Lvl1S));
                }
            }
        }

        /// <summary>
        /// Lower filter threshold used to detect and filter noise in string format.
        /// </summary>
        public string Lvl1S
        {
            get => Lvl1.ToString();
            set
            {
                // Parsing uses the current culture, so the decimal separator follows the user's
                // locale.
                if (double.TryParse(value, out double val))
                {
                    Lvl1 = val;
                }
            }
        }

        /// <summary>
        /// The measurement window duration after which noise below <see cref="Lvl2"/> should be filtered.
        /// </summary>
        public uint Lvl2WindowMS
        {
            get => Config.Lvl2WindowMS;
            set
            {
                if (SetProperty(v => Config.Lvl2WindowMS = v,
                    () => Config.Lvl2WindowMS,
                    value,
                    nameof(Lvl2WindowMS)))
                {
                    IsUpdated = true;
                    OnPropertyChanged(nameof(Lvl2WindowMSS));
                }
            }
        }

        /// <summary>
        /// The measurement window duration after which noise below <see cref="Lvl2"/> should be filtered in string format.
        /// </summary>
        public string Lvl2WindowMSS
        {
            get => Lvl2WindowMS.ToString();
            set
            {
                if (uint.TryParse(value,out uint val))
                {
                    Lvl2WindowMS = val;
                }
            }
        }

        /// <summary>
        /// Indicates whether noise below <see cref="Lvl2"/> should be filtered.
        /// </summary>
        public bool FilterLvl2
        {
            get => Config.FilterLvl2;
            set
            {
                if (SetProperty(v => Config.FilterLvl2 = v,
                    () => Config.FilterLvl2,
                    value,
                    nameof(FilterLvl2)))
                {
                    IsUpdated = true;
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// The higher filter threshold used to filter noise.
        /// </summary>
        public double Lvl2
        {
            get => Config.Lvl2;
            set
            {
                if (SetProperty(v => Config.Lvl2 = v,
                    () => Config.Lvl2,
                    value,
                    nameof(Lvl2)))
                {
                    IsUpdated = true;
                    OnPropertyChanged(nameof(Lvl2S));
                }
            }
        }

        /// <summary>
        /// The higher filter threshold used to filter noise in string format.
        /// </summary>
        public string Lvl2S
        {
            get => Lvl2.ToString();
            set
            {
                if (double.TryParse(value,out double val))
                {
                    Lvl2 = val;
                }
            }
        }

        /// <summary>
        /// Handles the update triggered by the change in configuration properties;
        /// invokes the configured callback <see cref="Updated"/>.
        /// </summary>
        private void OnUpdate()
        {
            if (!IsUpdated)
            {
                return;
            }
            // The flag is cleared before the callback so a reentrant call does not apply the same
            // change twice.
            IsUpdated = false;
            Updated();
        }
    }
}
