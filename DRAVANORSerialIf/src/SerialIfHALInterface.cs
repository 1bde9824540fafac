/*
 * Declares the abstractions between devices and the hardware layer. A handle collector announces
 * handles as they are added or removed, and each handle creates a HAL instance. A message
 * collector receives sent and received messages, and a device handler is notified of mode changes.
 */
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006

namespace DRAVANOR.SerialIf
{
    public delegate void HandleCollectionChanged(IEnumerable<ISerialIf_HAL_Handle> added, IEnumerable<ISerialIf_HAL_Handle> removed);

    /// <summary>
    /// The handle collector interface.
    /// </summary>
    public interface IHandleCollector
    {
        event HandleCollectionChanged CollectionChanged;

        bool IsActive { get; }

        void Start();

        void Stop();
    }

    /// <summary>
    /// Common message collector interface.
    /// </summary>
    public interface IMessageCollector
    {
        void Send(Message message);

        void Received(Message message);
    }

    /// <summary>
    /// The desired handle interface.
    /// </summary>
    public interface ISerialIf_HAL_Handle : IEquatable<ISerialIf_HAL_Handle>, IAsyncDisposable, IDisposable
    {
        string Title { get; }

        /// <summary>
        /// SerialIfDeviceCollector calls this once for each newly added handle that has no device
        /// yet.
        /// </summary>
        ISerialIf_HAL Create();
    }

    public interface ISerialIfDeviceHandler
    {
        bool ModeChanged();

        Task<bool> ModeChangedAsync();
    }
}
