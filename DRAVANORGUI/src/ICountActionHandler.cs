/*
 * Adds a unit and a current count to an action handler.
 */
namespace DRAVANOR.GUI
{
    public interface ICountActionHandler : IActionHandler, ICountEventAction
    {
        IString Unit { get; }
        uint Current { get; }
    }
}
