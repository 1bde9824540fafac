/*
 * Bundles an error with a message that may be null; HasMessage tells which.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf
{
    public record SerialIfErrorResponse(SerialIfError Error, Message Message)
    {
        [MemberNotNullWhen(true, nameof(Message))]
        public bool HasMessage => Message is not null;
    }
}
