using System.Collections.Generic;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Error source interface.
    /// </summary>
    public interface IErrorSource
    {
        /// <summary>
        /// Gets the list of error handlers.
        /// </summary>
        IEnumerable<IErrorHandler> Errors { get; }
    }
}
