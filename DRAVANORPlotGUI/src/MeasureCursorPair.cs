using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// A pair of two MeasureCursors that forms a measurement area.
    /// </summary>
    public abstract class MeasureCursorPair : CursorBase, ICursorMoveHandler, IPlotAnnotationCleanUpProxy
    {
        /// <summary>
        /// The number of measurements based on the number of columns in the data view.
        /// </summary>
        private static readonly uint measureCount;

        /// <summary>
        /// The number of measurements based on the number of columns in the data view.
        /// </summary>
        public static uint MeasureCount { get { return measureCount; } }

        /// <summary>
        /// The number of measurements given by the number of value points.
        /// </summary>
        public uint NumMeasurements { get { return (uint)Series.Length; } }

        /// <summary>
        /// First <code>MeasureCursor</code> of the pair. May be null if the pair is not valid,
        /// see <code>IsValid</code>, for example after Remove() or Dispose() was called.
        /// </summary>
        public MeasureCursor CursorA { get; private set; }

        /// <summary>
        /// Second <code>MeasureCursor</code> of the pair. May be null if the pair is not valid,
        /// see <code>IsValid</code>, for example after Remove() or Dispose() was called.
        /// </summary>
        public MeasureCursor CursorB { get; private set; }

        /// <summary>
        /// True if this pair is valid. This is not the case if either cursor A or B is null.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CursorA), nameof(CursorB))]
        public override bool IsValid { [MemberNotNullWhen(true, nameof(CursorA), nameof(CursorB))] get => CursorA != null && CursorB != null; }

        /// <summary>
        /// True if the pair has been added to the plot. This is not the case
        /// if it is not valid, has not been added yet its annotation has not been created or
        /// after Remove() or Dispose() has been called.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CursorA), nameof(CursorB), nameof(Rectangle))]
        public override bool IsAdded { [MemberNotNullWhen(true, nameof(CursorA), nameof(CursorB), nameof(Rectangle))] get => IsValid && base.IsAdded && Rectangle != null; }

        /// <summary>
        /// All Series for which this pair measures the values.
        /// </summary>
        public LineSeries[] Series { get; }

        /// <summary>
        /// The x-Value of the measuring points.
        /// </summary>
        public double XValue { get; protected set; }

        /// <summary>
        /// The y-Values of the measuring points.
        /// The indices are connected to the order of <code>Series</code>.
        /// </summary>
        public double[] YValues { get; }

        /// <summary>
        /// The rectangle used to visualize the measurement area in the plot.
        /// </summary>
        public RectangleAnnotation Rectangle { get; private set; }

        /// <summary>
        /// The annotation used to visualize this pair in the plot.
        /// This is the same as <code>Rectangle</code>.
        /// </summary>
        /// <returns>this.Rectangle</returns>
        public override Annotation Annotation => Rectangle;

        /// <summary>
        /// Orientation is taken from cursor A, so once the pair has been disposed and A is null
        /// this throws ObjectDisposedException instead of returning a value.
        /// </summary>
        public override bool IsHorizontal
        {
            get
            {
                return (CursorA ?? throw new ObjectDisposedException(GetType().Name)).IsHorizontal;
            }
        }

        /// <summary>
        /// Creates a new <code>MeasureCursorPair</code> with <code>MeasureCursor</code>s
        /// A and B for the data <code>series</code>.
        /// </summary>
        /// <param name="proxy">an object that cleans up the annotation (usually a <see cref="Plot"/>)</param>
        /// <param name="series">the data series on which shall be measured</param>
        /// <param name="title">title at the series</param>
        /// <param name="subtitle">subtitle shown in the labels and legend</param>
        public MeasureCursorPair(IPlotAnnotationCleanUpProxy proxy, LineSeries[] series, string title, string subtitle) : base(proxy, title, subtitle)
        {
            // Set parameters
            Series = series;

            // Both cursors follow only the first series, so series must hold at least one element
            // or indexing throws here; the other series are only measured at the aligned x
            // position.
            CursorA = new MeasureCursor(proxy, new AlignedXCursor(this, series[0], title + "[A]"), series) { Handler = this };
            CursorB = new MeasureCursor(proxy, new AlignedXCursor(this, series[0], title + "[B]"), series) { Handler = this };

            // One y value per series, index for index with Series, so YValues.Length always equals
            // NumMeasurements.
            YValues = new double[series.Length];
            Array.Clear(YValues, 0, YValues.Length);

            XValue = 0;

            // Runs the first measurement at construction so XValue and YValues hold real values
            // before any view model reads them.
            Moved();
        }

        ///<inheritdoc/>
        public override void Add(IHittableAnnotationHandler annotationHandler, string? XAxisKey, string? YAxisKey, double? loc = null)
        {
            // With a location given, the pair is spread over a quarter of the x axis range centred
            // on it before the annotation is created, so both cursors start on the visible area.
            if (loc != null)
            {
                Location = (double)loc;
                (var min, var max) = ((XYAxisSeries)Series[0]).XAxis.GetCenteredRange(Location, 0.25);
                Move(min, max);
            }
            // The location is not passed on; the base Add creates the annotation, and
            // CreateAnnotation reads the cursor positions set by the Move above.
            base.Add(annotationHandler, XAxisKey, YAxisKey, null);
            // Recomputes the rectangle and the measurements now that the pair is added, because
            // the earlier Move ran before Rectangle existed.
            Moved();
        }

        /// <summary>
        /// Creates the annotation used to visualize this cursor pair in the plot,
        /// adds both cursors to the <code>IAnnotationHandler</code> and
        /// stores the rectangle in <code>Rectangle</code>.
        /// </summary>
        protected override void CreateAnnotation(string? XAxisKey, string? YAxisKey)
        {
            // Without a handler or with a disposed cursor no annotation is created, Rectangle
            // stays null, and IsAdded stays false.
            if (IsValid && AnnotationHandler != null)
            {
                (var locA, var locB) = GetPosition();

                (var rectMin, var rectMax) = DoubleHelper.GetCenteredRange(locA, locB, 0.1);

                // The cursors are added at the positions they already have, so A keeps its side
                // even if it lies to the right of B.
                CursorA.Add(AnnotationHandler, XAxisKey, YAxisKey, locA);
                CursorB.Add(AnnotationHandler, XAxisKey, YAxisKey, locB);

                // The rectangle spans only x; its y bounds are left unset so it covers the whole
                // height.
                RectangleAnnotation rect = new RectangleAnnotation()
                {
                    MinimumX = rectMin,
                    MaximumX = rectMax,
                    Fill = OxyColor.FromAColor(128, OxyColors.AliceBlue),
                    Text = Title,
                    TextRotation = 270,
                    XAxisKey = XAxisKey,
                    YAxisKey = YAxisKey,
                };

                Rectangle = rect;
            }
        }

        /// <summary>
        /// Repositions and updates the measurements.
        /// </summary>
        public void Moved()
        {
            // The child cursors are refreshed first, because Reposition and the measurement below
            // read their new locations.
            if (IsValid)
            {
                CursorA.Moved();
                CursorB.Moved();
            }
            Reposition();
            Update();
        }

        /// <summary>
        /// Updates this pair an all values in it, e.g. all measurements.
        /// <para>
        /// Does nothing if it is not valid.
        /// </para>
        /// </summary>
        private void Update()
        {
            if (!IsValid)
            {
                return;
            }
            
            // The subclass computes the values first, and only then is the move handler told, so
            // it always sees updated XValue and YValues.
            Update(CursorA, CursorB);
            MoveHandler?.Moved();
        }

        /// <summary>
        /// Abstract implementation for the measuring/ updating of <code>XValue</code> and <code>YValues</code>.
        /// The order of the data points and the corresponding values may differ in in different implementations.
        /// </summary>
        /// <param name="a">first <code>MeasureCursor</code> of the pair</param>
        /// <param name="b">second <code>MeasureCursor</code> of the pair</param>
        protected abstract void Update(MeasureCursor a, MeasureCursor b);

        /// <summary>
        /// Repositions this pair if it has been added to a plot.
        /// </summary>
        private void Reposition()
        {
            if (!IsValid)
            {
                return;
            }

            // The pair's own location is the midpoint, e.g. cursors at 2 and 6 give 4, whichever
            // cursor is on the left.
            Location = (CursorA.Location + CursorB.Location) / 2;

            // Before Add or after Remove there is no rectangle, so only the location is kept.
            if (IsAdded)
            {
                (var min, var max) = DoubleHelper.GetCenteredRange(CursorA.Location, CursorB.Location, 0.1);

                Rectangle.MinimumX = min;
                Rectangle.MaximumX = max;
            }
        }

        /// <summary>
        /// The positions of the left and right MeasureCursor, so the minimum 
        /// and maximum of the A and B position.
        /// </summary>
        /// <returns>min, max</returns>
        public (double, double) GetPosition()
        {
            if (!IsValid)
            {
                // A disposed pair reports (0, 0) instead of throwing.
                return (0, 0);
            }

            return (Math.Min(CursorA.Location, CursorB.Location), Math.Max(CursorA.Location, CursorB.Location));
        }

        /// <summary>
        /// Distributes the locations so the smaller value is on the left MeasureCursor
        /// and the bigger one on the right.
        /// </summary>
        /// <param name="min"> the left bound </param>
        /// <param name="max"> the right bound </param>
        public void Move(double min, double max)
        {
            if (!IsValid)
            {
                return;
            }

            // Whichever cursor is currently on the left gets min, so A and B never swap sides;
            // with equal locations B takes min.
            if (CursorA.Location < CursorB.Location)
            {
                // AlignedXCursor snaps each bound to a point of the first series, so the final
                // locations may differ from min and max.
                CursorA.Move(min);
                CursorB.Move(max);
            }
            else
            {
                CursorB.Move(min);
                CursorA.Move(max);
            }

            // Each cursor's own move does not update the pair, so the rectangle and measurements
            // are refreshed once here after both have moved.
            Moved();
        }

        ///<inheritdoc/>
        public override void Remove()
        {
            // Removing a pair that is not added does nothing, so calling this twice is harmless.
            if (IsAdded)
            {
                base.Remove();
                CursorA.Remove();
                CursorB.Remove();

                // Clearing the rectangle is what makes IsAdded false from here on.
                Rectangle = null;
            }
        }

        /// <summary>
        /// Disposes the pair and its children if it is valid.
        /// </summary>
        /// <param name="disposing">whether this method was called from Dispose(), or from a finalizer</param>
        protected override void Disposing(bool disposing)
        {
            // The children are released only on an explicit Dispose; a finalizer call leaves them
            // to their own finalizers. Afterwards IsValid is false and most members return early.
            if (disposing && IsValid)
            {
                CursorA!.Dispose();
                CursorA = null;
                CursorB!.Dispose();
                CursorB = null;
            }
        }

        /// <summary>
        /// Handles the movement of the pair of cursors.
        /// </summary>
        public override void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e)
        {
            // Dragging the rectangle is handed to a manipulator for the whole pair, so both
            // cursors move together.
            controller.AddMouseManipulator(view, new MeasureCursorPairMoveManipulator(this, (IPlotView)view), e);
        }

        /// <summary>
        /// Empty dummy. Cannot be removed from annotations.
        /// </summary>
        /// <param name="annotation">ignored</param>
        public void CleanUp(IPlotAnnotation annotation)
        {
            
        }
    }
}
