/*
 * Provides one shared log header built from the magic string "LTLG" and version 1.0.0.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class LTLIOHelper
    {
        public static readonly Header LTLHeader = new Header(MagicNumber.FromString("LTLG"), new Version((byte)1, (byte)0, (ushort)0));
    }
}
