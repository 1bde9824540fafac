using DRAVANOR.GUI;
using System;

namespace DRAVANOR.Progress
{
    /// <summary>
    /// A counting step whose total is known; a total of 0 means not known (yet).
    /// </summary>
    public class ProgressAction : CountAction, IProgressActionHandler, IProgressAction
    {
        private uint _Total;

        public ProgressAction(IString name, IString? unit, uint total) : base(name, unit)
        {
            _Total = total;
        }

        public uint Total
        {
            get => _Total;
            set
            {
                _Total = value;
                OnActionUpdated(false);
            }
        }

        /// <summary>
        /// Done part between 0.0 and 1.0 (0 while the total is not known).
        /// </summary>
        public double Percent => Total == 0 ? 0.0 : Math.Min(1.0, (double)Current / Total);

        public Func<uint, IString>? ConvertTotal { get; set; }
    }
}
