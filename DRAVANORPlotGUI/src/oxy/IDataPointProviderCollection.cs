using System.Collections.Generic;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Indexed collection of data point providers; a series uses it as its ItemsSource.
    /// </summary>
    public interface IDataPointProviderCollection : IReadOnlyList<IDataPointProvider>
    {
    }

    /// <summary>
    /// Time data that a series shows directly: its points are data point providers with a time source.
    /// </summary>
    public interface ITimeDataProvider : IDataPointProviderCollection, ITimeDataSource
    {
    }
}
