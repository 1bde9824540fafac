#pragma warning disable IDE1006

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Specifies stop bits in RS485 interface.
    /// One, means 1-bit stop bit and
    /// Two, means 2-bit stop bit.
    /// </summary>
    public enum StopBits
    {
        /// <summary>
        /// The order of the members sets their integer values, from 0 upward; reordering changes
        /// any value that was stored or sent as a number.
        /// </summary>
        One,
        Two,
    }

    /// <summary>
    /// Specifies data bits in RS485 interface.
    /// Eight, means 8-bit protocol and
    /// Seven, means 7-bit protocol.
    /// </summary>
    public enum DataBits
    {
        /// <summary>
        /// Eight is declared first, so it is the default value 0.
        /// </summary>
        Eight,
        Seven
    }

    /// <summary>
    /// Specifies parity in RS485 interface.
    /// None, no parity
    /// Odd, odd parity
    /// Even, even parity
    /// Mark, mask parity
    /// Space, space parity
    /// </summary>
    public enum Parity
    {
        /// <summary>
        /// None has value 0 and is the default for an uninitialised field.
        /// </summary>
        None,
        Odd,
        Even,
        Mark,
        Space,
    }

    /// <summary>
    /// Specifies flow control in RS485 interface.
    /// None, no flow control
    /// RTS_CTS, RTS/CTS flow control
    /// DTR_DSR, DTR/DSR flow control
    /// XON_XOFF, XON/XOFF flow control
    /// </summary>
    public enum FlowControl
    {
        /// <summary>
        /// None is the default value 0.
        /// </summary>
        None,
        RTS_CTS,
        DTR_DSR,
        XON_XOFF
    }

    /// <summary>
    /// Specifies the clear to send (CTS) state in
    /// RS485 interface.
    /// </summary>
    public enum CTSState
    {
        /// <summary>
        /// Asserted is 0 and is the default.
        /// </summary>
        Asserted,
        Deasserted,
    }
}
