/*
 * Holds one whole configuration of the high variant: a header, a name of at most 64 characters,
 * and ramp, acceleration, record, trigger, device and long-term-logging parts. The acceleration
 * part is exposed as the base AccConfig, but only an AccHighConfig can be stored. A constructor
 * builds all-default parts, takes every part as given, or picks the header from incLtl. Clone
 * copies each part through its own Clone.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public class ConfigHigh : Configuration, ICloneable<ConfigHigh>
    {
        /// <summary>
        /// This magic string differs from the one in ConfigLow, so the two variants build different
        /// default headers.
        /// </summary>
        public static readonly MagicNumber Magic = MagicNumber.FromString("CFHI");
        public static readonly Header DefHeaderWithoutLtl = new(Magic, VersionWithoutLtl);
        public static readonly Header DefHeader = new(Magic, Version);
        public override Header Header { get; set; }
        private string name;
        /// <summary>
        /// A longer name is cut to its first 64 characters, so a 70-character name keeps 64. A null
        /// value throws on Length before anything is stored.
        /// </summary>
        public override string Name { get => name; [MemberNotNull(nameof(name))] set { if (value.Length > 64) { value = value[..64]; }; name = value; } }
        private AccHighConfig acc { get; set; }
        public override RampConfig Ramp { get; set; }

        public override AccConfig Acc
        {
            get => acc;
            [MemberNotNull(nameof(acc))]
            set
            {
                // The pattern tests and binds in one step. A null or any other AccConfig subtype
                // throws here, so acc only ever holds an AccHighConfig.
                if (value is not AccHighConfig i)
                {
                    throw new ArgumentException("Invalid Config Type");
                }

                acc = i;
            }
        }
        public override RecordConfig Record { get; set; }

        public override TriggerConfig Trigger { get; set; }
        public override DeviceConfig Device { get; set; }
        public override LTLConfig LTL { get; set; }
        public override bool IncLtl { get; set; }

        public ConfigHigh()
        {
            // The default header goes with IncLtl being true below, as the header chosen in the
            // last constructor shows.
            Header = DefHeader;
            Name = "DEFAULT";
            Ramp = new RampConfig();
            Acc = new AccHighConfig();
            Record = new RecordConfig();
            Trigger = new TriggerConfig();
            Device = new DeviceConfig();
            IncLtl = true;
            LTL = new LTLConfig();
        }

        public ConfigHigh(Header header, string name, RampConfig ramp, AccHighConfig acc, RecordConfig rec, TriggerConfig trg, DeviceConfig device, LTLConfig ltl, bool incLtl)
        {
            Header = header;
            Name = name;
            Ramp = ramp;
            Acc = acc;
            Record = rec;
            Trigger = trg;
            Device = device;
            IncLtl = incLtl;
            LTL = ltl;
        }

        /// <summary>
        /// Takes the default name and the default header with or without the long-term-logging
        /// part, as incLtl says.
        /// </summary>
        public ConfigHigh(RampConfig ramp, AccHighConfig acc, RecordConfig rec, TriggerConfig trg, DeviceConfig device, LTLConfig ltl, bool incLtl)
        {
            // True picks DefHeader and false picks DefHeaderWithoutLtl, so the header version
            // matches IncLtl.
            Header = incLtl ? DefHeader : DefHeaderWithoutLtl;
            Name = "DEFAULT";
            Ramp = ramp;
            Acc = acc;
            Record = rec;
            Trigger = trg;
            Device = device;
            IncLtl = incLtl;
            LTL = ltl;
        }

        public override ConfigHigh Clone()
        {
            // The typed acc field is passed so that the result fits the AccHighConfig parameter.
            // Name is passed as is because strings are immutable.
            return new ConfigHigh(Header.Clone(), Name, Ramp.Clone(), acc.Clone(), Record.Clone(), Trigger.Clone(), Device.Clone(), LTL.Clone(), IncLtl);
        }
    }
}
