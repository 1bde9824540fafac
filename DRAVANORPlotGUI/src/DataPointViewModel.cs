using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI.oxy;
using System.Runtime.CompilerServices;

namespace DRAVANOR.Plot.GUI
{
    using OxyPlot;

    /// <summary>
    /// Stores a <see cref="DataPoint"/> with its <see cref="X"/> and <see cref="Y"/> values.
    /// Uses an <see cref="IDataPointFormatter"/> to get the values as string.
    /// </summary>
    public class DataPointViewModel : ViewModelBase
    {
        /// <summary>
        /// The formatter for the <see cref="DataPoint"/> to get the <see cref="X"/> and the <see cref="Y"/> value.
        /// </summary>
        private readonly IDataPointFormatter Formatter;
        /// <summary>
        /// A <see cref="DataPoint"/>. Its values will be accesed as string via <see cref="X"/> and <see cref="Y"/>.
        /// </summary>
        private DataPoint dataPoint;
        /// <summary>
        /// A <see cref="DataPoint"/>. Its values will be accesed as string via <see cref="X"/> and <see cref="Y"/>.
        /// </summary>
        public DataPoint DataPoint
        {
            get
            {
                return dataPoint;
            }
            set
            {
                // SetProperty may skip an unchanged value, but X and Y are still announced on
                // every set.
                SetProperty(ref dataPoint, value);
                OnPropertyChanged(nameof(X));
                OnPropertyChanged(nameof(Y));
            }
        }
        /// <summary>
        /// The <see cref="X"/> value of the <see cref="DataPoint"/>.
        /// </summary>
        public string X
        {
            get
            {
                // Text depends entirely on the formatter, which must be set; a null formatter
                // makes this throw.
                return Formatter.XToString(DataPoint);
            }
        }
        /// <summary>
        /// The <see cref="Y"/> value of the <see cref="DataPoint"/>.
        /// </summary>
        public string Y
        {
            get
            {
                return Formatter.YToString(DataPoint);
            }
        }

        public DataPointViewModel(IDataPointFormatter formatter, DataPoint dataPoint)
        {
            this.Formatter = formatter;
            // Assigned through the property, so the formatter must already be set before X and Y
            // are first announced.
            this.DataPoint = dataPoint;
        }
    }
}
