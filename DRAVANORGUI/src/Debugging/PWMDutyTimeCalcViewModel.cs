/*
 * Wraps a PWMTimeCalc for display, passing its interval, duty and duty percent through and
 * forwarding start, stop and restart calls to it. Update throttles change notifications: it raises
 * OnPropertiesChanged only after more than UpdaterIntervallMs has passed since the last one, so it
 * can be called often.
 */
using DRAVANOR.Debugging;
using System;
using System.Diagnostics;

namespace DRAVANOR.GUI.Debugging
{
    public class PWMDutyTimeCalcViewModel : ViewModelBase
    {
        public PWMTimeCalc Model { get; }

        public PWMDutyTimeCalcViewModel() : this(new PWMTimeCalc())
        {
        }

        public uint UpdaterIntervallMs { get; set; } = 250;
        private readonly Stopwatch swUpdate = Stopwatch.StartNew();

        public PWMDutyTimeCalcViewModel(PWMTimeCalc model)
        {
            Model = model;
        }

        public TimeSpan Intervall => Model.Intervall;

        public TimeSpan Duty => Model.Duty;

        public double DutyPercent => Model.DutyPercent;

        public void Restart()
        {
            Model.Restart();
        }

        public void Start()
        {
            Model.Start();
        }

        public void Stop()
        {
            Model.Stop();
            Update();
        }

        public void Update()
        {
            // With the default 250, a call 100 ms after the last notification does nothing, while
            // one at 300 ms notifies and restarts the clock.
            if (swUpdate.ElapsedMilliseconds > UpdaterIntervallMs)
            {
                swUpdate.Restart();
                OnPropertiesChanged();
            }
        }
    }
}
