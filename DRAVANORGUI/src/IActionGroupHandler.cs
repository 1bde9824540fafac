/*
 * Describes an action made of sub-actions, giving their count, the current one and its number, and
 * an event for added ones.
 */
using System.Collections.Generic;

namespace DRAVANOR.GUI
{
    public interface IActionGroupHandler :
        IActionHandler,
        IEventActionGroup
    {
        uint NumActions { get; }
        uint CurrentActionNum { get; }
        IEnumerable<IActionHandler> Actions { get; }
        IActionHandler CurrentAction { get; }
        event SubActionsAdded SubActionsAddedEv;
    }
}
