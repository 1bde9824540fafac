namespace DRAVANOR.GUI;

/// <summary>
/// View model for BoolConfigValue.
/// </summary>
public class BoolConfigViewModel : ViewModelBase
{

    /// <summary>
    /// The actual model that contains the information.
    /// </summary>
    public readonly BoolConfigValue Model;

    /// <summary>
    /// The name of the value.
    /// </summary>
    public string Name => Model.Name;

    /// <summary>
    /// The value of the bool.
    /// </summary>
    public bool Value
    {
        get => Model.Value;
        // Writes straight to the model and raises no property change, so bindings are not told of
        // the new value.
        set => Model.Value = value;
    }


    public BoolConfigViewModel(BoolConfigValue value)
    {
        Model = value;
    }
}
