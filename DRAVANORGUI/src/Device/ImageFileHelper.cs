namespace DRAVANOR.GUI.Device
{
    /// <summary>
    /// Image file helper class.
    /// </summary>
    public static class ImageFileHelper
    {
        /// <summary>
        /// Binary image file filter.
        /// </summary>
        public const string BinFileFileDialogFilter = "Bin Image(*.bin)|*.bin";

        /// <summary>
        /// Hex image file filter.
        /// </summary>
        public const string HexFileFileDialogFilter = "Hex Image(*.hex)|*.hex";

        /// <summary>
        /// DRAVANOR Hex image file filter.
        /// </summary>
        public const string DravanorHexFileFileDialogFilter = "DravanorHex Image(*.seex)|*.seex";

        /// <summary>
        /// Image files filter.
        /// </summary>
        public const string ImageFilesDialogFilter = "Image File(*.hex;*.seex)|*.hex;*.seex";
    }
}
