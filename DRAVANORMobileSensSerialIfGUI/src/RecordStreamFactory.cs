/*
 * Helps build plots of recorded sensor data. It creates a static plot sensor for each sensor model
 * on a shared record time source and applies each signal's stored configuration to the matching
 * sensor. It fills the plot sensors with raw byte samples decoded per sensor type and turns record
 * headers into event points. Dispatch between sensor kinds is done by runtime type, and
 * unsupported kinds throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;

using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class RecordStreamFactory
    {
        public static void SetData(AccStaticSensor sensor, IEnumerable<byte[]> data)
        {
            // Each byte[] sample becomes one value decoded by the plot sensor's own AccSensor;
            // samples keep their order.
            sensor.SetData(data.Select(b => sensor.AccSensor.GetValue(b)).ToArray());
        }
        public static void SetData(RampStaticSensor sensor, IEnumerable<byte[]> data)
        {
            // Ramp samples are decoded by a static method, not by the sensor instance, and widened
            // to double.
            sensor.SetData(data.Select(static b => (double)global::DRAVANOR.MobileSens.SerialIf.V1_0_0.RampSensor.GetValue(b)).ToArray());
        }
        public static void SetData(TrgStaticSensor sensor, IEnumerable<byte[]> data)
        {
            sensor.SetData(data.Select(b => sensor.TrgSensor.GetValue(b)).ToArray());
        }
        public static void SetData(UnknownStaticSensor sensor, IEnumerable<byte[]> data)
        {
            sensor.SetData(data.ToArray());
        }
        public static void SetData(IStaticPlotSensor sensor, IEnumerable<byte[]> data)
        {
            // Checked in this order by runtime type; any other IStaticPlotSensor implementation
            // throws.
            if (sensor is AccStaticSensor accs)
            {
                SetData(accs, data);
            }
            else if (sensor is RampStaticSensor ramps)
            {
                SetData(ramps, data);
            }
            else if (sensor is TrgStaticSensor trgs)
            {
                SetData(trgs, data);
            }
            else if (sensor is UnknownStaticSensor us)
            {
                SetData(us, data);
            }
            else
            {
                throw new Exception("Invalid Sensor");
            }
        }

        public static void SetConfig(IStaticPlotSensor[] sensors, global::DRAVANOR.MobileSens.SerialIf.V1_0_0.Signal[] signals)
        {
            // Keyed by sensor ID, so two sensors with the same ID make ToDictionary throw before
            // any configuration is applied.
            var sensDic = sensors.ToDictionary(sens => sens.Sensor.ID);
            // Signals are applied one by one. An unconfigured signal or an ID with no sensor
            // throws IOException, and the signals before it stay applied. Sensors that no signal
            // names are not touched.
            for (uint u = 0; u != signals.Length; u++)
            {
                var signal = signals[u];
                if (!signal.IsConfigured)
                {
                    throw new System.IO.IOException("Signals not configured");
                }
                if (!sensDic.TryGetValue(signal.ID, out var sens))
                {
                    throw new System.IO.IOException($"Can't find sensor with signal id {signal.ID}");
                }
                sens.Sensor.ProcessStaticConfig(signal.Config);
            }
        }

        public static void SetConfig(ISensor[] sensors, global::DRAVANOR.MobileSens.SerialIf.V1_0_0.Signal[] signals)
        {
            // Same rules as the overload above, for sensor models without a plot wrapper.
            var sensDic = sensors.ToDictionary(sens => sens.ID);
            for (uint u = 0; u != signals.Length; u++)
            {
                var signal = signals[u];
                if (!signal.IsConfigured)
                {
                    throw new System.IO.IOException("Signals not configured");
                }
                if (!sensDic.TryGetValue(signal.ID, out var sens))
                {
                    throw new System.IO.IOException($"Can't find sensor with signal id {signal.ID}");
                }
                sens.ProcessStaticConfig(signal.Config);
            }
        }

        /// <summary>
        /// data is indexed [record][sensor][byte]: each record holds one byte array per sensor, in
        /// the same order as sensors. With 3 sensors and 100 records, sensor 1 receives data[0][1]
        /// through data[99][1], and the time source count is set to 100.
        /// </summary>
        public static void SetData(IStaticPlotSensor[] sensors, RecordTimeSource timeSource, byte[][][] data)
        {
            for (int i = 0; i < sensors.Length; i++)
            {
                // The lambda captures i. That is correct here because every typed SetData overload
                // materializes the sequence with ToArray before the loop moves on.
                SetData(sensors[i], data.Select(set => set[i]));
            }
            timeSource.SetCount((uint)data.Length);
        }

        public static RecordTimeSource CreateTimeSource(global::DRAVANOR.MobileSens.SerialIf.V1_0_0.RecordConfig recCfg, TimePlotViewModel plotVM)

        {
            return new RecordTimeSource(plotVM, global::DRAVANOR.MobileSens.SerialIf.V1_0_0.ConfigExtensions.GetTickFactor(recCfg));
        }

        public static IStaticPlotSensor[] CreateRecSensors(global::DRAVANOR.MobileSens.SerialIf.V1_0_0.RecordConfig recCfg, RecordTimeSource timeSource, ISensor[] sensors)
        {
            // Every plot sensor is built on the same time source, so they share one time axis.
            return sensors
                .ExecEach(s => CreateStaticPlotSensor(s, timeSource))
                .ToArray();
        }

        public static IStaticPlotSensor CreateStaticPlotSensor(ISensor sensor, ITimeSource timeSource)
        {
            // Typed cases are matched before UnknownSensor; any other ISensor type throws
            // ArgumentException.
            return sensor switch
            {
                global::DRAVANOR.MobileSens.SerialIf.V1_0_0.AccSensor s => new AccStaticSensor(timeSource, s),
                global::DRAVANOR.MobileSens.SerialIf.V1_0_0.RampSensor s => new RampStaticSensor(timeSource, s),
                global::DRAVANOR.MobileSens.SerialIf.V1_0_0.TrgSensor s => new TrgStaticSensor(timeSource, s),
                UnknownSensor s => new UnknownStaticSensor(timeSource, s),
                _ => throw new ArgumentException("Unsupported sensor")
            };
        }

        public static EventColorDataPoint[] ToEventData(IEnumerable<global::DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0.RecordDescrViewModel> records)
        {
            // The view-model and Record overloads only unwrap to RecordDescr and end in the last
            // overload.
            return ToEventData(records.Select(static record => record.Model));
        }

        public static EventColorDataPoint[] ToEventData(IEnumerable<global::DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0.RecordViewModel> records)
        {
            return ToEventData(records.Select(static record => record.Model));
        }
        public static EventColorDataPoint[] ToEventData(IEnumerable<global::DRAVANOR.MobileSens.SerialIf.V1_0_0.Record> records)
        {
            return ToEventData(records.Select(static record => record.Header));
        }
        public static EventColorDataPoint[] ToEventData(IEnumerable<global::DRAVANOR.MobileSens.SerialIf.V1_0_0.RecordDescr> records)
        {
            // One point per record in input order; an empty sequence yields an empty array.
            List<EventColorDataPoint> eventData = [];
            foreach (var record in records)
            {
                // X is the record time converted from a Y2K-based timestamp; the maximum trigger
                // value is used both as Y and as the point's Value.
                eventData.Add(new EventColorDataPoint(Y2KTimeTools.FromY2KTimestamp(record.RecordTime), record.MaxTriggerValue) { Value = record.MaxTriggerValue });
            }
            return eventData.ToArray();
        }
    }
}
