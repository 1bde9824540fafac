namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Represents an event color with an other color meaning to the given ID.
    /// </summary>
    /// <param name="ID">
    /// For a given ID. Ex: A point Value = "1" means A = red, can be given through the constructor
    /// </param>
    /// <param name="Color">
    /// Color replacing the old one for the given string.
    /// </param>
    public record EventColor(string ID, System.Windows.Media.Color Color);
    
}
