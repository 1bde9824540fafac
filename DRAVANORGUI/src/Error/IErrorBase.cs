using System.ComponentModel;

namespace DRAVANOR.GUI.Error
{
    /// <summary>
    /// Common error interface.
    /// </summary>
    /// <remarks>
    /// This interface extends <see cref="INotifyPropertyChanged"/>. All properties
    /// must fire their respective <see cref="INotifyPropertyChanged.PropertyChanged"/>
    /// event when changing it's value.
    /// </remarks>
    public interface IErrorBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the flag whether an error is present.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Gets the flag whether no error is present.
        /// </summary>
        bool HasNoError { get; }
    }
}
