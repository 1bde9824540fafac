/*
 * Wraps one SerialIfProtocol and hands payload size, open and valid state, equality, hashing and
 * disposal on to it. Two devices therefore compare equal when their protocols do, and disposing a
 * device disposes its link.
 */
namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Base of the device classes: holds the protocol of one link and passes state, equality and
    /// disposal on to it.
    /// </summary>
    public abstract class SerialIfDeviceBaseProto : ISerialIfDeviceProto
    {
        public SerialIfProtocol SerialIf { get; }

        protected SerialIfDeviceBaseProto(SerialIfProtocol serialIf)
        {
            SerialIf = serialIf;
        }

        public uint MaxPayloadSize => SerialIf.MaxPayloadSize;

        public bool IsOpen => SerialIf.IsOpen;

        public bool IsValid => SerialIf.IsValid;

        public bool IsValidClosed => SerialIf.IsValid && !SerialIf.IsOpen;

        public bool Equals(SerialIfDeviceBaseProto? other) => other != null && SerialIf.Equals(other.SerialIf);

        public bool Equals(SerialIfProtocol? other) => SerialIf.Equals(other);

        public bool Equals(ISerialIf_HAL? other) => SerialIf.Equals(other);

        public bool Equals(ISerialIf_HAL_Handle? other) => SerialIf.Equals(other);

        public override bool Equals(object? obj) => Equals(obj as SerialIfDeviceBaseProto);

        /// <summary>
        /// Hashing the protocol keeps the hash consistent with every Equals overload, since they
        /// all compare the protocol.
        /// </summary>
        public override int GetHashCode() => SerialIf.GetHashCode();

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore();
            // The protocol has already been disposed asynchronously by DisposeAsyncCore, so
            // Dispose(false) skips the synchronous SerialIf.Dispose and only lets overrides
            // release what is not managed.
            Dispose(disposing: false);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                SerialIf.Dispose();
            }
        }

        protected virtual ValueTask DisposeAsyncCore() => SerialIf.DisposeAsync();
    }
}
