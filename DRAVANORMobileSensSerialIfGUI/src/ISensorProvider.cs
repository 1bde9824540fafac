/*
 * Looks up a sensor of a requested ISensor-derived type, in a try form and a direct form.
 */
using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interface that provides an <see cref="ISensor"/>
    /// </summary>
    public interface ISensorProvider
    {
        /// <summary>
        /// When this returns false, the out value may be null, as MaybeNullWhen declares.
        /// </summary>
        bool TryGetSensor<T>
        ([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out T sensor) where T : ISensor;
        T GetSensor<T>() where T : ISensor;
    }
}
