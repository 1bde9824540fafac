using System.Windows.Media;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// A color that is assigned to a given range of values of a certain event type.
    /// </summary>
    /// <param name="ID">The ID of the event type.</param>
    /// <param name="Upper">The maximum (inclusive) of the value range the <paramref name="Color"/> is assigned to.</param>
    /// <param name="Color">The color of this range.</param>
    public record EventColorRange(string ID, double Upper, Color Color);
}
