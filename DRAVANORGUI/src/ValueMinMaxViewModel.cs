/*
 * Tracks the latest value of a measurement with its running minimum, maximum and their spread,
 * plus a display format and unit. Setting Value sends the number through the virtual Add hook,
 * which subclasses can replace with filtering, while Minimum and Maximum are compared against the
 * raw incoming number.
 */
using System;

namespace DRAVANOR.GUI
{
    public class ValueMinMaxViewModel : ViewModelBase
    {
        protected double? _value;
        private double? _min;
        private double? _max;
        private double? _delta;

        protected virtual void Add(double value)
        {
            _value = value;
        }
        protected virtual void Set(double value)
        {
            _value = value;
        }

        public double? Value
        {
            get => _value;
            set => UpdateValue(value);
        }
        public double? Minimum
        {
            get => _min;
            private set => SetProperty(ref _min, value);
        }
        public double? Maximum
        {
            get => _max;
            private set => SetProperty(ref _max, value);
        }
        public double? Delta
        {
            get => _delta;
            private set => SetProperty(ref _delta, value);
        }


        /// <summary>
        /// A null Value is ignored entirely, leaving the value, the extremes and Delta as they are.
        /// </summary>
        private void UpdateValue(double? value)
        {
            if (value != null)
            {
                Add((double)value);
                if (Maximum == null || Maximum!.Value.CompareTo((double)value) < 0)
                {
                    Maximum = value;
                    if (Minimum != null)
                    {
                        // Delta is computed only once both extremes exist. For example, input 5
                        // sets Maximum then Minimum to 5 with Delta 0; a following 2 sets Minimum
                        // to 2 and Delta to 3.
                        Delta = Maximum - Minimum;
                    }
                }
                if (Minimum == null || Minimum!.Value.CompareTo((double)value) > 0)
                {
                    Minimum = value;
                    if (Maximum != null)
                    {
                        Delta = Maximum - Minimum;
                    }
                }
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Clears only the extremes and Delta; the current value stays, so the next update starts
        /// fresh extremes.
        /// </summary>
        public void Reset()
        {
            Minimum = null;
            Maximum = null;
            Delta = null;
        }

        public string ValueFormat { get; init; } = "";
        public string ValueUnit { get; init; } = "";
    }
}
