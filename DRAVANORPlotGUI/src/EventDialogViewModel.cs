/*
 * Backs the event dialog. It shares the event view model's plot model and controller and adjusts
 * that controller for hover tracking, control-zoom selection and click-to-focus. A tracker hit is
 * turned into a point view model and focused, and FocusedData then raises a change notification.
 */
using OxyPlot;
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    public class EventDialogViewModel : DlgViewModel
    {
        public PlotViewModel PlotVM { get; }
        public EventViewModelBase EventVM { get; }
        public override bool AllowCancel => true;

        public EventDialogViewModel(EventViewModelBase eventVM)
        {
            // The controller is shared with the event view model, so the changes below apply to
            // that same controller.
            PlotVM = new PlotViewModel(eventVM.PlotModel, eventVM.Controller);
            this.EventVM = eventVM;
            PlotVM.Controller.UnbindDefaultZoom();
            PlotVM.Controller.AddHoverTrackManipulator();
            PlotVM.Controller.AddControlZoomSelect();
            PlotVM.Controller.AddTrackerSelect(FocusData);
        }

        private void FocusData(TrackerHitResult result)
        {
            // Hits that match no data view model are ignored, and then no notification is raised.
            if (EventVM.GetDataVM(result) is { } viewModel)
            {
                EventVM.FocusData(viewModel);
                OnPropertyChanged(nameof(FocusedData));
            }
        }

        public EventDataPointViewModel FocusedData
        {
            get => this.EventVM.FocusedData;
            set
            {
                // A null value leaves the focus as it is. The notification still fires, so the
                // binding reads the current focus back.
                if (value is not null)
                {
                    EventVM.FocusData(value);
                }
                OnPropertyChanged(nameof(FocusedData));
            }
        }

        public string Title => EventVM.Title;

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
    }
}
