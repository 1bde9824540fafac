#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A ViewModel for <see cref="MobileSensDeviceCollector"/>s, which creates ViewModels for each device of the collector.<br/>
    /// <see cref="Devices"/> contains all ViewModels for the collected devices.
    /// </summary>
    public class MobileSensCollectorViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The <see cref="MobileSensDeviceCollector"/>, which is binded to this ViewModel.<br/>
        /// <see langword="null:"/> This ViewModel was not initialized, or is Disposed.
        /// </summary>
        private MobileSensDeviceCollector? Collector { get; set; }

        /// <inheritdoc cref="MobileSensDeviceCollectionChangedEventHandler"/>
        public event DeviceViewModelCollectionChanged? CollectionChanged;

        /// <summary>
        /// Is <see langword="true"/> when the <see cref="Collector"/> is not <see langword="null"/>.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsValid => Collector is not null;

        /// <summary>
        /// Is <see langword="true"/> when the <see cref="IsValid"/> is <see langword="true"/>
        /// and the <see cref="MobileSensDeviceCollector.IsActive"/> is <see langword="true"/>.
        /// Otherwise it <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsActive => IsValid && Collector.IsActive;

        /// <summary>
        /// Is <see langword="true"/> when the <see cref="Devices"/> contains at least one device.
        /// Otherwise it is <see langword="false"/>
        /// </summary>
        public bool HasDevice => Devices.Count > 0;

        /// <inheritdoc cref="MobileSensViewModel"/>
        public ObservableCollection<MobileSensViewModel> Devices => devices;

        /// <inheritdoc cref="Devices"/>
        private readonly ObservableCollection<MobileSensViewModel> devices = new ObservableCollection<MobileSensViewModel>();

        /// <inheritdoc cref="MobileSensCollectorViewModel"/>
        /// <param name="collector">The <see cref="MobileSensDeviceCollector"/> to manage and create ViewModels for its devices.</param>
        public MobileSensCollectorViewModel(MobileSensDeviceCollector collector)
        {
            Collector = collector;
            Collector.CollectionChanged += Collector_CollectionChanged;
        }

        /// <summary>
        /// Creates or removes <see cref="MobileSensViewModel"/>s based on <paramref name="added"/> and <paramref name="removed"/>.<br/>
        /// The parameters are handled, like the function parameters of the <see cref="MobileSensDeviceCollectionChanged"/>.
        /// </summary>
        /// <seealso cref="MobileSensDeviceCollectionChanged"/>
        private void Collector_CollectionChanged(IEnumerable<MobileSens> added, IEnumerable<MobileSens> removed)
        {
            // The collection is observable and bound to the UI, so changes are made on the UI
            // thread.
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                // Changes are gathered first and applied afterwards, so the lookups never run
                // against a collection being modified.
                List<MobileSensViewModel> addDeviceVefore = new List<MobileSensViewModel>();
                List<MobileSensViewModel> removeDeviceVefore = new List<MobileSensViewModel>();
                foreach (MobileSens device in added)
                {
                    // A device that already has a view model is skipped, so duplicate additions
                    // create no second entry.
                    if (Devices.FirstOrDefault(vm => vm.Model?.Equals(device) == true) is null)
                    {
                        MobileSensViewModel vm = new MobileSensViewModel(device);
                        addDeviceVefore.Add(vm);
                    }
                }
                foreach (MobileSens device in removed)
                {
                    // Devices without a view model are ignored when removed.
                    var vm = Devices.FirstOrDefault(vm => vm.Model?.Equals(device) == true);
                    if (vm is not null)
                    {
                        removeDeviceVefore.Add(vm);
                    }
                }
                if (addDeviceVefore.Count > 0)
                {
                    foreach (MobileSensViewModel device in addDeviceVefore)
                    {
                        Devices.Add(device);
                    }
                }
                if (removeDeviceVefore.Count > 0)
                {
                    foreach (MobileSensViewModel device in removeDeviceVefore)
                    {
                        Devices.Remove(device);
                    }
                }
                // Subscribers receive only the entries that actually changed, possibly both empty.
                OnCollectionChanged(addDeviceVefore, removeDeviceVefore);
                OnPropertyChanged(nameof(IsActive));
                OnPropertyChanged(nameof(HasDevice));
                // Removed view models are disposed after the subscribers let go of them, which
                // ends their task loop and releases the device.
                foreach (MobileSensViewModel device in removeDeviceVefore)
                {
                    device.Dispose();
                }
            });
        }

        private void OnCollectionChanged(IEnumerable<MobileSensViewModel> added, IEnumerable<MobileSensViewModel> removed) => CollectionChanged?.Invoke(added, removed);

        /// <inheritdoc cref="MobileSensDeviceCollector.Start"/>
        public void Start()
        {
            Collector?.Start();
        }

        /// <inheritdoc cref="MobileSensDeviceCollector.Stop"/>
        public void Stop()
        {
            Collector?.Stop();
        }

        public void Dispose()
        {
            if (Collector is not null)
            {
                // Unsubscribing before disposing keeps late collector events from rebuilding the
                // list.
                Collector.CollectionChanged -= Collector_CollectionChanged;
                Collector.Dispose();
                Collector = null;
                // A copy is taken before clearing so subscribers can still be told which view
                // models were removed.
                MobileSensViewModel[]? deviceVMs = null;
                if (Devices.Count > 0)
                {
                    deviceVMs = Devices.ToArray();
                }
                Devices.Clear();
                // With no devices, no notification is sent at all.
                if (deviceVMs is not null)
                {
                    OnPropertyChanged(nameof(IsActive));
                    OnPropertyChanged(nameof(HasDevice));
                    OnCollectionChanged(Enumerable.Empty<MobileSensViewModel>(), deviceVMs);
                    foreach (MobileSensViewModel device in deviceVMs)
                    {
                        device.Dispose();
                    }
                }
            }
        }
    }
}
