/*
 * Exception for unexpected answers, built on SEException, whose constructors pass any given
 * message and inner exception to the base.
 */
using System;

namespace DRAVANOR.SerialIf
{
    public class UnexpectedAnswerException : SEException
    {
        public UnexpectedAnswerException()
        {
        }

        public UnexpectedAnswerException(string Message) : base(Message)
        {
        }

        public UnexpectedAnswerException(string Message, Exception InnerExcepetion)
            : base(Message, InnerExcepetion)
        {
        }

        /// <summary>
        /// Passes null as the message, keeping only the inner exception.
        /// </summary>
        public UnexpectedAnswerException(Exception InnerException) : base(null, InnerException)
        {
        }
    }
}
