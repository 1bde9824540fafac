/*
 * Collects the numeric IDs, index slots and display names of the sensor kinds, plus a header built
 * from the magic string "SCfg" and version 1.0.0.
 */
using System;

// ReSharper disable once CheckNamespace
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class Sensors
    {
        public const ushort TickID = 0x0;
        public const uint TickIDX = (uint)TickID;
        public const string TickName = "Tick";

        /// <summary>
        /// Low and high acceleration share index slot 1, while their IDs differ (1 and 0x11).
        /// </summary>
        public const uint AccIDX = 1;
        public const ushort AccLowID = 1;
        public const string AccLowName = "Acc Low";

        public const ushort AccHighID = 0x11;
        public const string AccHighName = "Acc High";

        public static string GetName(this Signal signal) => GetName(signal.ID);
        public static string GetID(this Signal signal) => GetName(signal.ID);
        /// <summary>
        /// Only the two acceleration IDs resolve; tick, ramp, trigger, temperature and any other ID
        /// throw NotSupportedException.
        /// </summary>
        public static string GetName(ushort id) => id switch
        {
            AccLowID => AccLowName,
            AccHighID => AccHighName,
            _ => throw new NotSupportedException(),
        };
        public const ushort RampID = 0x8000;
        public const uint RampIDX = 2;
        public const string RampName = "Ramp";
        public const ushort TrgID = 0x2;
        /// <summary>
        /// Index slots run in sequence: ramp 2, trigger 3, temperature 4.
        /// </summary>
        public const uint TrgIDX = RampIDX + 1;
        public const string TrgName = "Trg";
        public const ushort TempID = 0x3;
        public const uint TempIDX = TrgIDX + 1;
        public const string TempName = "Temperature";
        public static readonly Version Version = new((byte)1, (byte)0, (ushort)0);
        public static readonly MagicNumber Magic = MagicNumber.FromString("SCfg");
        /// <summary>
        /// Static initializers run in text order, so Magic and Version must stay declared above
        /// Header, or Header would be built from their default values.
        /// </summary>
        public static readonly Header Header = new(Magic, Version);
    }
}
