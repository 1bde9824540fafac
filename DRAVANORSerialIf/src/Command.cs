using System;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Representation of a command on the Microcontroller as sum of <see cref="Group"/>, <see cref="Sub"/> and <see cref="Param"/>.
    /// Combined in a 32-bit unsigned integer as [<see cref="Param"/>, <see cref="Sub"/>, <see cref="Group"/>].
    /// </summary>
    /// <param name="Cmd">The full integer command</param>
    public record struct Command(uint Cmd)
    {
        /// <summary>
        /// Must match the literal shifts of 8 and 16 in the constructors. Group takes the low byte
        /// at offset 0.
        /// </summary>
        public const int SubBitOffset = 8;
        public const int ParamBitOffset = 16;

        public Command(byte cmd) : this(Cmd: (uint)cmd)
        {
        }

        public Command(byte cmd, byte subCmd) : this(Cmd: cmd | ((uint)subCmd << 8))
        {
        }

        /// <summary>
        /// For example, cmd 0x01, subCmd 0x02 and param 0x0012 give Cmd 0x00120201. The uint casts
        /// keep params of 0x8000 or more out of an int's sign bit.
        /// </summary>
        public Command(byte cmd, byte subCmd, ushort param) : this(Cmd: cmd | ((uint)subCmd << 8) | ((uint)param << 16))
        {
        }

        /// <summary>
        /// Convert Command to an array of little-endian bytes ([Group, Sub, Param.1, Param.2]).
        /// </summary>
        /// <returns>Command as a array of little-endian bytes</returns>
        public byte[] ToArray()
        {
            // Byte order follows the host, so 0x00120201 gives 01 02 12 00 on little-endian
            // machines.
            return BitConverter.GetBytes(Cmd);
        }

        /// <summary>
        /// The main category of the behavior.
        /// </summary>
        public byte Group => (byte)(Cmd & 0xFFu);

        /// <summary>
        /// The sub-category of the command.
        /// </summary>
        public byte Sub => (byte)((Cmd >> SubBitOffset) & 0xFFu);

        /// <summary>
        /// The specialized command itself.
        /// </summary>
        public ushort Param => (ushort)((Cmd >> ParamBitOffset) & 0xFFFFu);
    }
}
