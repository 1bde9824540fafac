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
    }

    private sealed class StringValueFactory(string descr) : IValueFactory
    {
        public string Descr { get; } = descr;
    }
}
