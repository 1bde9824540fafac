/*
 * Loads recorded sensor data from a file path, a stream or parsed `RecordData`, and shows one
 * record at a time on a `TimePlotViewModel`. `Create` removes any previous plot elements and
 * builds sensors and a time source from the record config. It then links the trigger sensor to the
 * accelerometer, optionally adds a software trigger, and attaches the sensors to the plot.
 * `SetRecord` clears the plotted data and loads one record's signals and entries into its active
 * sensors. It also sets the axis start time and range and resets the zoom. Plot changes are made
 * under `plotVM.SyncRoot`, and `IsCreated` gates `Add` and `SetRecord`.
 */
using OxyPlot.Axes;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class RecordPlotHandler : IPlotSensorProvider
    {
        /// <summary>
        /// `Create` passes a clone of this config to the accelerometer, so later changes take
        /// effect only on the next `Create`.
        /// </summary>
        public AccPlotSensorConfig AccPlotSensorConfig { get; set; } = new AccPlotSensorConfig();
        /// <summary>
        /// Read only in `Add`; when set, trigger sensors are kept in `PlotSensors` but not added to
        /// the plot.
        /// </summary>
        public bool FilterTrigger { get; set; } = true;
        public bool FilterRamp { get; set; } = true;
        private TimePlotViewModel plotVM { get; }

        public RecordPlotHandler(TimePlotViewModel plot)
        {
            plotVM = plot;
        }

        public Record[] Records { get; private set; }

        public IStaticPlotSensor[] PlotSensors { get; private set; }

        public IEnumerable<ISensor> Sensors => PlotSensors != null ? PlotSensors.Select(sens => sens.Sensor) : Enumerable.Empty<ISensor>();

        /// <summary>
        /// Read only during `Create`; a software trigger is built from it only if an accelerometer
        /// sensor also exists.
        /// </summary>
        public SwTriggerConfig SwTriggerConfig { get; set; }
        public SwTriggerPlotSensor SwTrigger { get; private set; }

        /// <summary>
        /// Does nothing before a software trigger exists; otherwise it recomputes the trigger data,
        /// marks it active and redraws.
        /// </summary>
        public void SwTriggerUpdated()
        {
            if (SwTrigger is null) { return; }
            SwTrigger.UpdateData(plotVM);
            RecordHelpers.AddActive(plotVM, SwTrigger);
            plotVM.Invalidate();
        }

        public RecordTimeSource TimeSource { get; private set; }

        public RecordConfig Config { get; private set; }

        /// <summary>
        /// True only after a `Create` that reached the end. An error return leaves `Records` null,
        /// so this stays false.
        /// </summary>
        [MemberNotNullWhen(true, nameof(PlotSensors), nameof(Records), nameof(TimeSource))]
        public bool IsCreated => PlotSensors != null && Records != null && TimeSource != null;

        /// <summary>
        /// The file stream is disposed after parsing, because `Create(RecordData)` keeps only
        /// parsed values.
        /// </summary>
        public Result<IString> Create(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Create(stream);
            }
        }

        public Result<IString> Create(Stream stream)
        {
            // Old plot elements are detached first, so a parse error leaves the plot without the
            // previous data.
            Remove();

            Result<RecordData, IString> readData = RecordStreamHelpers.ParseRecordData(stream);
            if (readData.IsError)
            {
                return Result<IString>.FromError(readData.Error);
            }
            return Create(readData.Value);
        }

        public Result<IString> Create(RecordData recordData)
        {
            // Config, TimeSource and PlotSensors are replaced before validation and the old
            // Records are dropped, so an error return leaves IsCreated false.
            Records = null;
            Config = recordData.Config;
            ISensor[] sensors = SensorFactory.CreateSensors(recordData.Sensors);
            //create time source and unpack records
            TimeSource = RecordStreamFactory.CreateTimeSource(recordData.Config, plotVM);
            PlotSensors = RecordStreamFactory.CreateRecSensors(recordData.Config, TimeSource, sensors);

            // The record config yielded no plottable sensors.
            if (PlotSensors.Length == 0) { return FixedStringHelpers.ToFixedResult("Invalid Configuration"); }
            //requires acc -> fix accelerometer as offset reference, not important for plot
            _ = TryGetSensor(out AccStaticSensor accSensor);
            // A trigger sensor borrows the accelerometer's sensor object, so a trigger without an
            // accelerometer is rejected.
            if (TryGetSensor(out TrgStaticSensor trgSensor))
            {
                if (accSensor is null)
                {
                    return FixedStringHelpers.ToFixedResult("Trigger Sensor requires active Acc Sensor");
                }
                trgSensor.TrgSensor.Acc = accSensor.AccSensor;
            }

            accSensor?.SetConfig(AccPlotSensorConfig.Clone(), plotVM);

            //requires save-trigger and Acc Sensor
            if (SwTriggerConfig is not null && accSensor is not null)
            {
                SwTrigger = new SwTriggerPlotSensor(accSensor, SwTriggerConfig);
            }

            //fill elements
            Records = recordData.Records;
            // `Records` must be set before `Add`, because `Add` returns early unless `IsCreated`
            // holds.
            Add();

            return Result<IString>.Ok;
        }

        /// <summary>
        /// Attaches every plot sensor, minus the filtered trigger and ramp sensors, plus any
        /// software trigger, to the plot in one locked step.
        /// </summary>
        private void Add()
        {
            if (!IsCreated) { return; }

            lock (plotVM.SyncRoot)
            {
                foreach (var item in PlotSensors)
                {
                    if (FilterTrigger && item is TrgStaticSensor) { continue; }
                    if (FilterRamp && item is RampStaticSensor) { continue; }
                    item.Add(plotVM);
                }
                SwTrigger?.Add(plotVM);
                plotVM.Invalidate();
            }
        }

        /// <summary>
        /// Detaches the elements from the plot entirely, unlike `Clear`, which keeps them attached
        /// and only empties their data.
        /// </summary>
        public void Remove()
        {
            if (PlotSensors is null) { return; }

            lock (plotVM.SyncRoot)
            {
                foreach (var item in PlotSensors)
                {
                    item.Remove(plotVM);
                }

                SwTrigger?.Remove(plotVM);

                plotVM.CleanUp();
            }
        }

        public void Clear()
        {
            if (PlotSensors is null) { return; }

            lock (plotVM.SyncRoot)
            {
                foreach (var item in PlotSensors)
                {
                    item.Clear(plotVM);
                }

                SwTrigger?.Clear(plotVM);

                plotVM.CleanUp();
                plotVM.Invalidate();
            }
        }

        /// <summary>
        /// Clears first, so a record not in `Records`, or a call before `Create`, leaves an empty
        /// plot.
        /// </summary>
        public void SetRecord(Record record)
        {
            Clear();

            if (!IsCreated || !Records.Contains(record)) { return; }
            (IStaticPlotSensor[] active, IStaticPlotSensor[] inactive) = record.GetActiveInactivePlotSensors(PlotSensors);

            lock (plotVM.SyncRoot)
            {
                // The record header holds a Y2K-based timestamp; a date-time x axis uses it as the
                // origin for its labels.
                TimeSource.StartTime = Y2KTimeTools.FromY2KTimestamp(record.Header.RecordTime);
                if (plotVM.xAxisTime is DateTimeOffsetAxis xAxisDate)
                {
                    xAxisDate.DateTimeOffset = TimeSource.StartTime;
                }
                RecordHelpers.ConfigureTimeSource(record.Header, TimeSource);
                RecordStreamFactory.SetConfig(active, record.Signals);
                // Config is applied before data so the active sensors interpret the entries with
                // this record's signal settings.
                RecordStreamFactory.SetData(active, TimeSource, record.Entries);

                if (SwTrigger is not null)
                {
                    SwTrigger.UpdateData(plotVM);
                }

                ConfigureActive(active, inactive);

                if (plotVM.Series is null)
                {
                    throw new IOException("Active Plot model has no axis added by update");
                }
                (double min, double max) = TimeSource.GetTimeRange();
                plotVM.xAxisTime.AbsoluteMinimum = min;
                plotVM.xAxisTime.AbsoluteMaximum = max;

                plotVM.OnResetZoom();
                ((OxyPlot.IPlotModel)plotVM.Model).Update(true);
            }
            // Redraw is requested after the lock is released.
            plotVM.Invalidate();
        }

        private void ConfigureActive(IEnumerable<IPlotElement> active, IEnumerable<IPlotElement> inactive)
        {
            // The software trigger is always treated as active, whatever the record's own sensor
            // list.
            if (SwTrigger is not null) { active = active.Append(SwTrigger); }
            RecordHelpers.ConfigureActive(plotVM, active, inactive);
        }

        /// <summary>
        /// Throws `ObjectDisposedException` before `Create` and `InvalidOperationException` from
        /// `First` when no sensor of type T exists; `TryGetSensor` avoids both.
        /// </summary>
        public T GetSensor<T>() where T : IPlotSensor
        {
            return PlotSensors != null ?
               (T)(object)PlotSensors.First(sensor => sensor is T) :
               throw new ObjectDisposedException(nameof(PlotSensors));
        }

        /// <summary>
        /// Returns the first sensor of type T; when there are no sensors or no match, it returns
        /// false with a default value.
        /// </summary>
        public bool TryGetSensor<T>([MaybeNullWhen(false)] out T sensor) where T : IPlotSensor
        {
            if (PlotSensors is null || PlotSensors.Length == 0 || !PlotSensors.TryFirst(d => d is T, out var res))
            {
                sensor = default;
                return false;
            }
            sensor = (T)(object)res;
            return true;
        }

        /// <summary>
        /// Requires a successful `Create`, because `Records` is null after a failed one; the CSV
        /// writing itself is delegated to `RecordCSVExporter`.
        /// </summary>
        public static void ExportCSV(RecordPlotHandler recordHandler, string path)
        {
            if (recordHandler.PlotSensors is null) { throw new IOException("Missings Sensor Data"); }
            if (recordHandler.Records is null) { throw new IOException("Missings Record Data"); }

            global::DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0.RecordCSVExporter.ExportCSV(recordHandler.Records, recordHandler.PlotSensors, path);
        }
    }
}
