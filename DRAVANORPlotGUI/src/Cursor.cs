/*
 * Implements a single vertical line cursor on an OxyPlot plot. The cursor keeps its Location even
 * while detached. Once added, it mirrors that location into a LineAnnotation and tells its move
 * handler after every move. Dragging works by handing mouse-down hits to a CursorMoveManipulator,
 * and settings changes restyle the line in place.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Collections.Generic;

namespace DRAVANOR.Plot.GUI
{
    public class Cursor : CursorBase, ISingleCursor
    {
        /// <summary>
        /// Horizontal cursors are rejected right after construction, so every live instance is
        /// vertical.
        /// </summary>
        public Cursor(IPlotAnnotationCleanUpProxy proxy ,string title = null, bool horizontal = false) : base (proxy, CreateTitle(title), string.Empty) {
            isHorizontal = horizontal;
            if (IsHorizontal)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Untitled cursors are named from a shared counter, for example C0, then C1. The counter
        /// only advances when no title is passed.
        /// </summary>
        private static string CreateTitle(string title) =>
            title ?? $"C{CursorCount++}";

        public override bool IsHorizontal { get => isHorizontal; }
        public override bool IsValid => isValid;

        [System.Diagnostics.CodeAnalysis.MemberNotNullWhen(true, nameof(Line))]
        public override bool IsAdded => Line != null;

        public override Annotation Annotation => Line;

        public LineAnnotation Line { get; private set; }

        private static uint CursorCount;
        private readonly bool isHorizontal;

        /// <summary>
        /// The location is stored even when no line exists yet, so a later CreateAnnotation places
        /// the line there. The handler is notified whether or not the cursor is added.
        /// </summary>
        public virtual void Move(double loc) {
            if (IsAdded)
            {
                if (IsHorizontal)
                {
                    Line.Y = loc;
                } 
                else
                {
                    Line.X = loc;
                }
            }
            Location = loc;
            MoveHandler?.Moved();
        }

        protected override void CreateAnnotation(string XAxisKey, string YAxisKey)
        {
            this.Line = new LineAnnotation()
            {
                Type = LineAnnotationType.Vertical,
                Text = Title,
                X = Location,
                XAxisKey = XAxisKey,
                YAxisKey = YAxisKey
            };
            settings.CursorSettingsHelper.ConfigureCursor(Line);
            // Re-running Move after building the line syncs its X and fires the move handler once
            // the annotation exists.
            this.Move(Location);
        }

        public override void Remove()
        {
            if (IsAdded)
            {
                // Base.Remove only clears the annotation handler. IsAdded here depends on Line
                // alone, so it is still true afterwards, and Line is dropped next.
                base.Remove();
                if (IsAdded)
                {
                    this.Line = null;
                }
            }
        }

        public override void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e)
        {
            if (IsAdded)
            {
                controller.AddMouseManipulator(view, new oxy.CursorMoveManipulator(this, (IPlotView)view), e);
            }
        }

        private bool isValid = true;

        /// <summary>
        /// Clearing isValid makes a second Dispose call a no-op, because CursorBase.Dispose checks
        /// IsValid first.
        /// </summary>
        protected override void Disposing(bool disposing)
        {
            if (disposing)
            {
                isValid = false;
            }
        }

        public override void SettingsUpdated()
        {
            if (IsAdded)
            {
                settings.CursorSettingsHelper.ConfigureCursor(Line);
            }
        }
    }
}
