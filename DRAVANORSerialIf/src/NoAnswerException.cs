/*
 * Parameterless exception deriving from UnexpectedAnswerException, carrying no extra data.
 */
namespace DRAVANOR.SerialIf;

public class NoAnswerException : UnexpectedAnswerException
{
    public NoAnswerException()
    {
    }
}
