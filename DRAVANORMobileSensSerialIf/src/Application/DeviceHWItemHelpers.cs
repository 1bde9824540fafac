using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.SerialIf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.Application
{
    using Ressources;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Bit positions in a device's hardware flag payload: bit 0 is AS6221, bit 1 is BMA400, bit 2
    /// is ADXL372.
    /// </summary>
    public static class DeviceHWItemHelpers
    {
        private const int AS6221_Bitpos = 0;
        private const int BMA400_Bitpos = 1;
        private const int ADXL372_Bitpos = 2;
        private const int DeviceHWItemMax_Bits = 3;

        /// <summary>
        /// ToDeviceHWItem
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static DeviceHWItem ToDeviceHWItem(this int idx)
        {
            // Maps a bit position to its sensor; any position outside 0..2 throws.
            return idx switch
            {
                AS6221_Bitpos => DeviceHWItem.AS6221,
                BMA400_Bitpos => DeviceHWItem.BMA400,
                ADXL372_Bitpos => DeviceHWItem.ADXL372,
                _ => throw new ArgumentException("Invalid idx"),
            };
        }

        /// <summary>
        /// Parses DeviceHWItems from Bitflag
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static DeviceHWItem[] ParseFromBitflag(this Message msg)
        {
            return ParseFromBitflag(msg.GetPayloadStream());
        }
        /// <summary>
        /// Reads flags in bit order until the stream runs out or the three known bits are read.
        /// Bits past the third are ignored, and an empty stream gives an empty array. For example,
        /// flags 1,0,1 give [AS6221, ADXL372].
        /// </summary>
        private static DeviceHWItem[] ParseFromBitflag(this Stream stream)
        {
            List<DeviceHWItem> items = new List<DeviceHWItem>();
            BitReader reader = new BitReader(stream, true);
            var idx = 0;
            var hasItem = false;


            while (true)
            {

                if (!reader.TryReadBoolean(out hasItem))
                {
                    break;
                }

                // Checked after the read so extra bits never reach ToDeviceHWItem, which would
                // throw for an index of 3 or more.
                if (idx >= DeviceHWItemMax_Bits)
                {
                    break;
                }
                if (hasItem)
                {
                    items.Add(ToDeviceHWItem(idx));
                }
                idx++;

            };
            return items.ToArray();
        }
        /// <summary>
        /// Returns Name of DeviceHWItem as fixed string.
        /// </summary>
        /// <param name="item">HWItem</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">param mus be valid.</exception>
        public static IString GetName(this DeviceHWItem item)
        {
            return item switch
            {
                DeviceHWItem.AS6221 => "AS6221".ToFixedString(),
                DeviceHWItem.BMA400 => "BMA400".ToFixedString(),
                DeviceHWItem.ADXL372 => "ADXL372".ToFixedString(),
                _ => throw new ArgumentException("Invalid Device Item Type"),
            };
        }

        /// <summary>
        /// Converts its items to string representation
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IString[] ToStrings(this IEnumerable<DeviceHWItem> items)
        {
            return items.ExecEach(i => i.GetName()).ToArray();
        }


        /// <summary>
        /// Parses HWItems from strings
        /// </summary>
        /// <param name="strings"></param>
        /// <returns></returns>
        public static DeviceHWItem[] ParseHWItems(this string[] strings)
        {
            var l = new List<DeviceHWItem>();

            // Unknown names are skipped silently, and duplicates are kept.
            foreach (var item in strings)
            {
                if (item.TryParseDeviceHWItem(out var i))
                {
                    l.Add(i.Value);
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Parses HWItems from CSV string
        /// </summary>
        /// <param name="string"></param>
        /// <returns></returns>
        public static DeviceHWItem[] ParseHWItems(this string @string)
        {
            // Split on comma only, with no trimming, so "AS6221, BMA400" yields only AS6221
            // because " BMA400" does not match.
            return ParseHWItems(@string.Split(','));
        }
        /// <summary>
        /// Tries parsing DeviceHWItem
        /// </summary>
        /// <param name="string"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool TryParseDeviceHWItem(this string @string, [NotNullWhen(true)] out DeviceHWItem? item)
        {
            // Matching is exact and case-sensitive.
            switch (@string)
            {
                case "AS6221":
                
                    item = DeviceHWItem.AS6221;
                    return true;

                case "BMA400":                
                    item = DeviceHWItem.BMA400;
                    return true;

                case "ADXL372":              
                    item = DeviceHWItem.ADXL372;
                    return true; 
                    
                default:
                    item = null;
                    break;
            }
           return false;
        }
        /// <summary>
        /// Checks if a CSV hwitem string has all requiremens fullfueld
        /// </summary>
        /// <param name="string"></param>
        /// <param name="requirements"></param>
        /// <returns></returns>
        public static bool CheckRequirement(this string @string, IEnumerable<DeviceHWItem> requirements)
        {
            // True when every required item appears in the CSV string; an empty requirement list
            // is always met.
            return ParseHWItems(@string).CheckRequirement(requirements);
           
        }
        /// <summary>
        /// Checks if an array of hw-items has all requiremens fullfueld
        /// </summary>
        /// <param name="items"></param>
        /// <param name="requirements"></param>
        /// <returns></returns>
        public static bool CheckRequirement(this DeviceHWItem[] items, IEnumerable<DeviceHWItem> requirements)
        {
            foreach (var item in requirements)
            {
                if (!items.Contains(item))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
