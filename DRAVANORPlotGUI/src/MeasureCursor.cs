/*
 * Adds per-series readings to an X-aligned cursor, acting as a single cursor by passing most
 * members on to the wrapped AlignedXCursor. Each time it is added or moved, it samples one data
 * point per series at the cursor location and stores it in DataPoints, which pair cursors then
 * read. Once the inner cursor is disposed or missing, most members throw ObjectDisposedException.
 * Mouse-down hits start a MeasureCursorMoveManipulator for this wrapper instead of the inner
 * cursor.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Collections.Generic;

namespace DRAVANOR.Plot.GUI
{
    public class MeasureCursor : ISingleCursor
    {
        private HittableAnnotaionHandlerProxyHandler AnnHanProxy;
        public AlignedXCursor Cursor { get; }

        /// <summary>
        /// Only a missing inner cursor throws here, so the line stays reachable after the inner
        /// cursor is disposed.
        /// </summary>
        public LineAnnotation Line => Cursor?.Line ?? throw new ObjectDisposedException(nameof(MeasureCursor));
        public LineSeries[] Series { get; }
        public uint NumMeasurements => (uint)Series.Length;
        /// <summary>
        /// Holds one entry per series at the same index as Series, sized once in the constructor.
        /// </summary>
        public DataPoint[] DataPoints { get; }

        public string UnitVal => Line?.YAxis?.Unit;

        [System.Diagnostics.CodeAnalysis.MemberNotNullWhen(true, nameof(Cursor))]
        public bool IsValid => Cursor != null && Cursor.IsValid;

        [System.Diagnostics.CodeAnalysis.MemberNotNullWhen(true, nameof(AnnHanProxy))]
        public bool IsAdded => IsValid && AnnHanProxy != null && Cursor.IsAdded;
        public Annotation Annotation => IsValid ? Cursor.Annotation : throw new ObjectDisposedException(nameof(MeasureCursor));

        public void CleanUp() => Proxy.CleanUp(this);
        public IPlotAnnotationCleanUpProxy Proxy { get; }

        public MeasureCursor(IPlotAnnotationCleanUpProxy proxy, AlignedXCursor cursor, LineSeries[] lineSeries)
        {
            Proxy = proxy;
            Series = lineSeries;
            DataPoints = new DataPoint[Series.Length];
            Cursor = cursor;
        }

        public double Location => IsValid ? Cursor.Location : throw new ObjectDisposedException(nameof(MeasureCursor));

        public string Title => IsValid ? Cursor.Title : throw new ObjectDisposedException(nameof(MeasureCursor));
        public string SubTitle => IsValid ? Cursor.SubTitle : throw new ObjectDisposedException(nameof(MeasureCursor));
        public string Header => IsValid ? Cursor.Header : throw new ObjectDisposedException(nameof(MeasureCursor));

        public string UnitValue => IsValid ? Cursor.UnitValue : throw new ObjectDisposedException(nameof(MeasureCursor));
        public string UnitLocation => IsValid ? Cursor.UnitLocation : throw new ObjectDisposedException(nameof(MeasureCursor));

        public ICursorMoveHandler Handler { get => IsValid ? Cursor.Handler : throw new ObjectDisposedException(nameof(MeasureCursor)); set { if (IsValid) { Cursor.Handler = value; } else { throw new ObjectDisposedException(nameof(MeasureCursor)); } } }

        public void Add(IHittableAnnotationHandler hitTestProvider, string XAxisKey, string YAxisKey, double? loc)
        {
            if (IsValid)
            {
                // The inner cursor is registered through a proxy built around the plot's handler
                // and this wrapper, rather than with the plot's handler directly.
                AnnHanProxy = new HittableAnnotaionHandlerProxyHandler(hitTestProvider, this);
                this.Cursor.Add(AnnHanProxy, XAxisKey, YAxisKey, loc);
                // The readings are taken after the inner cursor is placed, so DataPoints always
                // match its final location. Moving also notifies the move handler again.
                if (loc.HasValue)
                {
                    this.Move(loc.Value);
                } else
                {
                    Moved();
                }
            } else
            {
                throw new ObjectDisposedException(nameof(MeasureCursor));
            }
        }

        /// <summary>
        /// Moving the inner cursor alone would leave DataPoints stale, so every move here is
        /// followed by resampling.
        /// </summary>
        public void Move(double loc)
        {
            this.Cursor.Move(loc);
            Moved();
        }

        /// <summary>
        /// Disposing the inner cursor also removes it from the plot through CursorBase.Dispose, and
        /// from then on IsValid is false.
        /// </summary>
        public void Dispose()
        {
            if (IsValid)
            {
                this.Cursor.Dispose();
            }
        }

        public Element Element => this.Cursor?.Element;

        public void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e)
        {
            if (IsAdded)
            {
                controller.AddMouseManipulator(view, new MeasureCursorMoveManipulator(this, (IPlotView)view), e);
            }
        }

        public bool IsHorizontal => IsValid ? Cursor.IsHorizontal : throw new ObjectDisposedException(nameof(MeasureCursor));

        /// <summary>
        /// Each series contributes the point its GetNextXAlignedPoint returns for the current
        /// location. Reading Location throws once the cursor is disposed.
        /// </summary>
        public void Moved()
        {
            for (uint i = 0; i < Series.Length; i++)
            {
                DataPoints[i] = Series[i].GetNextXAlignedPoint(Location);
            }
        }

        public void Remove() {
            if (IsAdded) {
                Cursor.Remove();
                AnnHanProxy = null;
            }
        }

        public string GetLocationText()
        {
            // A valid cursor that is not added yet also throws here, unlike CursorBase, which
            // falls back to raw text.
            if (IsAdded)
            {

                return Cursor.GetLocationText();
            }
            throw new ObjectDisposedException(nameof(MeasureCursor));
        }

        public void SettingsUpdated() => Cursor?.SettingsUpdated();
    }
}
