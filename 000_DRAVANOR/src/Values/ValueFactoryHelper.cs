using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace DRAVANOR;

/// <summary>
/// The value types offered for editing.
/// </summary>
public static class ValueFactoryHelper
{
    public static IEnumerable<IValueFactory> Factories { get; } = new IValueFactory[]
    {
        new NumberValueFactory<byte>("UInt8"),
        new NumberValueFactory<sbyte>("Int8"),
        new NumberValueFactory<ushort>("UInt16"),
        new NumberValueFactory<short>("Int16"),
        new NumberValueFactory<uint>("UInt32"),
        new NumberValueFactory<int>("Int32"),
        new NumberValueFactory<float>("Float32"),
        new StringValueFactory("String(UTF8)"),
    };

    private sealed class NumberValueFactory<T>(string descr) : IValueFactory
        where T : unmanaged, IParsable<T>
    {
        public string Descr { get; } = descr;
        public IValue Create() => new NumberValue<T>();
    }

    private sealed class StringValueFactory(string descr) : IValueFactory
    {
        public string Descr { get; } = descr;
        public IValue Create() => new StringValue();
    }

    private sealed class NumberValue<T> : IValue where T : unmanaged, IParsable<T>
    {
        private T _value;

        public bool TrySetFromString(string text)
        {
            if (!T.TryParse(text, CultureInfo.InvariantCulture, out T v))
            {
                return false;
            }
            _value = v;
            return true;
        }

        public byte[] ToBytes()
        {
            byte[] bytes = MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref _value, 1)).ToArray();
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public override string ToString() => Convert.ToString(_value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Text written as UTF-8 followed by a terminating zero.
    /// </summary>
    private sealed class StringValue : IValue
    {
        private string _value = string.Empty;

        public bool TrySetFromString(string text)
        {
            _value = text;
            return true;
        }

        public byte[] ToBytes() => Encoding.UTF8.GetBytes(_value + "\0");

        public override string ToString() => _value;
    }
}
