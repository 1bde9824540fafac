namespace DRAVANOR;

/// <summary>
/// The value types offered for editing.
/// </summary>
public static class ValueFactoryHelper
{
    public static IEnumerable<IValueFactory> Factories { get; } = new IValueFactory[]
    {
        new ValueFactory("UInt8"),
        new ValueFactory("Int8"),
        new ValueFactory("UInt16"),
        new ValueFactory("Int16"),
        new ValueFactory("UInt32"),
        new ValueFactory("Int32"),
        new ValueFactory("Float32"),
        new ValueFactory("String(UTF8)"),
    };

    private sealed class ValueFactory(string descr) : IValueFactory
    {
        public string Descr { get; } = descr;
    }
}
