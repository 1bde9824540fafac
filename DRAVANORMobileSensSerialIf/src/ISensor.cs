namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// A sensor of a record or of the live stream: its configuration and how many bytes one sample takes.
    /// </summary>
    public interface ISensor
    {
        /// <summary>The sensor ID (= signal ID).</summary>
        ushort ID { get; }

        string Name { get; }

        /// <summary>Bytes of one sample.</summary>
        uint DataSize { get; }

        bool IsConfigured { get; }

        void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize);

        void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize);

        /// <summary>The per-record static configuration.</summary>
        void ProcessStaticConfig(ReadOnlySpan<byte> data);

        /// <summary>The bytes of one sample.</summary>
        byte[] DataGet(BinaryReader reader);

        /// <inheritdoc cref="DataGet(BinaryReader)"/>
        byte[] DataGet(Span<byte> data);
    }
}
