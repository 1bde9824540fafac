/*
 * Wraps an event point and exposes its time, value and message as read-only properties that read
 * through to the model on every access.
 */
using DRAVANOR.GUI;
using System;

namespace DRAVANOR.Plot.GUI
{
    public class EventDataPointViewModel : ViewModelBase<EventDataPoint>
    {
        public EventDataPointViewModel(EventDataPoint model) : base(model)
        { }

        public DateTime DateTime => Model.DateTime;

        public double Value => Model.Value;

        public string Message => Model.Message;
    }
}
