/*
 * Exception holding an error Message; its text is the code as eight hex digits plus
 * MessageErrorHandler's description.
 */
namespace DRAVANOR.SerialIf;

public class UnexpectedErrorException : UnexpectedAnswerException
{
    public Message ErrMsg { get; }
    public UnexpectedErrorException(Message errMsg) : base($"0x{errMsg.ErrorCode:X8}:{MessageErrorHandler.GetError(errMsg)}")
    {
        ErrMsg = errMsg;
    }
}
