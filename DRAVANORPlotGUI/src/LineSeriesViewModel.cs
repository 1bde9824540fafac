/*
 * Wraps one OxyPlot LineSeries for the GUI. It reports the series' resolved line colour and shows
 * selection by thickening the line.
 */
using OxyPlot.Wpf;
using System;
using System.Windows.Media;
using LineSeries = OxyPlot.Series.LineSeries;

namespace DRAVANOR.Plot.GUI
{
    public class LineSeriesViewModel : XYAxisSeriesViewModel, IEquatable<LineSeriesViewModel>, IEquatable<LineSeries>
    {
        public oxy.LineSeriesDataPointFormatter Formatter { get; }

        public new LineSeries Model => (LineSeries)base.Model;
        public LineSeriesViewModel(LineSeries model) : base(model)
        {
            // The base constructor has already called Invalidated before this line runs, so
            // Invalidated must not depend on Formatter.
            Formatter = new(Model);
        }


        public override void Invalidated()
        {
            Color = Model.ActualColor.ToColor();
        }

        public override bool Equals(object obj) => Equals(obj as LineSeriesViewModel);
        public bool Equals(LineSeriesViewModel other) => Equals(other?.Model);
        /// <summary>
        /// Equality is identity of the wrapped series, so two view models over the same LineSeries
        /// compare and hash alike.
        /// </summary>
        public bool Equals(LineSeries other) => ReferenceEquals(Model, other);

        public override int GetHashCode() => Model.GetHashCode();

        public override void Select()
        {
            // Must be paired with DeSelect. A stroke of 2 becomes 3.6 and then returns to 2, but
            // two Selects in a row give 6.48.
            Model.StrokeThickness *= 1.8;
        }

        public override void DeSelect()
        {
            Model.StrokeThickness /= 1.8;
        }
    }
}
