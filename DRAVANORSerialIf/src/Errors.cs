/*
 * Turns error codes into fixed-string texts and into failed Result values, and turns a
 * request/response Message pair into a typed Result. Device codes 0x00 to 0x0A have one table.
 * SerialIfError values whose int form is non-negative go through that same table, while negative
 * ones are matched by name against the interface and port texts below. The message-based helpers
 * read a message's error code only after checking IsError. ToResult checks a response for an error
 * before it checks that the response answers the request, and only then converts it.
 */
using System;

namespace DRAVANOR.SerialIf;

public static class Errors
{
    /// <summary>
    /// Consecutive codes 0x00 to 0x0A, eleven in all; they are the only ids that
    /// GetErrorMessage(UInt32) maps to a non-empty text.
    /// </summary>
    public const UInt32 InvalidMsg = 0x00;
    public const UInt32 CRCMismatch = 0x01;
    public const UInt32 ReqIDMismatch = 0x02;
    public const UInt32 PlSizeMismatch = 0x03;
    public const UInt32 InvalidReq = 0x04;
    public const UInt32 NotImplemented = 0x05;
    public const UInt32 Failed = 0x06;
    public const UInt32 InvalidPayload = 0x07;
    public const UInt32 InvalidMode = 0x08;
    public const UInt32 Closed = 0x09;
    public const UInt32 AuthFailed = 0x0A;

    /// <summary>
    /// Texts for the codes above, paired one to one by name.
    /// </summary>
    public const String InvalidMsgDescr = "Invalid Message";
    public const String CRCMismatchDescr = "CRC Mismatch";
    public const String ReqIDMismatchDescr = "ReqID Mismatch";
    public const String PlSizeMismatchDescr = "PayloadSize Mismatch";
    public const String InvalidReqDescr = "Invalid Request";
    public const String NotImplementedDescr = "Not Implemented";
    public const String FailedDescr = "Failed";
    public const String InvalidPayloadDescr = "Invalid Payload";
    public const String InvalidModeDescr = "Invalid Device Mode";
    public const String ClosedDescr = "Device Mode Closed";
    public const String AuthFailedDescr = "Auth Failed";

    /// <summary>
    /// Texts for the SerialIfError members listed in the negative branch of
    /// GetErrorMessage(SerialIfError).
    /// </summary>
    public const String IfNoResponseDescr = "If:No Response";
    public const String IfInvalidResponseDescr = "If:Invalid Response";
    public const String IfClosedDescr = "If: Close";
    public const String IfFailedSendDescr = "If: Failed to send";
    public const String IfInvalidRequestParamertersDescr = "If: Invalid Parameters";
    public const String IfRequestPayloadToLargeDescr = "If: Payload to Large";
    public const String IfAbortedDescr = "If: Aborted";
    public const String IfFailedDescr = "If: Failed";
    public const String IfAccessFailedDescr = "If: Access Failed";
    public const String IfHalErrorDescr = "If: HAL Error";
    public const String IfCongestionDescr = "If: Message Congestion";
    public const String IfInvalidVersionDescr = "If: Invalid Version";
    public const String IfInvalidProtoDescr = "If: Invalid Protocol";
    public const String DisconnectedDescr = "Disconnected";
    public const String PortInUseDescr = "Port in use";
    public const String NotAvailableDescr = "Not available";
    public const String NoDeviceDescr = "No device";
    public const String NotOpenDescr = "Not open";
    public const String FileNotFoundDescr = "File not found";
    public const String DeviceExportErrorWrongModeDescr = "Export: wrong device mode";
    public const String WrongSByteOrderDescr = "Wrong byte order";
    public const String RemoteTimeoutDescr = "Device timeout";
    public const String NoPermissionDescr = "No permission";
    public const String NoDataDescr = "No data";
    public const String InvalidValueDescr = "Invalid value";
    public const String InvalidArgumentDescr = "Invalid argument";
    public const String ErrorExDescr = "Exception";

    /// <summary>
    /// Maps a device error code to its text. Any code above AuthFailed (0x0A) gives an empty text.
    /// </summary>
    public static IString GetErrorMessage(UInt32 id)
    {
        // Matched against the const values above, so changing a const's number changes which id
        // maps to its text.
        return id switch
        {
            InvalidMsg => FixedStringHelpers.ToFixedString(InvalidMsgDescr),
            CRCMismatch => FixedStringHelpers.ToFixedString(CRCMismatchDescr),
            ReqIDMismatch => FixedStringHelpers.ToFixedString(ReqIDMismatchDescr),
            PlSizeMismatch => FixedStringHelpers.ToFixedString(PlSizeMismatchDescr),
            InvalidReq => FixedStringHelpers.ToFixedString(InvalidReqDescr),
            NotImplemented => FixedStringHelpers.ToFixedString(NotImplementedDescr),
            Failed => FixedStringHelpers.ToFixedString(FailedDescr),
            InvalidPayload => FixedStringHelpers.ToFixedString(InvalidPayloadDescr),
            InvalidMode => FixedStringHelpers.ToFixedString(InvalidModeDescr),
            Closed => FixedStringHelpers.ToFixedString(ClosedDescr),
            AuthFailed => FixedStringHelpers.ToFixedString(AuthFailedDescr),
            _ => FixedStringHelpers.Empty,
        };
    }

    /// <summary>
    /// Always yields a failed result, even when the looked-up text is empty.
    /// </summary>
    public static Result<IString> GetResult(this SerialIfError error)
    {
        return Result<IString>.FromError(GetErrorMessage(error));
    }

    /// <summary>
    /// Typed variant of the same: the result is a failed Result&lt;T, IString&gt;, and no T value
    /// is produced.
    /// </summary>
    public static Result<T, IString> GetResult<T>(this SerialIfError error)
    {
        return Result<T, IString>.FromError(GetErrorMessage(error));
    }

    public static IString GetErrorMessage(this SerialIfError error)
    {
        // A value whose int form is 3 goes to the code table and gives "PayloadSize Mismatch". A
        // value of 11 also lands there and gives the empty text, because the named switch below is
        // reached only for negative values.
        if ((int)error >= 0)
        {
            return GetErrorMessage((UInt32)error);
        }

        // A negative value not named here throws ArgumentException rather than returning an empty
        // text.
        return error switch
        {
            SerialIfError.IfNoResponse => FixedStringHelpers.ToFixedString(IfNoResponseDescr),
            SerialIfError.IfInvalidResponse => FixedStringHelpers.ToFixedString(IfInvalidResponseDescr),
            SerialIfError.IfClosed => FixedStringHelpers.ToFixedString(IfClosedDescr),
            SerialIfError.IfFailedSend => FixedStringHelpers.ToFixedString(IfFailedSendDescr),
            SerialIfError.IfInvalidRequestParamerters => FixedStringHelpers.ToFixedString(IfInvalidRequestParamertersDescr),
            SerialIfError.IfRequestPayloadToLarge => FixedStringHelpers.ToFixedString(IfRequestPayloadToLargeDescr),
            SerialIfError.IfAborted => FixedStringHelpers.ToFixedString(IfAbortedDescr),
            SerialIfError.IfFailed => FixedStringHelpers.ToFixedString(IfFailedDescr),
            SerialIfError.IfAccessFailed => FixedStringHelpers.ToFixedString(IfAccessFailedDescr),
            SerialIfError.IfHalError => FixedStringHelpers.ToFixedString(IfHalErrorDescr),
            SerialIfError.IfCongestion => FixedStringHelpers.ToFixedString(IfCongestionDescr),
            SerialIfError.IfInvalidVersion => FixedStringHelpers.ToFixedString(IfInvalidVersionDescr),
            SerialIfError.IfInvalidProto => FixedStringHelpers.ToFixedString(IfInvalidProtoDescr),
            SerialIfError.Disconnected => FixedStringHelpers.ToFixedString(DisconnectedDescr),
            SerialIfError.PortInUse => FixedStringHelpers.ToFixedString(PortInUseDescr),
            SerialIfError.NotAvailable => FixedStringHelpers.ToFixedString(NotAvailableDescr),
            SerialIfError.NoDevice => FixedStringHelpers.ToFixedString(NoDeviceDescr),
            SerialIfError.NotOpen => FixedStringHelpers.ToFixedString(NotOpenDescr),
            SerialIfError.FileNotFound => FixedStringHelpers.ToFixedString(FileNotFoundDescr),
            SerialIfError.DeviceExportErrorWrongMode => FixedStringHelpers.ToFixedString(DeviceExportErrorWrongModeDescr),
            SerialIfError.WrongSByteOrder => FixedStringHelpers.ToFixedString(WrongSByteOrderDescr),
            SerialIfError.RemoteTimeout => FixedStringHelpers.ToFixedString(RemoteTimeoutDescr),
            SerialIfError.NoPermission => FixedStringHelpers.ToFixedString(NoPermissionDescr),
            SerialIfError.NoData => FixedStringHelpers.ToFixedString(NoDataDescr),
            SerialIfError.InvalidValue => FixedStringHelpers.ToFixedString(InvalidValueDescr),
            SerialIfError.InvalidArgument => FixedStringHelpers.ToFixedString(InvalidArgumentDescr),
            SerialIfError.ErrorEx => FixedStringHelpers.ToFixedString(ErrorExDescr),
            _ => throw new ArgumentException("Invalid SerialIfError", nameof(error)),
        };
    }

    /// <summary>
    /// Throws on a success result, so callers must check IsError first; the same holds for the two
    /// overloads that follow.
    /// </summary>
    public static IString GetErrorMessage(this Result<SerialIfError> result)
    {
        if (!result.IsError)
        {
            throw new ArgumentException("Result is no error");
        }
        return result.Error.GetErrorMessage();
    }

    public static IString GetErrorMessage<T>(this Result<T, SerialIfError> result)
    {
        if (!result.IsError)
        {
            throw new ArgumentException("Result is no error");
        }
        return result.Error.GetErrorMessage();
    }

    /// <summary>
    /// Like GetErrorMessage&lt;T&gt;, but wraps the text as a failed Result&lt;IString&gt; and
    /// drops T.
    /// </summary>
    public static Result<IString> GetErrorResult<T>(this Result<T, SerialIfError> result)
    {
        if (!result.IsError)
        {
            throw new ArgumentException("Result is no error");
        }
        return Result<IString>.FromError(result.Error.GetErrorMessage());
    }

    /// <summary>
    /// The cast keeps any numeric ErrorCode, whether or not the enum names it; a non-error message
    /// throws instead.
    /// </summary>
    public static SerialIfError GetSerialIfError(this Message message)
    {
        if (!message.IsError)
        {
            throw new ArgumentException("Message is not an error", nameof(message));
        }
        return (SerialIfError)message.ErrorCode;
    }

    /// <summary>
    /// True means an error is present: a null message is reported as IfNoResponse, and an error
    /// message as its own code. False means a normal message. In that case error is set to
    /// InvalidMsg only so the out value is assigned, and the attributes tell the compiler that
    /// message is non-null.
    /// </summary>
    public static Boolean TryGetSerialIfError([System.Diagnostics.CodeAnalysis.NotNullWhen(false)] this Message? message, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out SerialIfError error)
    {
        if (message == null)
        {
            error = SerialIfError.IfNoResponse;
            return true;
        }

        if (!message.IsError)
        {
            error = SerialIfError.InvalidMsg;
            return false;
        }

        error = (SerialIfError)message.ErrorCode;
        return true;
    }

    public static Result<IString> ToStringResult(this Result<SerialIfError> error)
    {
        // On error the text comes from the Result<SerialIfError> overload of GetErrorMessage,
        // which reads the stored error again; the lambda's err is not used.
        return error.Match(() => Result<IString>.Ok,
            err => Result<IString>.FromError(GetErrorMessage(error)));
    }

    /// <summary>
    /// The checks run in a fixed order: a null or error response returns its error before IsAnswer
    /// is tried. So convert only ever sees a non-error response that answers request.
    /// </summary>
    public static Result<T, SerialIfError> ToResult<T>(this Message request, Message response, Func<Message, T> convert)
    {

        if (TryGetSerialIfError(response, out var err))
        {
            return new Result<T, SerialIfError>(err);
        }
        if (request.IsAnswer(response))
        {
            return new Result<T, SerialIfError>(convert(response));
        }
        // A non-error response that does not answer request becomes IfInvalidResponse through the
        // implicit conversion to Result.
        return SerialIfError.IfInvalidResponse;
    }

    /// <summary>
    /// Same order of checks, but convert returns a Result itself and can report its own
    /// SerialIfError.
    /// </summary>
    public static Result<T, SerialIfError> ToResult<T>(this Message request, Message response, Func<Message, Result<T, SerialIfError>> convert)
    {

        if (TryGetSerialIfError(response, out var err))
        {
            return new Result<T, SerialIfError>(err);
        }
        if (request.IsAnswer(response))
        {
            return convert(response);
        }
        return SerialIfError.IfInvalidResponse;
    }

    /// <summary>
    /// Hands convert a reader over the response payload and forwards to the Func&lt;Message, T&gt;
    /// overload, so the same error and IsAnswer checks apply.
    /// </summary>
    public static Result<T, SerialIfError> ToResult<T>(this Message request, Message response, Func<System.IO.BinaryReader, T> convert)
    {
        return request.ToResult(response, (Message msg) => convert(msg.GetPayloadReader()));
    }
}
