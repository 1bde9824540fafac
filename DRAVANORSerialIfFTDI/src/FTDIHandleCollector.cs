/*
 * Keeps a live list of FTDI handles by rescanning the D2XX device list whenever WMI reports a
 * Win32_USBHub instance being created or deleted. Start runs an initial scan, starts both WMI
 * watchers and raises CollectionChanged with every found handle as added. Each watcher callback
 * calls NotifyUSBConnected, which rescans under a lock, compares the result with Handles and
 * raises CollectionChanged only with the handles that appeared or disappeared. SearchHandles
 * retries while any device reports itself opened, and it stops early once the
 * CancellationTokenSource created by Start is cancelled or cleared by Stop.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Management;
using System.Threading;

namespace DRAVANOR.SerialIf.FTDI
{
    using DRAVANOR.SerialIf.FTDI.D2XX;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implementaion of the IHandleCollector interface for FTDI devices.
    /// </summary>
    public class FTDIHandleCollector : IHandleCollector
    {
        public const string VID = "0403";
        public const string PID = "6015";

        /// <summary>
        /// Both watchers are null until their Add…Handler method succeeds, and they are set back to
        /// null by Stop or by a failed start.
        /// </summary>
        private ManagementEventWatcher? _wInsert;
        private ManagementEventWatcher? _wRemove;
        private static D2XX.FTDI ftdi => D2XX.FTDI.Instance;
        private List<FTDI_Handle> devices = new List<FTDI_Handle>();
        private readonly object handlesLock = new object();

        /// <summary>
        /// The setter swaps the whole list, as Start and Stop do, whereas NotifyUSBConnected
        /// changes the list in place.
        /// </summary>
        public List<FTDI_Handle> Handles { get => devices; private set => devices = value; }

        public bool IsActive { get; set; }

        public event HandleCollectionChanged? CollectionChanged;
        /// <summary>
        /// Created in Start and cancelled and cleared in Stop. SearchHandles treats a null source
        /// as cancelled, so retries happen only while the collector is running.
        /// </summary>
        private CancellationTokenSource? tcs;

        private void OnCollectionChanged(IEnumerable<FTDI_Handle> added, IEnumerable<FTDI_Handle> removed)
        {
            this.CollectionChanged?.Invoke(added, removed);
        }

        /// <summary>
        /// Updates the collection of FT_DEVICE_INFO_NODES after a USB event.
        /// </summary>
        /// <remarks>
        /// CollectionChanged-Events will be fired if handles are either added or removed.
        /// </remarks>
        /// <param name="added">cause for list update is true if a device is added, false otherwise</param>
        public void NotifyUSBConnected(bool added)
        {
            // The lock makes each rescan and its comparison with Handles finish before the next
            // one starts.
            lock (handlesLock)
            {
                var searchRes = SearchHandles(added);
                // curHandles starts as a copy of the current list; every handle found again is
                // taken out of it, so whatever remains afterwards has disappeared.
                var curHandles = Handles.ToList();
                var addedHandles = new List<FTDI_Handle>();
                foreach (var handle in searchRes)
                {
                    // Matching uses FTDI_Handle.Equals, and a handle that is found again keeps its
                    // existing instance in Handles.
                    var element = curHandles.FirstOrDefault(unm_device => unm_device.Equals(handle));
                    if (element == null)
                    {
                        Handles.Add(handle);
                        addedHandles.Add(handle);
                    }
                    else
                    {
                        curHandles.Remove(handle);
                    }
                }
                // If the scan returns nothing, because the device is open or enumeration failed,
                // every current handle is removed and reported as removed.
                foreach (var handle in curHandles)
                {
                    Handles.Remove(handle);
                }
                // For example, with A and B in the list and a scan that finds B and C, C is
                // reported as added and A as removed.
                if (addedHandles.Count > 0 || curHandles.Count > 0)
                {
                    OnCollectionChanged(addedHandles, curHandles);
                }
            }
        }

        static private void NotifyUSBException(string text) { }

        static private void AnalyseUSBString(string usbString, out string vid, out string pid)
        {
            usbString = usbString.Replace("\"", "");
            int idxVID = usbString.IndexOf("VID_") + 4;
            vid = usbString.Substring(idxVID, 4);
            int idxPID = usbString.IndexOf("PID_") + 4;
            pid = usbString.Substring(idxPID, 4);
        }

        /// <summary>
        /// Returns an empty list right away when the shared FTDI instance is open, and also when
        /// enumeration fails.
        /// </summary>
        private List<FTDI_Handle> SearchHandles(bool added)
        {
            var devs = new List<FTDI_Handle>();
            if (!ftdi.IsOpen)
            {
                // Up to 40 attempts with a 250 ms pause between them, so a scan waits at most
                // about 10 seconds in total.
                uint maxRetries = 40;
                while (maxRetries > 0)
                {
                    bool retry = false;
                    // After an insert event, an empty list is taken to mean the device is not
                    // enumerated yet, so the scan is retried; on a removal or the initial scan, an
                    // empty result is accepted.
                    if (ftdi.TryGetHandleList(out var handles))
                    {
                        if (handles.Length > 0)
                        {
                            foreach (FTDI_Handle handle in handles)
                            {
                                // A single opened device causes the whole list to be thrown away
                                // and the scan to be tried again.
                                if (handle.IsOpened)
                                {
                                    retry = true;
                                    break;
                                }
                            }
                            if (!retry)
                            {
                                devs.AddRange(handles);
                                break;
                            }
                        }
                        else if (added) // added and Number of Devices = 0: wait a bit and retry
                            retry = true;
                    }
                    if (!retry)
                        break;
                    // Both a missing and a cancelled token source end the retries.
                    if (tcs?.IsCancellationRequested ?? true)
                        break;
                    Thread.Sleep(250);
                    maxRetries--;
                }
            }
            return devs;
        }

        public void AddInsertUSBHandler()
        {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            // Both watchers watch the root\CIMV2 namespace and poll for hub events once per
            // second.
            scope.Options.EnablePrivileges = true;

            try
            {
                WqlEventQuery q = new WqlEventQuery();
                q.EventClassName = "__InstanceCreationEvent";
                q.WithinInterval = new TimeSpan(0, 0, 1);

                q.Condition = @"TargetInstance ISA 'Win32_USBHub'";

                _wInsert = new ManagementEventWatcher(scope, q);
                _wInsert.EventArrived += OnUSBInserted;

                _wInsert.Start();
            }
            catch (Exception e)
            {
                // If the watcher fails to start, it is stopped and cleared, so _wInsert is either
                // running or null.
                NotifyUSBException(string.Format("Error while adding insert USB event handler: {0}", e.Message));
                if (_wInsert != null)
                {
                    _wInsert.Stop();
                    _wInsert = null;
                }
            }
        }

        public void AddRemoveUSBHandler()
        {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            scope.Options.EnablePrivileges = true;

            try
            {
                WqlEventQuery q = new WqlEventQuery();
                q.EventClassName = "__InstanceDeletionEvent";
                q.WithinInterval = new TimeSpan(0, 0, 1);

                q.Condition = @"TargetInstance ISA 'Win32_USBHub'";

                _wRemove = new ManagementEventWatcher(scope, q);

                _wRemove.EventArrived += OnUSBRemoved;

                _wRemove.Start();
            }
            catch (Exception e)
            {
                NotifyUSBException(string.Format("Exception in adding remove USB handler: {0}", e.Message));
                if (_wRemove != null)
                {
                    _wRemove.Stop();
                    _wRemove = null;
                }
            }
        }

        void OnUSBInserted(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject? mo = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            // Hubs whose caption is "USB Composite Device" do not start a rescan, but any other
            // hub creation does.
            if (!mo.Properties["Caption"].Value.Equals("USB Composite Device"))
            {
                NotifyUSBConnected(true);
            }
        }

        void OnUSBRemoved(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject? mo = (ManagementBaseObject)e.NewEvent["TargetInstance"];


            // Any deleted hub that has a DeviceID property starts a rescan, with added set to
            // false.
            PropertyData? obj = mo.Properties["DeviceID"];
            if (obj.Name.Equals("DeviceID"))
            {
                _ = (string)obj.Value;
                NotifyUSBConnected(false);
            }
        }

        /// <summary>
        /// Starts the data gathering.
        /// </summary>
        /// <remarks>
        /// Includes starting the listeners for the USB addition and removal events.
        /// Fires the CollectionChanged-Event with all found devices as added devices.
        /// </remarks>
        public void Start()
        {
            // Calling Start while already active does nothing.
            if (!IsActive)
            {
                // The token source is created before the first scan, so that scan may retry while
                // devices report themselves opened.
                this.tcs = new CancellationTokenSource();

                // The initial scan runs without the lock and replaces the whole handle list.
                Handles = SearchHandles(added: false);

                AddInsertUSBHandler();
                AddRemoveUSBHandler();
                IsActive = true;
                // Handles are reported as added only after both watchers have been set up.
                OnCollectionChanged(Handles.Count > 0 ? Handles : Enumerable.Empty<FTDI_Handle>(), Enumerable.Empty<FTDI_Handle>());
            }
        }

        /// <summary>
        /// Stops the collection of new FT_DEVICE_INFO_NODE devices
        /// </summary>
        /// <remarks>
        /// Includes stopping the listeners for the USB connection and removing events.
        /// </remarks>
        public void Stop()
        {
            if (IsActive)
            {
                // The rescan runs before the token source is cancelled, so it can still retry with
                // the full delay.
                Handles = SearchHandles(added: false);

                tcs?.Cancel();
                tcs = null;

                _wInsert?.Stop();
                _wInsert = null;
                _wRemove?.Stop();
                _wRemove = null;
                IsActive = false;
            }
        }
    }

}
