/*
 * Declares an empty class; it has no members to call.
 */
namespace DRAVANOR.SerialIf.FTDI
{
    public class FTDI_HandleExtensions
    {
    }
}
