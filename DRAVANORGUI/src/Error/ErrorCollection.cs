using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Collects the errors of a fixed set of error handlers; a change of any handler is raised as
    /// a change of all properties of the collection.
    /// </summary>
    public class ErrorCollection : IErrorCollection, IErrorSource
    {
        private readonly IErrorHandler[] _Handlers;

        public ErrorCollection(params IErrorHandler[] handlers)
        {
            _Handlers = handlers;
            foreach (IErrorHandler handler in _Handlers)
            {
                handler.PropertyChanged += Handler_PropertyChanged;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void Handler_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasError)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasNoError)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorTexts)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorLines)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorText)));
        }

        /// <summary>
        /// All handlers, with or without an error.
        /// </summary>
        public IEnumerable<IErrorHandler> Errors => _Handlers;

        public bool HasError => _Handlers.Any(h => h.HasError);
        public bool HasNoError => !HasError;

        /// <summary>
        /// The texts of the handlers that have an error.
        /// </summary>
        public IEnumerable<IString> ErrorTexts => _Handlers.Where(h => h.HasError).Select(h => h.Error);
        public string ErrorLines => string.Join(Environment.NewLine, ErrorTexts.Select(t => t.Value));
        public string ErrorText => string.Join(" ", ErrorTexts.Select(t => t.Value));
    }
}
