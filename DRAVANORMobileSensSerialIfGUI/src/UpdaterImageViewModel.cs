/*
 * Wraps an UpdaterImage for display in the firmware dialog. It exposes text properties for binding
 * and a firmware-info view model built once in the constructor.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.GUI.Device;
using DRAVANOR.MobileSens.SerialIf.Application;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// View Model vor <see cref="UpdaterImage"/>
    /// </summary>
    public class UpdaterImageViewModel : ViewModelBase
    {
        /// <summary>Source Image</summary>
        public UpdaterImage Image { get; }

        /// <summary>
        /// Create <see cref="UpdaterImageViewModel"/>.
        /// </summary>
        /// <param name="image">source image</param>
        public UpdaterImageViewModel(UpdaterImage image)
        {
            Image = image;
            // Created once here; the string properties below are recomputed on every read.
            Info = new FirmwareInfoViewModel(image.Info.FirmwareInfo);
        }

        /// <summary>
        /// For example, Device "A", Type name "B" and Name "C" give "[A:B]C".
        /// </summary>
        public string       Title   => $"[{Device}:{Type}]{Name}";
        public string       Device  => Image.Device;
        public string       Name    => Image.Name;
        public string       Brand   => Image.Brand.Name;
        public string       Type    => FirmwareTypeHelpers.GetName(Image.Type);
        public string       Version => Image.Version.ToString();
        /// <summary>
        /// Uppercase hexadecimal without a prefix, for example a size of 4096 gives "1000".
        /// </summary>
        public string       Size    => Image.Size.ToString("X");

        /// <summary>Firmware Infos</summary>
        public virtual FirmwareInfoViewModel Info { get; }
    }
}
