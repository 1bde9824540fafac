/*
 * Adds an event timeline to the record view. Every record descriptor becomes a coloured event
 * point, sorted and shown in a separate plot. Clicking a point selects the descriptor with the
 * same record time and sets SelectedIndex to 1. Selecting a descriptor focuses the matching point,
 * so each view follows the other. A software trigger configuration with fixed starting values is
 * shared with the plot handler.
 */
using System;
using OxyPlot;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class RecordsHistoryViewModel : RecordsHandlerViewModel
    {
        public ColorRangeEventViewModel EventVM { get; }
        public PlotViewModel EventPlotVM { get; }

        private SwTriggerConfig SwTriggerConfig { get; }
        public SwTriggerConfigViewModel SwTriggerConfigVM { get; }

        public RecordsHistoryViewModel()
        {
            // The default zoom binding is removed first. The event plot then gets hover tracking,
            // zoom selection and a tracker click that calls FocusData.
            ColorRangeEventModel dataModel = new ColorRangeEventModel(new ColorRangeEventDataSource("Records", RecordEventHelpers.RecordColors));
            dataModel.Setup();
            EventVM = new ColorRangeEventViewModel(dataModel);
            EventPlotVM = new PlotViewModel(EventVM.PlotModel, EventVM.Controller);
            EventVM.Controller.UnbindDefaultZoom();
            EventVM.Controller.AddHoverTrackManipulator();
            EventVM.Controller.AddControlZoomSelect();
            EventVM.Controller.AddTrackerSelect(FocusData);

            // The handler and the view model hold the same instance, and SwTriggerUpdated is
            // passed to the view model as its update callback.
            this.SwTriggerConfig = new SwTriggerConfig(enable: true, windowMS: 40, filterLvl1: true, lvl1: 200.0, lvl2WindowMS: 50, filterLvl2: true, lvl2: 180.0);
            PlotHandler.SwTriggerConfig = SwTriggerConfig;
            SwTriggerConfigVM = new SwTriggerConfigViewModel(SwTriggerConfig, PlotHandler.SwTriggerUpdated);
        }

        #region SelectedIndex

        private int selectedIndex;
        public int SelectedIndex
        {
            get => selectedIndex;
            set => SetProperty(ref selectedIndex, value);
        }

        #endregion SelectedIndex

        #region EventHandlers

        private void FocusData(TrackerHitResult result)
        {
            EventDataPointViewModel focusedData = EventVM.GetDataVM(result);

            if (focusedData != null)
            {
                EventVM.FocusData(focusedData);

                UpdatedFocusedDescr(focusedData);
                SelectedIndex = 1;
            }
        }

        private void UpdatedFocusedDescr(EventDataPointViewModel focusedData)
        {
            if (focusedData == null)
            {
                return;
            }

            // Record time and event time must be exactly equal, and the first matching descriptor
            // is taken. Reselecting the current descriptor is skipped so its record is not loaded
            // again.
            if (!RecordDescrs.TryFirst(val => val.RecordTime == focusedData.DateTime, out RecordDescrViewModel descr))
            {
                return;
            }

            if (descr == SelectedRecordDescr)
            {
                return;
            }

            // This calls the override, which also runs UpdatedFocusedEvent and focuses the
            // matching point again.
            SetSelectedRecordDescr(descr);
        }

        /// <summary>
        /// Set the focus in Event Plot
        /// </summary>
        /// <param name="descr"></param>
        private void UpdatedFocusedEvent(RecordDescrViewModel descr)
        {
            if (descr == null)
            {
                return;
            }

            // Matched by exact time equality. A descriptor with no event point leaves the focus
            // unchanged.
            if (!EventVM.DataVMs.TryFirst(val => val.DateTime == descr.RecordTime, out EventColorDataPointViewModel evData))
            {
                return;
            }

            EventVM.FocusData(evData);
        }

        #endregion EventHandlers

        /// <summary>
        /// Rebuilt from RecordDescrs, which is empty after RecordsRemove, so the timeline then
        /// shows no events.
        /// </summary>
        private void UpdateRecordEvents()
        {
            var data = RecordStreamFactory.ToEventData(RecordDescrs);

            EventDataSourceHelpers.Sort(data);
            EventVM.SetData(data);
        }

        protected override void RecordDescrsUpdated()
            => UpdateRecordEvents();

        protected override void SetSelectedRecordDescr(RecordDescrViewModel value)
        {
            base.SetSelectedRecordDescr(value);
            UpdatedFocusedEvent(value);
        }
    }
}
