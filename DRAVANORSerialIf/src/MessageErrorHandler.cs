#nullable enable
using DRAVANOR.SerialIf;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Turns a missing or error reply into the text used in logs and exceptions.
    /// </summary>
    public static class MessageErrorHandler
    {
        /// <summary>
        /// Retrieves the error text from the specified message.
        /// </summary>
        /// <param name="msg">The message to inspect for an error text. Can be <see langword="null"/>.</param>
        /// <returns>A <see cref="IString"/> containing the error text if the message is missing or an error is
        /// found; otherwise, an empty string.</returns>
        public static IString GetError(this Message? msg)
        {
            if (msg == null)
            {
                // A null message means no reply arrived, not an error from the device.
                return "NoResponse".ToFixedString();
            }
            if (msg.IsError)
            {
                // An unknown error code yields empty text instead of null.
                return Errors.GetErrorMessage(msg.ErrorCode) ?? FixedStringHelpers.Empty;
            }
            return FixedStringHelpers.Empty;
        }
    }
}
