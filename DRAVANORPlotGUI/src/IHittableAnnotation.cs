/*
 * An annotation that can be hit-tested; its hit element defaults to its Annotation.
 */
using OxyPlot;

namespace DRAVANOR.Plot.GUI
{
    public interface IHittableAnnotation : IPlotAnnotation, IHittableElement
    {
        Element IHittableElement.Element => Annotation;
    }
}
