/*
 * Extension shortcuts for the shared message logger; disabling detaches whichever protocol is
 * logged, not necessarily proto.
 */
namespace DRAVANOR.SerialIf;

public static class MessageLogHelper
{
    public static void LogEnable(this SerialIfProtocol proto)
    {
        MessageLogger.LogEnable(proto);
    }

    public static void LogDisable(this SerialIfProtocol proto)
    {
        MessageLogger.LogDisable();
    }
}
