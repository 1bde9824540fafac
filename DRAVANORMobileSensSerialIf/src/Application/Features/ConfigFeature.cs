using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// A device configuration, parsed and as its block. The block is made from the configuration as
    /// it is now (the block it was read from is not kept), so edits of it are what a file holds.
    /// </summary>
    public record ConfigFeature(Configuration Configuration) : IFeature
    {
        public ConfigFeature(Configuration Configuration, byte[] ConfigurationRaw) : this(Configuration) { }

        public byte[] ConfigurationRaw
        {
            get
            {
                using MemoryStream ms = new();
                using (BinaryWriter writer = new(ms)) { writer.Write(Configuration); }
                return ms.ToArray();
            }
        }

        IFeature IFeature.Clone() => this with { Configuration = Configuration.Clone() };
    }
}
