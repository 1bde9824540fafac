namespace DRAVANOR;

/// <summary>
/// A named on/off setting.
/// </summary>
public class BoolConfigValue
{
    public string Name { get; }
    public bool Value { get; set; }

    public BoolConfigValue(string name, bool value = false)
    {
        Name = name;
        Value = value;
    }
}
