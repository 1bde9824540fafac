/*
 * Defines the contract for a device protocol object that exposes its SerialIfProtocol, reports
 * whether it is open, valid, or valid but closed, compares itself with HAL instances, HAL handles
 * and protocols, and supports both sync and async disposal.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// The device protocol interface.
    /// </summary>
    public interface ISerialIfDeviceProto : IEquatable<ISerialIf_HAL>, IEquatable<ISerialIf_HAL_Handle>, IEquatable<SerialIfProtocol>, IDisposable, IAsyncDisposable
    {
        public new uint MaxPayloadSize { get; }

        SerialIfProtocol SerialIf { get; }

        /// <summary>
        /// When IsOpen, IsValid or IsValidClosed returns true, nullable analysis treats SerialIf as
        /// not null.
        /// </summary>
        [MemberNotNullWhen(true, nameof(SerialIf))]
        public new bool IsOpen { [MemberNotNullWhen(true, nameof(SerialIf))] get; }

        [MemberNotNullWhen(true, nameof(SerialIf))]
        public new bool IsValid { [MemberNotNullWhen(true, nameof(SerialIf))] get; }

        [MemberNotNullWhen(true, nameof(SerialIf))]
        public new bool IsValidClosed { [MemberNotNullWhen(true, nameof(SerialIf))] get; }

    }
}
