/*
 * Wraps the line series of an attached handler in LineSeriesViewModel objects and exposes them as
 * Series. It raises a "Series" property change whenever the wrapped set is replaced or dropped.
 * Attach first clears any earlier set, so two attaches in a row never mix series.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using OxyPlot.Series;

namespace DRAVANOR.Plot.GUI.gui
{

    public interface ILineSeriesPlotHandler
    {
        IEnumerable<LineSeries> Series { get; }
        IEnumerable<OxyPlot.Axes.LinearAxis> Axes { get; }
        bool IsAttached { get; }
    }


    public class LineSeriesPlotViewModel : PlotViewModel
    {

        /// <summary>
        /// Null while detached. Otherwise it holds one wrapper per handler series, in handler
        /// order, taken when Attach runs.
        /// </summary>
        private LineSeriesViewModel[]? _Series;

        public LineSeriesPlotViewModel(OxyPlot.PlotModel model, OxyPlot.PlotController controller) : base(model, controller){}

        [MemberNotNullWhen(true, nameof(_Series))]
        public bool IsAttached => _Series != null;

        public IEnumerable<LineSeriesViewModel> Series
        {
            get
            {
                if (!IsAttached)
                {
                    return System.Linq.Enumerable.Empty<LineSeriesViewModel>();
                }
                return _Series;
            }
        }

        public void Detach(){
            if (IsAttached)
            {
                _Series = null;
                OnPropertyChanged("Series");
            }
        }

        public void Attach(ILineSeriesPlotHandler handler){
            if (IsAttached)
            {
                // Detaching first raises a change even when the new handler turns out to be
                // unattached, which leaves the view with an empty Series.
                Detach();
            }
            if (handler.IsAttached)
            {
                List<LineSeriesViewModel> list = new();
                foreach (LineSeries s in handler.Series)
                {
                    list.Add(new LineSeriesViewModel(s));
                }
                _Series = list.ToArray();
                OnPropertyChanged("Series");
            }            
        }

    }


}
