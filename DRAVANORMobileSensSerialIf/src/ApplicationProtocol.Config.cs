/*
 * Wraps the raw configuration commands with the Configuration model: ConfigGetAsync,
 * ConfigLoadAsync and ConfigSetDefaultAsync parse the reply payload through
 * ConfigExtensions.ParseConfig, and ConfigSetAsync serializes the model with the BinaryWriter
 * codec before sending it.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The configuration commands on the configuration model (<see cref="ConfigExtensions"/> codec).
    /// </summary>
    public partial class ApplicationProtocol
    {
        public async Task<Result<Configuration, SerialIfError>> ConfigGetAsync()
            => (await ConfigGetDataAsync()).OnOk(m => ConfigExtensions.ParseConfig(m.Payload.ToArray()));

        public Task<Result<SerialIfError>> ConfigSetAsync(Configuration config)
        {
            using MemoryStream ms = new();
            using BinaryWriter writer = new(ms);
            writer.Write(config);
            // ToArray copies the written bytes, so the stream and writer can be disposed when this
            // method returns, before the send completes.
            return ConfigSetDataAsync(ms.ToArray());
        }

        public async Task<Result<Configuration, SerialIfError>> ConfigLoadAsync()
            => (await ConfigLoadDataAsync()).OnOk(m => ConfigExtensions.ParseConfig(m.Payload.ToArray()));

        public async Task<Result<Configuration, SerialIfError>> ConfigSetDefaultAsync()
            => (await ConfigSetDefaultDataAsync()).OnOk(m => ConfigExtensions.ParseConfig(m.Payload.ToArray()));
    }
}
