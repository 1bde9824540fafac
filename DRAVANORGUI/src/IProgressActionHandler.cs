/*
 * Extends a counting action with a total and a completion percentage.
 */
namespace DRAVANOR.GUI
{
    public interface IProgressActionHandler : ICountActionHandler, IProgressEventAction
    {
        uint Total { get; }
        double Percent { get; }
    }
}
