/*
 * Wraps one D2XX device-info node as a serial-interface handle, reading location, serial,
 * description and the opened flag from that node, with "N.A." standing in for a null serial or
 * description. UpdateID rewrites the node's identity but remembers the serial from before the
 * first rename, so equality also accepts another handle carrying that earlier serial. Create
 * builds a SerialIf_HAL from this handle, and disposal does nothing.
 */
using DRAVANOR.SerialIf.FTDI.D2XX;
using System;
using System.Threading.Tasks;

namespace DRAVANOR.SerialIf.FTDI
{

    public class FTDI_Handle : ISerialIf_HAL_Handle, IEquatable<FTDI_Handle>
    {
        public D2XX.FTDI.FT_DEVICE_INFO_NODE Node { get; private set; }

        public uint Location => Node.LocId;
        public string SerialNumber => Node.SerialNumber ?? "N.A.";
        public string Description => Node.Description ?? "N.A.";
        /// <summary>
        /// Masks out the opened bit, so other flags set in the node do not affect the result.
        /// </summary>
        public bool IsOpened => (Node.Flags & (uint)D2XX.FTDI.FT_FLAGS.FT_FLAGS_OPENED) == (uint)D2XX.FTDI.FT_FLAGS.FT_FLAGS_OPENED;
        public string Title => ToString();

        public string? oldSerial = null;

        public FTDI_Handle(D2XX.FTDI.FT_DEVICE_INFO_NODE node)
        {
            Node = node;
        }

        public void UpdateID(string serialNumber, string description)
        {
            // Only the first rename is recorded, so later renames keep the earliest serial, unless
            // that serial was null, in which case the next call records again.
            if (oldSerial == null)
            {
                oldSerial = Node.SerialNumber;
            }
            Node.SerialNumber = serialNumber;
            Node.Description = description;
        }

        public bool Equals(FTDI_Handle? other)
            => other != null && (SerialNumber == other.SerialNumber || (oldSerial != null && oldSerial == other.SerialNumber));

        public override bool Equals(object? other) => Equals(other as FTDI_Handle);

        public override int GetHashCode() => SerialNumber.GetHashCode();

        #region ISerialIf_HAL

        bool IEquatable<ISerialIf_HAL_Handle>.Equals(ISerialIf_HAL_Handle? other) => Equals(other as FTDI_Handle);

        ISerialIf_HAL ISerialIf_HAL_Handle.Create() => Create();

        public SerialIf_HAL Create() => new(this);

        #endregion

        public void Dispose()
        {
        }

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;

        /// <summary>
        /// With no serial or description set, this yields "N.A.(N.A.)".
        /// </summary>
        public override string ToString() => Description + "(" + SerialNumber + ")";
    }
}
