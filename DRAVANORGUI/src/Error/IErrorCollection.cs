using System.Collections.Generic;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Error collection interface.
    /// </summary>
    public interface IErrorCollection : IErrorBase
    {
        /// <summary>
        /// Gets the list of error handlers.
        /// </summary>
        IEnumerable<IErrorHandler> Errors { get; }

        /// <summary>
        /// Gets the list of all error handler errors.
        /// </summary>
        IEnumerable<IString> ErrorTexts { get; }

        /// <summary>
        /// Gets all error lines concatenated as a single string.
        /// </summary>
        string ErrorLines { get; }

        /// <summary>
        /// Gets all error texts concatenated as a single string.
        /// </summary>
        string ErrorText { get; }
    }
}
