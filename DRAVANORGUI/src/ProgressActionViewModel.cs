using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Represents a simple progress action view model.
    /// </summary>
    public class ProgressActionViewModel : CountActionViewModel
    {
        /// <summary>
        /// The progress action handler that this view model wraps.
        /// </summary>
        private readonly IProgressActionHandler _action;

        /// <summary>
        /// Creates a new simple progress action view model.
        /// </summary>
        /// <param name="action"> The action handler.</param>
        public ProgressActionViewModel(IProgressActionHandler action)
        : base(action)
        {
            _action = action;
        }

        /// <summary>
        /// Callback function called when the underlying action is updated.
        /// </summary>
        protected override void _OnActionUpdated()
        {
            base._OnActionUpdated();

            // Notifies every property derived from the action, so bindings to Percent, Total and
            // Indeterminate refresh together with the base class's properties.
            OnPropertyChanged("Percent");
            OnPropertyChanged("Total");
            // Indeterminate depends on both Total and Completed, so it has to be raised on every
            // update, not only when Total changes.
            OnPropertyChanged("Indeterminate");
        }

        /// <summary>
        /// Marker whether the action is indeterminate or not.
        /// </summary>
        public bool Indeterminate => _action.Total == 0 && !_action.Completed;

        /// <summary>
        /// The maximum value of the progress indicator.
        /// </summary>
        public virtual uint Maximum => _action.Total;

        /// <summary>
        /// The completion percantage between <c>0.0</c> and <c>1.0</c>.
        /// </summary>
        public double Percent => _action.Percent;

        /// <summary>
        /// Return the string representation of <c>Total</c>.
        /// </summary>
        private string TotalToString()
        {
            // A total of zero means the size is unknown, shown as a dash; the same condition
            // drives Indeterminate while the action runs.
            if (_action.Total == 0)
            {
                return "-";
            }
            else if (_action.ConvertTotal == null)
            {
                return _action.Total.ToString()!;
            }
            else
            {
                // The action's converter, when present, formats the raw total, for example into a
                // larger unit.
                return _action.ConvertTotal(_action.Total).Value!;
            }
        }

        /// <summary>
        /// The total size of the progress action. The work value assigned to
        /// the progress indicator.
        /// </summary>
        public string Total
        {
            get
            {
                // Unit is inherited from the base view model; with a unit, a total of 2048 and
                // unit "KB" yields "2048(KB)".
                if (Unit == null)
                {
                    return TotalToString();
                }
                else
                {
                    return $"{TotalToString()}({Unit})";
                }
            }
        }

    }
}
