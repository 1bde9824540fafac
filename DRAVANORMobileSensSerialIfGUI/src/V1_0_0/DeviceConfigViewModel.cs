using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Edits the device corrections in place on the DeviceConfig it was given; text that is not a
    /// ushort is dropped and the model keeps its value.
    /// </summary>
    public class DeviceConfigViewModel : ViewModelBase
    {
        private readonly DeviceConfig Model;

        public DeviceConfigViewModel(DeviceConfig model)
        {
            Model = model;
        }

        public string GainCorr
        {
            get => Model.GainCorr.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.GainCorr = v, () => Model.GainCorr, val);
                }
            }
        }

        public string OffsetCorr
        {
            get => Model.OffsetCorr.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.OffsetCorr = v, () => Model.OffsetCorr, val);
                }
            }
        }
    }
}
