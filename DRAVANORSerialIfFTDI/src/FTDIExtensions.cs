/*
 * Extension methods on the shared D2XX.FTDI object that enumerate attached devices and wrap them
 * as FTDI_Handle or SerialIf_HAL objects, compare device-list entries and rewrite EEPROM strings.
 * The Try methods build on each other: TryGetDeviceList feeds TryGetHandleList, TryGetFirstDevice
 * and TryGetNodeDescription, and the first-device result flows on into TryGetFirstHandle and then
 * GetFirstHAL. Each Try method reports failure through its bool result and leaves its out value
 * empty or null. WriteEEPROM checks the device type and hands FT232R parts to a read-modify-write
 * of the EEPROM.
 */
using DRAVANOR.SerialIf.FTDI.D2XX;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DRAVANOR.SerialIf.FTDI
{
    using static Extensions;

    /// <summary>
    /// Extension class for FTDI-moduls, adding useful functions
    /// </summary>
    public static class FTDIExtensions
    {
        public static string GetDriverInfo(this D2XX.FTDI ftdi)
        {
            // The returned statuses are not checked, so a version the call leaves unset prints as
            // 0.
            uint driverVersion = 0;
            ftdi.GetDriverVersion(ref driverVersion);
            uint libraryVersion = 0;
            ftdi.GetLibraryVersion(ref libraryVersion);
            return $"DriverVersion:{driverVersion}, LibraryVersion:{libraryVersion}";
        }

        public static bool IsSameDevice(this D2XX.FTDI.FT_DEVICE_INFO_NODE lhs, D2XX.FTDI.FT_DEVICE_INFO_NODE rhs)
        {
            // Only location, type, serial number and description are compared, so two entries
            // match even if fields such as ID differ.
            return lhs.LocId == rhs.LocId
                && lhs.Type == rhs.Type
                && lhs.SerialNumber == rhs.SerialNumber
                && lhs.Description == rhs.Description;
        }

        public static bool IsSameDevice(this D2XX.FTDI.FT_DEVICE_INFO_NODE lhs, FTDI_Handle rhs)
        {
            return lhs.IsSameDevice(rhs.Node);
        }

        /// <summary>
        /// Enumeration takes two calls: the count sizes the array that GetDeviceList then fills.
        /// </summary>
        public static bool TryGetDeviceList(this D2XX.FTDI ftdi, out D2XX.FTDI.FT_DEVICE_INFO_NODE[] infoNodes)
        {
            uint numDevices = 0;
            var status = ftdi.GetNumberOfDevices(ref numDevices);
            // With zero devices the method still returns true, but with an empty array; only a
            // failed count query returns false.
            if (status == D2XX.FTDI.FT_STATUS.FT_OK && numDevices > 0)
            {
                infoNodes = new D2XX.FTDI.FT_DEVICE_INFO_NODE[numDevices];
                status = ftdi.GetDeviceList(infoNodes);
            }
            else
                infoNodes = Array.Empty<D2XX.FTDI.FT_DEVICE_INFO_NODE>();

            // If GetDeviceList fails, the allocated but unfilled array is still handed out while
            // the result is false.
            return status == D2XX.FTDI.FT_STATUS.FT_OK;
        }

        public static bool TryGetHandleList(this D2XX.FTDI ftdi, out FTDI_Handle[] handles)
        {
            if (TryGetDeviceList(ftdi, out var nodes))
            {
                // Each device-list entry gets its own new FTDI_Handle, in device-list order.
                handles = nodes.Select(node => new FTDI_Handle(node)).ToArray();
                return true;
            }
            else
                handles = Array.Empty<FTDI_Handle>();
            return false;
        }

        public static bool TryGetFirstDevice(this D2XX.FTDI ftdi, [NotNullWhen(true)] out D2XX.FTDI.FT_DEVICE_INFO_NODE? node)
        {
            // Both a failed enumeration and an empty device list give false.
            if (ftdi.TryGetDeviceList(out var nodes) && nodes.Length != 0)
            {
                node = nodes[0];
                return true;
            }
            else
                node = null;
            return false;
        }
        public static bool TryGetFirstHandle(this D2XX.FTDI ftdi, [NotNullWhen(true)] out FTDI_Handle? handle)
        {
            if (ftdi.TryGetFirstDevice(out var node))
            {
                // A new FTDI_Handle is built for the first device on every call.
                handle = new FTDI_Handle(node);
                return true;
            }
            handle = null;
            return false;
        }

        public static bool GetFirstHAL(this D2XX.FTDI ftdi, [NotNullWhen(true)] out SerialIf_HAL? hal)
        {
            // The HAL wraps the first device only; any further devices are ignored.
            if (ftdi.TryGetFirstHandle(out FTDI_Handle? handle))
            {
                hal = new SerialIf_HAL(handle);
                return true;
            }
            hal = null;
            return false;
        }

        /// <summary>
        /// Write EEPROM individual values to the FTDI EEPROM.
        /// </summary>
        /// <param name="ftdi"></param>
        /// <param name="SerialNumber">Serial numbet to write</param>
        /// <param name="Description">Descritption to write</param>
        /// <param name="Manufacturer">Display name</param>
        /// <returns>True on success.</returns>
        public static bool FT232R_WriteEEPROM(this D2XX.FTDI ftdi, string SerialNumber, string Description, string Manufacturer)
        {
            // The current EEPROM is read first, so every field except the three strings is written
            // back unchanged.
            D2XX.FTDI.FT232R_EEPROM_STRUCTURE eeData = new ();
            var status = ftdi.ReadFT232REEPROM(eeData);
            if (status != D2XX.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            // The strings are written as given, without any length or null checks.
            eeData.SerialNumber = SerialNumber;
            eeData.Description = Description;
            eeData.Manufacturer = Manufacturer;

            status = ftdi.WriteFT232REEPROM(eeData);
            if (status != D2XX.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Write EEPROM individual values to the FTDI EEPROM.
        /// </summary>
        /// <param name="ftdi"></param>
        /// <param name="SerialNumber">Serial number to write</param>
        /// <param name="Description">Description to write</param>
        /// <param name="Manufacturer">Display name</param>
        /// <returns>True on success.</returns>
        public static bool WriteEEPROM(this D2XX.FTDI ftdi, string SerialNumber, string Description, string Manufacturer)
        {
            D2XX.FTDI.FT_DEVICE ftDevice = D2XX.FTDI.FT_DEVICE.FT_DEVICE_BM;
            // A failure to query the type returns false, while a known but unsupported type
            // throws.
            var status = ftdi.GetDeviceType(ref ftDevice);
            if (status != D2XX.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            if (ftDevice == D2XX.FTDI.FT_DEVICE.FT_DEVICE_232R)
            {
                return ftdi.FT232R_WriteEEPROM(SerialNumber, Description, Manufacturer);
            }
            // Every device type other than FT232R reaches this throw.
            throw new NotSupportedException("Device Type not supported");
        }

        public static bool TryGetNodeDescription(this D2XX.FTDI ftdi, FTDI_Handle handle, [NotNullWhen(true)] out D2XX.FTDI.FT_DEVICE_INFO_NODE? node)
        {
            if (!ftdi.TryGetDeviceList(out D2XX.FTDI.FT_DEVICE_INFO_NODE[] nodes))
            {
                node = null;
                return false;
            }
            // Matching uses LocId alone, so the result is the current list entry at the handle's
            // USB location, even if a different device is now plugged in there.
            var hd = nodes.FirstOrDefault(n => handle.Node.LocId == n.LocId);
            if (hd != null)
            {
                node = hd;
                return true;
            }
            node = null;
            return false;
        }
    }
}
