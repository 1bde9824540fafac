/*
 * Exposes a counting action's current count, unit and raw value for binding, and raises change
 * notifications for them whenever the action updates.
 */
using DRAVANOR.Progress;
using System;

namespace DRAVANOR.GUI
{
    public class CountActionViewModel : ActionViewModel
    {
        private readonly ICountActionHandler _action;

        /// <summary>
        /// Uses the action's Convert function for display text when one is set, otherwise the
        /// count's ToString.
        /// </summary>
        public string Current => _action.Convert is null? _action.Current.ToString() : _action.Convert(_action.Current).Value;

        protected override void _OnActionUpdated()
        {
            base._OnActionUpdated();
            OnPropertyChanged(nameof(Current));
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Null when the action has no unit.
        /// </summary>
        public string Unit => _action.Unit?.Value;

        public virtual uint Value => _action.Current;
        public CountActionViewModel(ICountActionHandler action) : base(action)
        {
            _action = action;
        }
    }
}
