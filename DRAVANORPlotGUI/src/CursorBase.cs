/*
 * Holds the state and lifecycle shared by plot cursors: title, location, units, move handler and
 * the handler that owns the annotation. Add stores the handler and location, then lets the
 * subclass build its annotation before registering with the handler. Remove unregisters it, and
 * Dispose removes the cursor and then runs subclass cleanup once while IsValid holds.
 */
using OxyPlot;
using OxyPlot.Axes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAVANOR.Plot.GUI
{
    public abstract class CursorBase : ICursor 
    {
        public abstract bool IsValid { get; }

        public abstract bool IsHorizontal { get; }

        public abstract OxyPlot.Annotations.Annotation Annotation { get; }
        protected abstract void CreateAnnotation(string XAxisKey, string YAxisKey);

        public IPlotAnnotationCleanUpProxy Proxy { get; }
        /// <summary>
        /// A vertical cursor sits on the X axis, so its location unit is the X unit and the unit of
        /// the value it reads is the Y unit. A horizontal cursor swaps the two.
        /// </summary>
        public string UnitValue => IsHorizontal ? Annotation?.XAxis?.Unit : Annotation?.YAxis?.Unit;

        public string UnitLocation => IsHorizontal ? Annotation?.YAxis?.Unit : Annotation?.XAxis?.Unit;

        /// <summary>
        /// Builds the title plus the subtitle in parentheses, for example "C0" with subtitle
        /// "Delta" gives "C0(Delta)". A null or empty subtitle yields the title alone.
        /// </summary>
        public string Header {
            get {
                StringBuilder sb = new();
                sb.Append(Title);
                if (SubTitle != null && SubTitle.Length > 0)
                {
                    sb.Append($"({SubTitle})");
                }
                return sb.ToString();
            }
        }

        public string Title { get; }
        public string SubTitle { get; }

        public ICursorMoveHandler MoveHandler { get; set; }
        /// <summary>
        /// Handler is an alias for MoveHandler, so setting either one replaces the same callback.
        /// </summary>
        public ICursorMoveHandler Handler { get => MoveHandler; set => MoveHandler = value; }
        protected IHittableAnnotationHandler AnnotationHandler { get; set; }

        [System.Diagnostics.CodeAnalysis.MemberNotNullWhen(true, nameof(AnnotationHandler), nameof(Annotation))]
        public virtual bool IsAdded => AnnotationHandler != null && Annotation != null;

        public CursorBase(IPlotAnnotationCleanUpProxy proxy, string title, string subtitle)
        {
            Proxy = proxy;
            Title = title;
            SubTitle = subtitle;
        }

        public double Location { get; protected set; }

        /// <summary>
        /// Once added, the text is formatted with the location axis and its unit appended, for
        /// example "1.5 s". Before that, the raw number is shown after a "RAW!!" marker.
        /// </summary>
        public string GetLocationText() {
            if (IsAdded)
            {
                Axis axis;
                if (IsHorizontal)
                {
                    axis = Annotation.YAxis;
                } else
                {
                    axis = Annotation.XAxis;
                }
                return axis.FormatValue(Location) + " " + axis.Unit;
            }
            return $"RAW!!{Location}";
        }


        /// <summary>
        /// Does nothing if already added. The annotation must be created before
        /// AnnotationHandler.Add, because the handler receives this cursor together with its
        /// Annotation.
        /// </summary>
        public virtual void Add(IHittableAnnotationHandler annotationHandler, string XAxisKey, string YAxisKey, double? loc) {
            if (!IsAdded)
            {
                AnnotationHandler = annotationHandler;
                if (loc.HasValue)
                {
                    Location = loc.Value;
                }
                if (IsHorizontal)
                {
                    throw new NotSupportedException();
                }

                CreateAnnotation(XAxisKey, YAxisKey);
                AnnotationHandler.Add(this);
            }
        }

        public void CleanUp()
        {
            Proxy.CleanUp(this);
        }

        /// <summary>
        /// Only a valid cursor is removed and then marked disposed through Disposing(true).
        /// </summary>
        public void Dispose()
        { if (IsValid) { Remove(); Disposing(true); } }

        protected virtual void Disposing(bool disposing) {}

        public Element Element => Annotation;

        public virtual void Remove()
        {
            if (IsAdded)
            {
                AnnotationHandler.Remove(this);
                AnnotationHandler = null;
            }
        }

        public abstract void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e);

        public virtual void SettingsUpdated()
        {
            //noop by default
        }
    }
}
