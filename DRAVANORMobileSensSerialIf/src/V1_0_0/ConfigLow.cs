/*
 * Holds one whole configuration of the low variant, with the same parts as ConfigHigh. Its
 * acceleration part must be an AccLowConfig, and the magic string differs. Constructors give
 * defaults, take every part as given, or choose the header by incLtl. Clone rebuilds the object
 * from a clone of each part.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public class ConfigLow : Configuration, ICloneable<ConfigLow>
    {
        /// <summary>
        /// This magic string is the one that sets these headers apart from ConfigHigh's.
        /// </summary>
        public static readonly MagicNumber Magic = MagicNumber.FromString("CONF");
        public static readonly Header DefHeaderWithoutLtl = new(Magic, VersionWithoutLtl);
        public static readonly Header DefHeader = new(Magic, Version);
        public override Header Header { get; set; }
        private string name;
        /// <summary>
        /// Names over 64 characters keep only their first 64. Shorter names, including an empty
        /// one, are stored unchanged. A null value throws on Length.
        /// </summary>
        public override string Name { get => name; [MemberNotNull(nameof(name))] set { if (value.Length > 64) { value = value[..64]; } name = value; } }
        private AccLowConfig acc { get; set; }
        public override RampConfig Ramp { get; set; }

        public override AccConfig Acc
        {
            get => acc;
            [MemberNotNull(nameof(acc))]
            set
            {
                // Both null and an AccHighConfig fail this test and raise ArgumentException. As a
                // result, acc stays an AccLowConfig.
                if (value is not AccLowConfig i)
                {
                    throw new ArgumentException("invalid config type");
                }

                acc = i;
            }
        }
        public override RecordConfig Record { get; set; }

        public override TriggerConfig Trigger { get; set; }
        public override DeviceConfig Device { get; set; }
        public override LTLConfig LTL { get; set; }
        public override bool IncLtl { get; set; }

        public ConfigLow()
        {
            // DefHeader matches IncLtl being true, which is set a few lines later.
            Header = DefHeader;
            Name = "DEFAULT";
            Ramp = new RampConfig();
            Acc = new AccLowConfig();
            Record = new RecordConfig();
            Trigger = new TriggerConfig();
            Device = new DeviceConfig();
            IncLtl = true;
            LTL = new LTLConfig();
        }

        /// <summary>
        /// Header and incLtl are stored exactly as passed. This is the only constructor that takes
        /// a custom name, and that name is still cut at 64 characters.
        /// </summary>
        public ConfigLow(Header header, string name, RampConfig ramp, AccLowConfig acc, RecordConfig rec, TriggerConfig trg, DeviceConfig device, LTLConfig ltl, bool incLtl)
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
        public ConfigLow(RampConfig ramp, AccLowConfig acc, RecordConfig rec, TriggerConfig trg, DeviceConfig device, LTLConfig ltl, bool incLtl)
        {
            // When incLtl is false, DefHeaderWithoutLtl is used, built from VersionWithoutLtl.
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

        public override ConfigLow Clone()
        {
            // Because acc is typed as AccLowConfig, its Clone result can be passed straight to the
            // full constructor.
            return new ConfigLow(Header.Clone(), Name, Ramp.Clone(), acc.Clone(), Record.Clone(), Trigger.Clone(), Device.Clone(), LTL.Clone(), IncLtl);
        }
    }
}
