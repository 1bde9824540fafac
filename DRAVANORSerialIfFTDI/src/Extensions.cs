/*
 * Extension methods that turn D2XX status codes into message text and format EEPROM data and
 * device-list entries as multi-line strings for display or logging.
 */
using System;
using System.Text;

namespace DRAVANOR.SerialIf.FTDI
{
    public static class Extensions
    {
        public static string GetErrorMessage(this D2XX.FTDI.FT_STATUS ftStatus)
        {
            return D2XX.FTDI.GetErrorMessage(ftStatus);
        }

        public static string Stringify(this D2XX.FTDI.FT_EEPROM_DATA data)
        {
            StringBuilder sb = new StringBuilder();
            // IDs print as four hex digits after 0x; for example, a VendorID of 255 prints as
            // 0x00FF. Each AppendLine ends its line with a newline.
            sb.AppendLine($"Vendor/ProductID : 0x{data.VendorID:X4}/0x{data.ProductID:X4}");
            sb.AppendLine($"Manufacturer(ID) : {data.Manufacturer}({data.ManufacturerID})");
            sb.AppendLine($"Description(SerialNumber) : {data.Description}({data.SerialNumber})");
            return sb.ToString();
        }

        public static string Stringify(this D2XX.FTDI.FT_DEVICE_INFO_NODE node)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{node.Description}({node.SerialNumber})");
            // ID and LocId are padded to eight hex digits, and Type is printed through its default
            // string conversion.
            sb.AppendLine($"ID/LocID(Type): 0x{node.ID:X8}/0x{node.LocId:X8}({node.Type})");
            return sb.ToString();
        }
    }
}
