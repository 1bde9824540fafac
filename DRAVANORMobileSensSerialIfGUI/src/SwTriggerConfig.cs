namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Configuration class containing all parameters of the software trigger.
    /// </summary>
    public class SwTriggerConfig
    {
        /// <summary>
        /// Indicates whether the software trigger should be enabled or not.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Measurement window after which a trigger event is detected.
        /// </summary>
        public uint WindowMS { get; set; }

        /// <summary>
        /// Indicates whether to filter measurement values below a lower threshold.
        /// </summary>
        public bool FilterLvl1 { get; set; }

        /// <summary>
        /// The lower threshold for measurement values that should be filtered.
        /// </summary>
        public double Lvl1 { get; set; }

        /// <summary>
        /// The measurement window duration after which noise below <see cref="Lvl2"/> should be filtered.
        /// </summary>
        public uint Lvl2WindowMS { get; set; }

        /// <summary>
        /// Indicates whether to filter that is the cut-off when the measurement value exceeds <see cref="Lvl2"/>.
        /// </summary>
        public bool FilterLvl2 { get; set; }

        /// <summary>
        /// The higher threshold used for filtering noise.
        /// </summary>
        public double Lvl2 { get; set; }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="enable">Indicates whether the software trigger is enabled.</param>
        /// <param name="windowMS">The measurement window in milliseconds after which a trigger event is detected.</param>
        /// <param name="filterLvl1">Indicates whether to filter measurement values below a lower threshold.</param>
        /// <param name="lvl1">The lower threshold for filtering measurement values.</param>
        /// <param name="lvl2WindowMS">he measurement windowduration in milliseconds for filtering noise below a higher threshold.</param>
        /// <param name="filterLvl2">Indicates whether to filter noise below a higher threshold.</param>
        /// <param name="lvl2">The higher threshold for filtering noise.</param>
        public SwTriggerConfig(bool enable,
            uint windowMS,
            bool filterLvl1,
            double lvl1,
            uint lvl2WindowMS,
            bool filterLvl2,
            double lvl2)
        {
            // Plain assignment with no checks; a zero window in milliseconds is accepted here and
            // only hits the sample conversion in the plot.
            Enable = enable;
            WindowMS = windowMS;
            FilterLvl1 = filterLvl1;
            Lvl1 = lvl1;
            Lvl2WindowMS = lvl2WindowMS;
            Lvl2 = lvl2;
            FilterLvl2 = filterLvl2;
        }
    }
}
