/*
 * Wraps a RampConfig for data binding and exposes its three numeric fields as text. Each setter
 * parses the text and passes only a parsed value to SetProperty, along with a model setter and
 * getter. Text that fails to parse leaves the model untouched.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RampConfigViewModel : ViewModelBase
    {
        private readonly RampConfig Model;

        public RampConfigViewModel(RampConfig model)
        {
            this.Model = model;
        }

        public string TickMS
        {
            get => Model.TickMS.ToString();
            set { 
                // TickMS accepts the full uint range, while IncVal and MaxVal accept at most
                // 65535. So "70000" is kept here but ignored by the other two.
                if (uint.TryParse(value,out uint val))
                {
                    SetProperty(v => Model.TickMS = v,()=>Model.TickMS, val);
                }
            }
        }

        public string IncVal
        {
            get => Model.IncVal.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.IncVal = v, () => Model.IncVal, val);
                }
            }
        }

        public string MaxVal
        {
            get => Model.MaxVal.ToString();
            set
            {
                if (ushort.TryParse(value, out ushort val))
                {
                    SetProperty(v => Model.MaxVal = v, () => Model.MaxVal, val);
                }
            }
        }
    }
}
