using System;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// The class of observable properties and their handler used in the <see cref="Step"/>.
    /// </summary>
    /// <param name="Name">The name of the observable property.</param>
    /// <param name="Action">The action the observable properties makes with itself.</param>
    public record ObservablePropertyHandler(string Name, Action Action);
}
