using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRAVANOR.GUI;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is a wrapper for <see cref="SerialIfDeviceCollector"/>,
    /// that provides an <see cref="ObservableCollection{T}"/>
    /// for devices. Whenever the collection <see cref="Devices"/> changes, i.e.
    /// new devices have been found, or connected devices ore no longer visible
    /// the collcection <see cref="Devices"/> is updated accordingly.
    /// </summary>
    public sealed class SerialIfDeviceCollectorViewModel
        : ViewModelBase
        , IDisposable
    {
        #region ctor

        /// <summary>
        /// The managed collector.
        /// </summary>
        private SerialIfDeviceCollector Collector { get; set; }

        /// <summary>
        /// Triggered whenever the collection changes.
        /// </summary>
        public event DeviceViewModelCollectionChanged CollectionChanged;

        /// <summary>
        /// <c>true</c>, if this is initialized.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsValid => Collector != null;

        /// <summary>
        /// <c>true</c>, if the collection is running (i.e. if it is accepting
        /// new <see cref="SerialIfDevice">device</see>).
        /// </summary>
        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsActive => IsValid && Collector.IsActive;

        /// <summary>
        /// <c>true</c> if <see cref="Devices"/> has at least one device.
        /// </summary>
        public bool HasDevice => Devices.Count > 0;

        /// <summary>
        /// Contains the available devices.
        /// </summary>
        public ObservableCollection<SerialIfDeviceViewModel> Devices
            => devices;

        /// <summary>
        /// The managed collection.
        /// </summary>
        private readonly ObservableCollection<SerialIfDeviceViewModel> devices = new();

        /// <param name="collector">the collector to be managed</param>
        public SerialIfDeviceCollectorViewModel(
            SerialIfDeviceCollector collector)
        {
            Collector = collector;
            Collector.CollectionChanged += Collector_CollectionChanged;
        }

        #endregion

        #region CollectionHandler

        /// <summary>
        /// Invoked if one or multiple devices were added or removed.
        /// </summary>
        /// <param name="added">the new devices</param>
        /// <param name="removed">the removed devices</param>
        private void Collector_CollectionChanged(
            IEnumerable<SerialIfDevice> added,
            IEnumerable<SerialIfDevice> removed)
        {
            // Devices is bound to the UI, so it is read and changed only on the UI thread; the
            // look-ups run there too, so they never race with an edit of the collection.
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                List<SerialIfDeviceViewModel> addedVM = new();
                List<SerialIfDeviceViewModel> removedVM = new();

                // Devices already shown are skipped, so a repeated add report does not create a
                // second view model for the same device.
                foreach (SerialIfDevice device in added)
                {
                    var existingVM = Devices.FirstOrDefault(vm => vm.Model?.Equals(device) ?? false);

                    if (existingVM != null)
                    {
                        continue;
                    }

                    SerialIfDeviceViewModel deviceVM = new(device);
                    addedVM.Add(deviceVM);
                }

                // Only view models already in Devices are queued for removal; an unknown removed
                // device is ignored.
                foreach (SerialIfDevice device in removed)
                {
                    var existingVM = Devices.FirstOrDefault(vm => vm.Model?.Equals(device) ?? false);

                    if (existingVM == null)
                    {
                        continue;
                    }

                    removedVM.Add(existingVM);
                }

                if (addedVM.Count > 0)
                {
                    foreach (SerialIfDeviceViewModel device in addedVM)
                    {
                        Devices.Add(device);
                    }
                }

                if (removedVM.Count > 0)
                {
                    foreach (SerialIfDeviceViewModel device in removedVM)
                    {
                        _ = Devices.Remove(device);
                    }
                }

                // Subscribers are notified after Devices is updated, so a handler reading
                // Devices[0] sees the new contents.
                OnCollectionChanged(addedVM, removedVM);
                OnPropertyChanged(nameof(IsActive));
                OnPropertyChanged(nameof(HasDevice));

                // Removed view models are disposed once the subscribers have let go of them, so
                // they no longer listen to their device.
                foreach (SerialIfDeviceViewModel device in removedVM)
                {
                    device.Dispose();
                }
            });
        }

        /// <summary>
        /// Invokes <see cref="CollectionChanged"/>.
        /// </summary>
        /// <param name="added">the added devices</param>
        /// <param name="removed">the removed devices</param>
        private void OnCollectionChanged(
            IEnumerable<SerialIfDeviceViewModel> added,
            IEnumerable<SerialIfDeviceViewModel> removed)
        {
            CollectionChanged?.Invoke(added, removed);
        }

        /// <inheritdoc cref="SerialIfDeviceCollector.Start"/>
        public void Start() => Collector?.Start();

        /// <inheritdoc cref="SerialIfDeviceCollector.Stop"/>
        public void Stop() => Collector?.Stop();

        #endregion

        #region Dispose

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            if (Collector != null)
            {
                Collector.CollectionChanged -= Collector_CollectionChanged;
                Collector.Dispose();
                Collector = null;

                // A snapshot is taken before Clear so the removal event can still report which
                // view models were dropped.
                SerialIfDeviceViewModel[] removedVM = null;

                if (Devices.Count > 0)
                {
                    removedVM = Devices.ToArray();
                }

                Devices.Clear();

                // With no devices there is nothing to report, so no notifications are raised.
                if (removedVM != null)
                {
                    OnPropertyChanged(nameof(IsActive));
                    OnPropertyChanged(nameof(HasDevice));
                    OnCollectionChanged(Enumerable.Empty<SerialIfDeviceViewModel>(), removedVM);
                }
            }
        }

        #endregion
    }
}
