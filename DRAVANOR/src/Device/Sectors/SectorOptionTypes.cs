namespace DRAVANOR
{
    /// <summary>
    /// Encryption of a sector file's body.
    /// </summary>
    public enum CryptTypes : byte
    {
        None = 0,
    }

    /// <summary>
    /// Checksum over a sector file's stored body; checked on read.
    /// </summary>
    public enum CrcTypes : byte
    {
        None = 0,
        /// <summary>Standard CRC-32 (polynomial 0xEDB88320), stored as u32 after the body.</summary>
        CRC32 = 1,
    }

    /// <summary>
    /// Compression of a sector file's body; undone on read.
    /// </summary>
    public enum CompressionTypes : byte
    {
        None = 0,
        /// <summary>Deflate (System.IO.Compression.DeflateStream).</summary>
        Deflate = 1,
    }

    public static class CryptHelper
    {
        public static string GetCryptName(CryptTypes type) => type switch
        {
            CryptTypes.None => "None",
            _ => $"Unknown[{(byte)type}]",
        };
    }

    public static class CRCHelpers
    {
        public static string GetCRCName(CrcTypes type) => type switch
        {
            CrcTypes.None => "None",
            CrcTypes.CRC32 => "CRC32",
            _ => $"Unknown[{(byte)type}]",
        };
    }

    public static class CompressionHelper
    {
        public static string GetCompressionName(CompressionTypes type) => type switch
        {
            CompressionTypes.None => "None",
            CompressionTypes.Deflate => "Deflate",
            _ => $"Unknown[{(byte)type}]",
        };
    }
}
