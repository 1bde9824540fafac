/*
 * Plot view model that manages annotations and routes left mouse presses to them. Plain
 * annotations go into a local list and the plot model. Hittable ones are also indexed by their
 * OxyPlot element. On a left press, a pending one-shot manipulator is started first. The plot is
 * then hit-tested near the cursor, and the first hittable annotation found handles the press. If
 * none is found, the previously bound default command runs.
 */
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    public class MouseManipAnnotPlotViewModel : PlotViewModel,
                                                IMouseManipAnnotPlotViewModel
    {
        private readonly List<IPlotAnnotation> annotations = new();
        /// <summary>
        /// Maps the OxyPlot element returned by hit testing back to the annotation that handles it.
        /// </summary>
        private readonly Dictionary<Element, IHittableAnnotation> hittables = new();

        private readonly IViewCommand<OxyMouseDownEventArgs> HandleDefaultMouseDown;

        private MouseManipulator curMouseManip;

        public MouseManipAnnotPlotViewModel(PlotModel model, PlotController controller) : base(model, controller)
        {
            // Captured before rebinding the left button, so HandleMouseDown can fall back to the
            // old behaviour.
            HandleDefaultMouseDown = Controller.GetBoundMouseDownCommand();
            Controller.BindMouseDown(OxyMouseButton.Left, new DelegateViewCommand<OxyMouseDownEventArgs>(HandleMouseDown));
        }

        public virtual void CleanUp()
        {
            CleanUpAnnotations();
        }

        /// <summary>
        /// Adds a non hittable annotation.
        /// </summary>
        /// <param name="annotation"></param>
        public void Add(IPlotAnnotation annotation)
        {
            annotations.Add(annotation);
            Model.Annotations.Add(annotation.Annotation);
        }

        public bool Remove(IPlotAnnotation annotation)
        {
            if (!annotations.Remove(annotation))
            {
                return false;
            }

            Model.Annotations.Remove(annotation.Annotation);
            return true;
        }

        public void Add(IHittableAnnotation annotation)
        {
            // An annotation without an element cannot be hit-tested or keyed, so it is not added
            // at all.
            if (annotation.Annotation is null)
                return;
            Add((IPlotAnnotation)annotation);
            // Dictionary.Add throws ArgumentException when the same element is already registered.
            hittables.Add(annotation.Annotation, annotation);
        }

        public bool Remove(IHittableAnnotation annotation)
        {
            if (annotation.Annotation is null)
                return false;
            // Short-circuits: if the element is not in hittables, the list and the plot model are
            // left unchanged.
            return hittables.Remove(annotation.Annotation) && Remove((IPlotAnnotation)annotation);
        }

        public void CleanUpAnnotations()
        {
            // Iterates a snapshot so CleanUp may call Remove during the loop without breaking
            // enumeration. After the loop only the list is cleared; hittables is left as it is.
            foreach (IPlotAnnotation annotation in annotations.ToArray())
                annotation.CleanUp();
            annotations.Clear();
        }

        private void HandleMouseDown(IView view, IController controller, OxyMouseDownEventArgs e)
        {
            if (curMouseManip != null)
            {
                // The pending manipulator starts on this press and is used once; hit handling
                // below still runs.
                controller.AddMouseManipulator(view, curMouseManip, e);
                curMouseManip = null;
            }

            // Hit tolerance is 10 units around the press position; results are checked in the
            // order HitTest yields them.
            foreach (var result in Model.HitTest(new(e.Position, 10)))
            {
                if (hittables.TryGetValue(result.Element, out var annot))
                {
                    annot.HandleHit(result.Element, view, controller, e);
                    // Returning here means the default mouse-down command does not run for a hit
                    // annotation.
                    return;
                }
            }
            HandleDefaultMouseDown.Execute(view, controller, e);
        }

        public void SetManipulatorOnce(MouseManipulator manipulator)
        {
            // A manipulator already pending is kept; later calls are ignored until the next left
            // press consumes it.
            if (curMouseManip is null)
                curMouseManip = manipulator;
        }
    }
}
