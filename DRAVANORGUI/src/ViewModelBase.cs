using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Base of all view models: raises property changes for bindings and, as an
    /// <see cref="ICanExecuteChangedSource"/>, tells the commands built with it to requery.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, ICanExecuteChangedSource
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public event CanExecuteChangeSourceEventHandler? CanExecuteChanged;

        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Without names all properties are announced (empty property name).
        /// </summary>
        protected void OnPropertiesChanged(params string[] names)
        {
            if (names.Length == 0)
            {
                OnPropertyChanged(string.Empty);
                return;
            }
            foreach (string name in names)
            {
                OnPropertyChanged(name);
            }
        }

        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke();
        }

        /// <summary>
        /// Sets the field and raises the change; false (and no event) when the value is equal.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        /// <summary>
        /// As above; onChanged runs after the change was raised, only when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string? name = null)
        {
            if (!SetProperty(ref field, value, name))
            {
                return false;
            }
            onChanged();
            return true;
        }

        /// <summary>
        /// For a value held by a model: compares with getter(), writes through setter.
        /// </summary>
        protected bool SetProperty<T>(Action<T> setter, Func<T> getter, T value, [CallerMemberName] string? name = null)
        {
            if (EqualityComparer<T>.Default.Equals(getter(), value))
            {
                return false;
            }
            setter(value);
            OnPropertyChanged(name);
            return true;
        }

        /// <summary>
        /// SetProperty that also raises <see cref="CanExecuteChanged"/> on a change.
        /// </summary>
        protected bool SetExecuteProperty<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            if (!SetProperty(ref field, value, name))
            {
                return false;
            }
            OnCanExecuteChanged();
            return true;
        }

        protected bool SetExecuteProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string? name = null)
        {
            if (!SetExecuteProperty(ref field, value, name))
            {
                return false;
            }
            onChanged();
            return true;
        }
    }

    /// <summary>
    /// View model that wraps a model object.
    /// </summary>
    public abstract class ViewModelBase<T> : ViewModelBase
    {
        protected ViewModelBase(T model)
        {
            Model = model;
        }

        public T Model { get; }
    }
}
