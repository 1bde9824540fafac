using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Error collection that never holds an error (default of a step without checks).
    /// </summary>
    public sealed class ErrorCollectionNever : IErrorCollection
    {
        public static ErrorCollectionNever Instance { get; } = new ErrorCollectionNever();

        private ErrorCollectionNever() { }

        /// <summary>
        /// Nothing ever changes, so the event is never raised.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged { add { } remove { } }

        public bool HasError => false;
        public bool HasNoError => true;
        public IEnumerable<IErrorHandler> Errors => Enumerable.Empty<IErrorHandler>();
        public IEnumerable<IString> ErrorTexts => Enumerable.Empty<IString>();
        public string ErrorLines => string.Empty;
        public string ErrorText => string.Empty;
    }
}
