/*
 * Builds sensor objects from sensor descriptors and merges their settings into one device
 * configuration. CreateSensors passes each descriptor to CreateSensor, which picks a concrete type
 * by ID and then hands it the descriptor's config bytes. CreateConfig later scans those sensors
 * for acceleration, ramp and trigger settings and fills any gap with defaults.
 */
using System;
using System.Collections.Frozen;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class SensorFactory
    {
        /// <summary>
        /// Only the tick ID has a name here; any other ID is shown as four hex digits, e.g. 0x11
        /// gives "[0x0011]".
        /// </summary>
        public static string GetName(ushort ID) =>
            ID switch
            {
                Sensors.TickID => Sensors.TickName,
                _ => $"[0x{ID:X4}]",
            };

        /// <summary>
        /// When several sensors of one kind carry a config, the last one in the array wins. The
        /// acceleration default is a low config, so with no acceleration sensor the result is a
        /// ConfigLow. The exception is reached only for an acceleration config that is neither the
        /// high nor the low kind. Record, device and LTL settings are always fresh defaults.
        /// </summary>
        public static Configuration CreateConfig(ISensor[] sensors)
        {
            var Ramp = null as RampConfig;
            var Trg = null as TriggerConfig;
            var Acc = null as AccConfig;
            foreach (var S in sensors)
            {
                if (S is AccSensor accSensor)
                {
                    if (accSensor.GetConfig() is { } accConfig)
                    {
                        Acc = accConfig;
                    }
                }
                else if (S is RampSensor rampSensor)
                {
                    if (rampSensor.Config is { } rampConfig)
                    {
                        Ramp = rampConfig;
                    }
                }
                else if (S is TrgSensor trgSensor)
                {
                    if (trgSensor.Config is { } trgConfig)
                    {
                        Trg = trgConfig;
                    }
                }
            }
            if (Ramp == null) Ramp = new RampConfig();
            if (Trg == null) Trg = new TriggerConfig();
            if (Acc == null) Acc = new AccLowConfig();

            if (Acc is AccHighConfig accHigh)
            {
                return new ConfigHigh(Ramp, accHigh, new RecordConfig(), Trg, new DeviceConfig(), new LTLConfig(), true);
            }
            else if (Acc is AccLowConfig accLow)
            {
                return new ConfigLow(Ramp, accLow, new RecordConfig(), Trg, new DeviceConfig(), new LTLConfig(), true);
            }
            throw new Exception("No Valid Config");
        }

        public static ISensor[] CreateSensors(SensorDescr[] sensorDescrs)
        {
            var sensors = new ISensor[sensorDescrs.Length];
            for (byte i = 0; i < sensorDescrs.Length; i++)
            {
                sensors[i] = CreateSensor(sensorDescrs[i]);
            }
            return sensors;
        }

        public static ISensor CreateSensor(SensorDescr sensorDescr)
        {
            // The sensor must exist before its config bytes can be parsed, so creation and
            // ProcessConfig run in this order.
            var sensor = CreateSensor(sensorDescr.ID, (uint)sensorDescr.ConfigSize, (uint)sensorDescr.DataSize);
            sensor.ProcessConfig(sensorDescr.config, (uint)sensorDescr.ConfigSize, (uint)sensorDescr.DataSize);
            return sensor;
        }

        /// <summary>
        /// An unrecognised ID yields an UnknownSensor holding that ID rather than an exception.
        /// </summary>
        public static ISensor CreateSensor(ushort ID, uint configSize, uint dataSize) => ID switch
        {
            Sensors.TickID => new TickSensor(),
            Sensors.AccLowID => new AccLowSensor(),
            Sensors.AccHighID => new AccHighSensor(),
            Sensors.RampID => new RampSensor(),
            Sensors.TrgID => new TrgSensor(),
            Sensors.TempID => new TemperatureSensor(),
            _ => new UnknownSensor(ID),
        };

    }
}
