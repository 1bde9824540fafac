/*
 * Handler signature for announcing added sub-actions, passed as event actions.
 */
using System.Collections.Generic;

namespace DRAVANOR.GUI
{
    public delegate void SubActionsAdded(IEnumerable<IEventAction> actions);

}
