/*
 * Lets a source announce, through an event without arguments, that command executability may have
 * changed.
 */
namespace DRAVANOR.GUI
{
    public delegate void CanExecuteChangeSourceEventHandler();

    public interface ICanExecuteChangedSource
    {
        public event CanExecuteChangeSourceEventHandler CanExecuteChanged;
    }
}
