using System;
using System.Collections.Generic;
using System.Linq;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Extension methods for the <see cref="Record"/> class.
    /// </summary>
    public static class RecordHelpers
    {
        /// <summary>
        /// Returns the active sensors of the <paramref name="record"/> from the given sensors.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="sensors">The sensors.</param>
        /// <typeparam name="T">The type of the sensors.</typeparam>
        /// <returns>The active sensors of the record.</returns>
        public static IEnumerable<T> GetActiveSensors<T>(this Record record, IEnumerable<T> sensors)
            where T : ISensor
        {
            // Every record signal must have a sensor with the same ID, or First throws; the result
            // is lazy and follows the order of the record's signals, not of the sensors.
            return record.Signals.Select(recSig => sensors.First(sens => sens.ID == recSig.ID));
        }

        /// <summary>
        /// Returns the active sensors of the <paramref name="record"/> from the given sensors.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="sensors">The sensors.</param>
        /// <typeparam name="T">The type of the sensors.</typeparam>
        /// <returns>The active sensors of the record.</returns>
        public static IEnumerable<T> GetActivePlotSensors<T>(this Record record, IEnumerable<T> sensors)
            where T : IPlotSensor
        {
            // Same as the method above, but the ID comes from the wrapped Sensor of each plot
            // sensor.
            return record.Signals.Select(recSig => sensors.First(sens => sens.Sensor.ID == recSig.ID));
        }

        /// <summary>
        /// Splits the <paramref name="sensors"/> into active and inactive sensors described by the <paramref name="record"/>.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="sensors">The sensors.</param>
        /// <typeparam name="T">The type of the sensors.</typeparam>
        /// <returns>
        /// The active and inactive sensors of the record.
        /// Item1 contains the active sensors, Item2 the inactive sensors.
        /// </returns>
        public static (T[], T[]) GetActiveInactiveSensors<T>(this Record record, IEnumerable<T> sensors) where T : class, ISensor
        {
            // A working copy: matched sensors are removed from it, so that whatever is left over
            // at the end are the inactive sensors.
            List<T> sensorsList = sensors.ToList();
            List<T> activeSensors = new();
            List<T> inactiveSensors = new();

            // Active sensors come out in the order of the record's signals; if two signals share
            // an ID, the second one needs a second sensor with that ID.
            foreach (Signal recordSignal in record.Signals)
            {
                T? sensor = null;
                for (int i = 0; i < sensorsList.Count; i++)
                {
                    if (sensorsList[i].ID == recordSignal.ID)
                    {
                        sensor = sensorsList[i];
                        // Removing the match stops one sensor from being handed to two signals and
                        // leaves only unmatched sensors behind.
                        sensorsList.RemoveAt(i);
                        break;
                    }
                }

                if (sensor == null)
                {
                    // A record signal with no sensor left to match is an error, not a sensor to
                    // skip.
                    throw new Exception($"Can't find sensor for signal {recordSignal.ID}");
                }

                activeSensors.Add(sensor);
            }

            // Inactive sensors keep the order they had in the input.
            inactiveSensors.AddRange(sensorsList);

            return (activeSensors.ToArray(), inactiveSensors.ToArray());
        }

        /// <summary>
        /// Splits the <paramref name="sensors"/> into active and inactive sensors described by the <paramref name="record"/>.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="sensors">The sensors.</param>
        /// <typeparam name="T">The type of the sensors.</typeparam>
        /// <returns>
        /// The active and inactive sensors of the record.
        /// Item1 contains the active sensors, Item2 the inactive sensors.
        /// </returns>
        public static (T[], T[]) GetActiveInactivePlotSensors<T>(this Record record, IEnumerable<T> sensors) where T : class, IPlotSensor
        {
            // Same split as GetActiveInactiveSensors, but matched by the wrapped Sensor's ID.
            List<T> sensorsList = sensors.ToList();
            List<T> activeSensors = new();
            List<T> inactiveSensors = new();

            foreach (Signal recordSignal in record.Signals)
            {
                T? sensor = null;
                for (int i = 0; i < sensorsList.Count; i++)
                {
                    // Matching is on Sensor.ID, so plot sensors that wrap the same sensor count as
                    // duplicates.
                    if (sensorsList[i].Sensor.ID == recordSignal.ID)
                    {
                        sensor = sensorsList[i];
                        sensorsList.RemoveAt(i);
                        break;
                    }
                }

                if (sensor == null)
                {
                    // The exception is thrown before any part of the result is returned.
                    throw new Exception($"Can't find sensor for signal {recordSignal.ID}");
                }

                activeSensors.Add(sensor);
            }

            inactiveSensors.AddRange(sensorsList);

            return (activeSensors.ToArray(), inactiveSensors.ToArray());
        }

        public static IEnumerable<LineSeriesViewModel> GetSeriesViewModelFromPlotElements(
            this TimePlotViewModel plotVM,
            IPlotElement element
        )
        {
            // An empty result when the plot has no series yet, rather than a null dereference.
            if (plotVM.Series == null)
            {
                yield break;
            }

            foreach (var series in element.Series)
            {
                // Series of the element with no view model in the plot are skipped, so the result
                // can hold fewer entries than element.Series.
                if (plotVM.Series.TryFirst(seriesVM => seriesVM.Model == series, out var seriesVM))
                {
                    // The cast throws if the matching view model is not a LineSeriesViewModel.
                    yield return (LineSeriesViewModel)seriesVM;
                }
            }
        }

        public static IEnumerable<LineSeriesViewModel> GetSeriesViewModelFromElements(
            this TimePlotViewModel plotVM,
            IEnumerable<IPlotElement> elements
        )
        {
            foreach (IPlotElement element in elements)
            {
                foreach (var series in plotVM.GetSeriesViewModelFromPlotElements(element))
                {
                    yield return series;
                }
            }
        }

        public static void AddActive(this TimePlotViewModel plotVM, IPlotElement plotElement)
        {
            plotVM.AddActiveSeries(plotVM.GetSeriesViewModelFromPlotElements(plotElement));
        }

        public static void ConfigureActive(this TimePlotViewModel plotVM, IEnumerable<IPlotElement> activeElements,
                                           IEnumerable<IPlotElement> inactiveElements)
        {
            // Lazy sequence; the lookups run when SetActiveSeries enumerates it. inactiveElements
            // is not read.
            IEnumerable<LineSeriesViewModel> activeSeriesVM =
                plotVM.GetSeriesViewModelFromElements(activeElements);
            plotVM.SetActiveSeries(activeSeriesVM);
        }

        public static void Enable(this LineSeriesViewModel sensorVM)
        {
            // Enabling also makes the series visible, and disabling hides it again.
            sensorVM.IsEnabled = true;
            sensorVM.IsVisible = true;
        }

        public static void Enable(this IEnumerable<LineSeriesViewModel> sensorVMs)
        {
            sensorVMs.ExecEach(Enable);
        }

        public static void Enable(this IEnumerable<IPlotElement> elements, TimePlotViewModel plotVM)
        {
            plotVM.GetSeriesViewModelFromElements(elements).Enable();
        }

        public static void Disable(this LineSeriesViewModel sensorVM)
        {
            sensorVM.IsEnabled = false;
            sensorVM.IsVisible = false;
        }

        public static void Disable(this IEnumerable<LineSeriesViewModel> sensorVMs)
        {
            sensorVMs.ExecEach(Disable);
        }

        public static void Disable(this IEnumerable<IPlotElement> elements, TimePlotViewModel plotVM)
        {
            plotVM.GetSeriesViewModelFromElements(elements).Disable();
        }

        public static void ConfigureTimeSource(this RecordDescr recDescr, RecordTimeSource ts)
        {
            // Minus the pre-trigger sample count, so the samples before the trigger are placed at
            // negative times.
            ts.Offset = -recDescr.PreTriggerSamples; //The offset has to be negative to describe the gap in the plot
            ts.TickFactor = RecordFactory.GetTickFactor(recDescr);
        }
    }
}
