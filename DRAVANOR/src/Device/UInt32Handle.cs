namespace DRAVANOR.Device
{
    /// <summary>
    /// A 32-bit identifier made of a module byte, a group byte and a 16-bit id
    /// (Value = module &lt;&lt; 24 | group &lt;&lt; 16 | id).
    /// </summary>
    public readonly record struct UInt32Handle(byte Module, byte Group, ushort ID)
    {
        public uint Value => (uint)(Module << 24 | Group << 16 | ID);

        public override string ToString() => $"0x{Value:X8}";
    }
}
