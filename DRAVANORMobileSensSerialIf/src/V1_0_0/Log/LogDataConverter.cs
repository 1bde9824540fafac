/*
 * Pairs a log converter with delegates mapping UInt16 and Byte keys to handles, and LogValueDescr
 * values to headers.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0.Log 
{
    public record LogDataConverter(
        LogConverter converter,
        Func<UInt16, Device.UInt32Handle> EntryHandle,
        Func<Byte, Device.UInt32Handle> ValueHandle,
        Func<LogValueDescr, Device.LogHeader> LogHeader);
}
