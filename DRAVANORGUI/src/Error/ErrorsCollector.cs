/*
 * Joins error collections into one and computes each property fresh from the inner collections in
 * their given order. Each change an inner collection raises is raised again under the same
 * property name, with this collector as the sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Joins several error collections into one; a change of any of them is raised as a change of
    /// all properties.
    /// </summary>
    public class ErrorsCollector : IErrorCollection
    {
        private readonly IErrorCollection[] _Collections;

        public ErrorsCollector(params IErrorCollection[] collections)
        {
            _Collections = collections;
            foreach (IErrorCollection collection in _Collections)
            {
                collection.PropertyChanged += Collection_PropertyChanged;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The name is passed on unchanged; each property here is built from the inner property of
        /// the same name, so a binding to that name here refreshes.
        /// </summary>
        private void Collection_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
        }

        public IEnumerable<IErrorHandler> Errors => _Collections.SelectMany(c => c.Errors);

        public bool HasError => _Collections.Any(c => c.HasError);
        public bool HasNoError => !HasError;

        public IEnumerable<IString> ErrorTexts => _Collections.SelectMany(c => c.ErrorTexts);
        public string ErrorLines => string.Join(Environment.NewLine, ErrorTexts.Select(t => t.Value));
        public string ErrorText => string.Join(" ", ErrorTexts.Select(t => t.Value));
    }
}
