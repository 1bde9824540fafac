/*
 * Names unknown entries by hex ID, e.g. 5 gives "Undef[ID:0x05]".
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class UndefEntry
    {
        public static string Name(uint id)
        {
            return $"Undef[ID:0x{id:X2}]";
        }
    }
}
