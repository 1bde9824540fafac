using System;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Holds the check of one value: writing <see cref="Value"/> stores it through the
    /// setter and runs the verification, whose error text is then <see cref="Error"/>.
    /// </summary>
    public class ErrorHandlerViewModel<T> : ViewModelBase, IErrorHandler
    {
        private readonly Func<T> _Getter;
        private readonly Action<T> _Setter;
        private readonly Func<Result<IString>> _Verify;

        /// <summary>
        /// The value is verified at once, so a start value that is not valid shows its error.
        /// </summary>
        public ErrorHandlerViewModel(Func<T> getter, Action<T> setter, Func<Result<IString>> verify)
        {
            _Getter = getter;
            _Setter = setter;
            _Verify = verify;
            Validate();
        }

        public T Value
        {
            get => _Getter();
            set
            {
                _Setter(value);
                OnPropertyChanged();
                Validate();
            }
        }

        private IString? _Error;
        /// <summary>
        /// The text of the last verification; empty when the value is valid.
        /// </summary>
        public IString Error => _Error ?? FixedStringHelpers.Empty;

        public bool HasError => _Error is not null;
        public bool HasNoError => _Error is null;

        /// <summary>
        /// Runs the verification again, e.g. after a value it depends on changed.
        /// </summary>
        public void Validate()
        {
            Result<IString> result = _Verify();
            _Error = result.IsError ? result.Error : null;
            OnPropertiesChanged(nameof(Error), nameof(HasError), nameof(HasNoError));
        }
    }
}
