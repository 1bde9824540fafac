using System.IO;

namespace DRAVANOR.Device.Sectors.Group
{
    public enum ValueGroupSectorTypes : byte
    {
        ValueGroup = 0x50,
        ValueGroupDescr = 0x51,
    }

    /// <summary>
    /// A named group of name/value texts with sub-groups: its description sector first, then the
    /// sub-groups.
    /// </summary>
    public class ValueGroupSector : GroupSector
    {
        public ValueGroupSector(ValueGroupDescrSector descr, ValueGroupSector[] subs)
        {
            Descr = descr;
            Subs = subs;
        }

        public ValueGroupDescrSector Descr { get; }
        public ValueGroupSector[] Subs { get; }

        public override byte Type => (byte)ValueGroupSectorTypes.ValueGroup;
        public override ushort Version => 1;

        public override IEnumerable<Sector> SubSectors => Subs.Prepend<Sector>(Descr);
    }

    /// <summary>
    /// The name of a value group and its name/value texts. Payload: name, u16 item count, then
    /// name and value of each item (strings as u32 length + UTF-8).
    /// </summary>
    public class ValueGroupDescrSector : DataSector
    {
        public ValueGroupDescrSector(string name, (string Name, string Value)[] items)
        {
            Name = name;
            Items = items;
        }

        public string Name { get; }
        public (string Name, string Value)[] Items { get; }

        public override byte Type => (byte)ValueGroupSectorTypes.ValueGroupDescr;
        public override ushort Version => 1;
    }

    public static class ValueGroupSectorHelpers
    {
        /// <summary>
        /// A description with a name and no items.
        /// </summary>
        public static ValueGroupDescrSector CreateDescr(string name) => new(name, []);

        /// <summary>
        /// The description of <paramref name="group"/>: its name and items as texts.
        /// </summary>
        public static ValueGroupDescrSector ToSectorDescr(this NameValueGroup group)
            => new(group.Name, group.Items.Select(i => (i.Name, i.Value)).ToArray());

        /// <summary>
        /// The sub-groups of <paramref name="group"/> as value group sectors.
        /// </summary>
        public static ValueGroupSector[] ToSectorSubGroups(this NameValueGroup group)
            => group.Groups.Select(g => new ValueGroupSector(g.ToSectorDescr(), g.ToSectorSubGroups())).ToArray();
    }

    public static class ValueGroupSectorFactory
    {
        public static readonly GroupSectorFactory<ValueGroupSector> ValueGroupFactory
            = new((byte)ValueGroupSectorTypes.ValueGroup, ValueGroupGetSubSectorFactory, ValueGroupCreate);

        public static readonly DataSectorFactory<ValueGroupDescrSector> ValueGroupDescrFactory
            = new((byte)ValueGroupSectorTypes.ValueGroupDescr, ReadDescr, WriteDescr);

        /// <summary>
        /// The factories of the sub-sectors of a value group: descriptions and value groups.
        /// </summary>
        public static ISectorFactory ValueGroupGetSubSectorFactory(byte type) => type switch
        {
            (byte)ValueGroupSectorTypes.ValueGroup => ValueGroupFactory,
            (byte)ValueGroupSectorTypes.ValueGroupDescr => ValueGroupDescrFactory,
            _ => throw new ArgumentException($"Unexpected sector type 0x{type:X2} in value group"),
        };

        /// <summary>
        /// The description and the sub-groups among the sub-sectors of a value group; the last
        /// description counts, one is required.
        /// </summary>
        public static (ValueGroupDescrSector descr, ValueGroupSector[] subs) ValueGroupCollectSubSectors(IEnumerable<Sector> sectors)
        {
            ValueGroupDescrSector? descr = null;
            List<ValueGroupSector> subs = new();
            foreach (Sector sector in sectors)
            {
                switch (sector)
                {
                    case ValueGroupDescrSector d:
                        descr = d;
                        break;
                    case ValueGroupSector g:
                        subs.Add(g);
                        break;
                    default:
                        throw new ArgumentException($"Unexpected sector type 0x{sector.Type:X2} in value group");
                }
            }

            return (descr ?? throw new ArgumentException("Missing Descr Sector"), subs.ToArray());
        }

        private static ValueGroupSector ValueGroupCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            var (descr, subs) = ValueGroupCollectSubSectors(sectors);
            return new ValueGroupSector(descr, subs);
        }

        private static ValueGroupDescrSector ReadDescr(BinaryReader reader, SectorHeader header)
        {
            string name = reader.ReadUTF8StructAsString();
            var items = new (string, string)[reader.ReadUInt16()];
            for (int i = 0; i < items.Length; i++)
            { items[i] = (reader.ReadUTF8StructAsString(), reader.ReadUTF8StructAsString()); }
            return new ValueGroupDescrSector(name, items);
        }

        private static void WriteDescr(BinaryWriter writer, ValueGroupDescrSector sector)
        {
            writer.WriteAsUTF8Struct(sector.Name);
            writer.Write((ushort)sector.Items.Length);
            foreach (var (name, value) in sector.Items)
            {
                writer.WriteAsUTF8Struct(name);
                writer.WriteAsUTF8Struct(value);
            }
        }
    }
}
