/*
 * Wraps value descriptions for data binding: each ValueDescrViewModel builds a ValueViewModel from
 * its description's value and constant flag, and that view model edits the underlying IValue
 * through text. A sequence of wrappers is serialized by unwrapping it back to its descriptions.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Wrapper for ValueDescr.
    /// </summary>
    public class ValueDescrViewModel : ViewModelBase
    {
        public ValueDescr Descr { get; }
        public ValueViewModel ValueVM { get; }
        public string Name => Descr.Name;

        public ValueDescrViewModel(ValueDescr descr)
        {
            Descr = descr;
            ValueVM = new ValueViewModel(descr.Value, descr.Const);
        }
    }

    public static class ValueHelpers
    {
        public static byte[] ToBytes(this IEnumerable<ValueDescrViewModel> values)
        {
            // Unwraps each wrapper to its description and serializes those.
            return values.Select(v => v.Descr).ToBytes();
        }
    }

    public class ValueViewModel : ViewModelBase
    {
        public IValue ValueModel { get; }

        private string _value;

        public string Value
        {
            get => _value;
            set
            {
                // Constant values reject every assignment with an exception, even one equal to the
                // current text.
                if(Const)
                {
                    throw new InvalidOperationException("Fixed value can not be set");
                }

                // Text the model cannot parse is dropped, so the shown string keeps its old value
                // and no change is raised.
                if (ValueModel.TrySetFromString(value))
                {
                    SetProperty(ref _value, value);
                }                
            }
        }

        // Fixed value which should not be changed by user
        public bool Const { get; }

        public bool Editable => !Const;

        private bool _valid;
        public bool Valid 
        {
            get => _valid;
            private set => SetProperty(ref _valid, value);
        }

        public ValueViewModel(IValue value, bool @const)
        {
            ValueModel = value;
            // A null ToString result becomes an empty string, so Value never starts as null.
            _value = value.ToString() ?? string.Empty;
            Const = @const;
        }

    }
}
