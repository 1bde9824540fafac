/*
 * Handles data of unknown type by reading raw bytes of the given size; its log header is a
 * LogHeaderUndef holding size and ID.
 */
using System.IO;
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class UndefData
    {
        public static object? Parse(BinaryReader reader, uint size)
        {
            return reader.ReadBytes((int)size);
        }

        public static LogHeader LogHeader(uint size, uint id)
        {
            return new LogHeaderUndef(size, id);
        }
    }
}
