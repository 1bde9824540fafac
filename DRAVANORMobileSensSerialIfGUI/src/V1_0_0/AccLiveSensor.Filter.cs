using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public partial class AccLiveSensor
    {
        /// <summary>
        /// True while a high-pass filter is set up for the incoming samples.
        /// </summary>
        [MemberNotNullWhen(true, nameof(HPF))]
        private bool HasHPF => HPF != null;
    }
}
