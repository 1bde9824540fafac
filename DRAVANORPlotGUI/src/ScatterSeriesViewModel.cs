/*
 * Wraps one OxyPlot ScatterSeries for the GUI. Its colour comes from the resolved marker fill, and
 * selection thickens the marker outline.
 */
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;

namespace DRAVANOR.Plot.GUI
{
    public class ScatterSeriesViewModel : XYAxisSeriesViewModel, IEquatable<ScatterSeriesViewModel>, IEquatable<ScatterSeries>
    {
        public oxy.ScatterSeriesDataPointFormatter Formatter { get; }
        public new ScatterSeries Model => (ScatterSeries)base.Model;
        public ScatterSeriesViewModel(ScatterSeries model) : base(model)
        {
            // The base constructor has already run Invalidated before this assignment, so
            // Invalidated cannot use Formatter.
            Formatter = new(Model);
        }

        public override void Invalidated()
        {
            Color = Model.ActualMarkerFillColor.ToColor();
        }

        public override bool Equals(object obj) => Equals(obj as ScatterSeriesViewModel);
        public bool Equals(ScatterSeriesViewModel other) => Equals(other?.Model);
        /// <summary>
        /// Two view models are equal only when they wrap the very same ScatterSeries instance.
        /// GetHashCode follows the same rule.
        /// </summary>
        public bool Equals(ScatterSeries other) => ReferenceEquals(Model, other);

        public override int GetHashCode() => Model.GetHashCode();

        public override void Select()
        {
            // DeSelect divides by the same factor. An outline of 1 goes to 1.8 and back to 1 only
            // when each Select has a matching DeSelect.
            Model.MarkerStrokeThickness *= 1.8;
        }

        public override void DeSelect()
        {
            Model.MarkerStrokeThickness /= 1.8;
        }
    }
}
