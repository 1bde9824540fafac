using System;
using System.Collections.Generic;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// All values of <typeparamref name="TEnum"/> in declaration order, as the item list of a
    /// combo box.
    /// </summary>
    public class EnumListItemCollection<TEnum> : List<TEnum> where TEnum : struct, Enum
    {
        public EnumListItemCollection() : base(Enum.GetValues<TEnum>())
        {
        }
    }
}
