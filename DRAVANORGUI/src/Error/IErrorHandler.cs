namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Error handler interface.
    /// </summary>
    public interface IErrorHandler : IErrorBase
    {
        /// <summary>
        /// Gets the error object.
        /// </summary>
        IString Error { get; }
    }
}
