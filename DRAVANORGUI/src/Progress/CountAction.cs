using DRAVANOR.GUI;
using System;
using System.Threading;

namespace DRAVANOR.Progress
{
    /// <summary>
    /// A step that counts (bytes, items): each <see cref="Report"/> adds to <see cref="Current"/>.
    /// </summary>
    public class CountAction : EventAction, ICountActionHandler, ICountAction
    {
        private int _Current;

        /// <param name="unit">Unit shown after the count; null for none.</param>
        public CountAction(IString name, IString? unit) : base(name)
        {
            Unit = unit!;
        }

        public IString Unit { get; }

        public uint Current => (uint)Volatile.Read(ref _Current);

        public Func<uint, IString>? Convert { get; set; }

        public void Report(uint value)
        {
            Interlocked.Add(ref _Current, (int)value);
            OnActionUpdated(false);
        }

        public override void Restart()
        {
            Interlocked.Exchange(ref _Current, 0);
            base.Restart();
        }
    }
}
