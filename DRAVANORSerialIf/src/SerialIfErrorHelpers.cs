/*
 * Builds SerialIfErrorResponse objects from error Messages and SerialIfError values, keeping the
 * originating message when there is one. It also sorts errors into those that count as a failure
 * to receive. ToSerialIfError throws for a message that isn't an error.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf;

public static class SerialIfErrorHelpers
{
    public static SerialIfError ToSerialIfError(this Message msg)
    {
        if (!msg.IsError)
        {
            throw new ArgumentException("Message is not an error message");
        }
        return (SerialIfError)msg.ErrorCode;
    }

    public static SerialIfErrorResponse ToErrorResponse(this SerialIfError error)
    {
        return new SerialIfErrorResponse(error, null);
    }

    /// <summary>
    /// The response is built from result.Error alone, with no message attached.
    /// </summary>
    public static SerialIfErrorResponse ToErrorResponse(this Result<Message, SerialIfError> result)
    {
        return result.Error.ToErrorResponse();
    }

    public static SerialIfErrorResponse ToErrorResponse(this Message message)
    {
        return new SerialIfErrorResponse(message.ToSerialIfError(), message);
    }

    public static SerialIfErrorResponse ToErrorResponse(this Message message, SerialIfError error)
    {
        return new SerialIfErrorResponse(error, message);
    }

    /// <summary>
    /// True for exactly four errors: IfNoResponse, IfAborted, IfHalError and IfCongestion. Every
    /// other value, including the device codes, gives false.
    /// </summary>
    public static Boolean IsErrorFailedToReceive(this SerialIfError error)
    {
        return error switch
        {
            SerialIfError.IfNoResponse => true,
            SerialIfError.IfAborted => true,
            SerialIfError.IfHalError => true,
            SerialIfError.IfCongestion => true,
            _ => false,
        };
    }
}
