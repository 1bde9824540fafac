/*
 * Wraps a hittable annotation and the handler it registers with. Add and Remove ignore their
 * argument and register or unregister this wrapper itself. Annotation, CleanUp and HandleHit
 * forward to the wrapped annotation, so a hit on the annotation's element reaches the proxy.
 */
using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI
{
    public class HittableAnnotaionHandlerProxyHandler : IHittableAnnotationHandler, IHittableAnnotation
    {
        private readonly IHittableAnnotationHandler HTP;
        private readonly IHittableAnnotation Proxy;

        public HittableAnnotaionHandlerProxyHandler(IHittableAnnotationHandler htp, IHittableAnnotation proxy)
        {
            this.HTP = htp;
            this.Proxy = proxy;
        }

        /// <summary>
        /// The argument is ignored, and the wrapper itself is what the handler stores.
        /// </summary>
        public void Add(IHittableAnnotation annotation) => this.HTP.Add(this);

        public bool Remove(IHittableAnnotation annotation) => this.HTP.Remove(this);
        
        public Annotation Annotation => this.Proxy.Annotation;

        public void CleanUp() => this.Proxy.CleanUp();

        public void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e)
            => this.Proxy.HandleHit(element, view, controller, e);

        /// <summary>
        /// Element and Annotation are the same object, so hit-test lookups keyed by the element
        /// find this wrapper.
        /// </summary>
        public Element Element => this.Annotation;

    }
}
