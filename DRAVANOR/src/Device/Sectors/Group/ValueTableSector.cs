/*
 * Stores a named table of texts as one data sector, whose payload is read and written by the two
 * private functions that the factory hands to DataSectorFactory. No row carries its own cell
 * count: every row is exactly as wide as the column list, so reading and writing must agree on
 * that width.
 */
using System.IO;

namespace DRAVANOR.Device.Sectors.Group
{
    public enum ValueTableSectorTypes : byte
    {
        ValueTableDescr = 0x58,
    }

    /// <summary>
    /// A named table of texts. Payload: name, u16 column count, the column titles, u32 row count,
    /// then the cells row by row (strings as u32 length + UTF-8).
    /// </summary>
    public class ValueTableSector : DataSector
    {
        public ValueTableSector(string name, string[] columns, string[][] rows)
        {
            Name = name;
            Columns = columns;
            Rows = rows;
        }

        public string Name { get; }
        public string[] Columns { get; }
        public string[][] Rows { get; }

        public override byte Type => (byte)ValueTableSectorTypes.ValueTableDescr;
        public override ushort Version => 1;
    }

    public static class ValueTableSectorFactory
    {
        public static readonly DataSectorFactory<ValueTableSector> ValueTableDescrFactory
            = new((byte)ValueTableSectorTypes.ValueTableDescr, Read, Write);

        private static ValueTableSector Read(BinaryReader reader, SectorHeader header)
        {
            string name = reader.ReadUTF8StructAsString();
            string[] columns = new string[reader.ReadUInt16()];
            for (int c = 0; c < columns.Length; c++)
            { columns[c] = reader.ReadUTF8StructAsString(); }

            // The row count is read only after all column titles, so it has to be written in that
            // place too.
            string[][] rows = new string[reader.ReadUInt32()][];
            for (int r = 0; r < rows.Length; r++)
            {
                // Each row gets exactly one cell per column, because the payload holds no count
                // for a single row.
                rows[r] = new string[columns.Length];
                for (int c = 0; c < columns.Length; c++)
                { rows[r][c] = reader.ReadUTF8StructAsString(); }
            }
            return new ValueTableSector(name, columns, rows);
        }

        private static void Write(BinaryWriter writer, ValueTableSector sector)
        {
            writer.WriteAsUTF8Struct(sector.Name);
            writer.Write((ushort)sector.Columns.Length);
            foreach (string column in sector.Columns)
            { writer.WriteAsUTF8Struct(column); }

            writer.Write((uint)sector.Rows.Length);
            foreach (string[] row in sector.Rows)
            {
                // Rows are made as wide as the column list when written: a short row is padded
                // with empty strings and extra cells are dropped. With 3 columns, the row ["a"] is
                // written as "a", "", "", and a row of 4 cells loses its fourth, so a file read
                // back always holds rows of equal width.
                for (int c = 0; c < sector.Columns.Length; c++)
                { writer.WriteAsUTF8Struct(c < row.Length ? row[c] : ""); }
            }
        }
    }
}
