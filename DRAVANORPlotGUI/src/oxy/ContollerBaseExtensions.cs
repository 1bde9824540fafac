using OxyPlot;
using System.Linq;
using OxyColors = OxyPlot.OxyColors;
using LineSeries = OxyPlot.Series.LineSeries;
using System;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing extension methods for <see cref="OxyPlot.ControllerBase"/> that are not provided by the library OxyPlot.
  /// </summary>
  public static class ContollerBaseExtensions
  {
    /// <summary>
    /// Searches for <paramref name="gesture"/> in <paramref name="controller"/>'s binding collection,
    /// and returns this bindings <see cref="InputCommandBinding"/>.
    /// </summary>
    /// <typeparam name="T">Type of gesture.</typeparam>
    /// <param name="controller">Controller to check for gesture.</param>
    /// <param name="gesture">Gesture to check for.</param>
    /// <returns>Input binding, regardless of correct type. Trowns if non is found.</returns>
    /// <exception cref="InvalidOperationException">thrown if no input binding is found.</exception>
    public static InputCommandBinding GetBinding<T>(this PlotController controller, T gesture)
     where T : OxyInputGesture
    {
      // First throws InvalidOperationException when the gesture is unbound; matching relies on
      // gesture Equals, i.e. same button and modifiers.
      return controller.InputCommandBindings.First(binding => binding.Gesture.Equals(gesture));
    }
    /// <summary>
    /// Searches for the left click binding with not modifier, that is if <paramref name="controller"/> contains the bindings.
    /// </summary>
    /// <param name="controller">Controller to check for gesture.</param>
    /// <returns>Cast mouseclick command.</returns>
    /// <exception cref="InvalidCastException">thrown if the input binding is of wrong type.</exception>
    public static IViewCommand<OxyMouseDownEventArgs> GetBoundMouseDownCommand(this PlotController controller)
    {
      // The cast throws when the bound command is not a mouse-down command.
      return (IViewCommand<OxyMouseDownEventArgs>)controller.GetBinding(new OxyMouseDownGesture(OxyMouseButton.Left, OxyModifierKeys.None)).Command;
    }
    /// <summary>
    /// Manipulating the plotted curves is only done once, where the subsequent mouse operation is the typical left mouse action.
    /// This avoids oftenly undesired curves modification.
    /// </summary>
    /// <param name="controller">Controller to bind the gesture within.</param>
    /// <param name="manipulator">Manipulator to add once and then fallback on <paramref name="gesture"/>.</param>
    /// <param name="gesture">Gesture to bind <paramref name="manipulator"/> to.</param>
    public static void MouseManipulateOnce(this PlotController controller, ManipulatorBase<OxyMouseEventArgs> manipulator,OxyMouseDownGesture gesture)
    {
      // The current binding is captured before rebinding so it can be restored; the gesture must
      // already be bound or GetBinding throws.
      InputCommandBinding bindingBackup = controller.GetBinding(gesture);
      DelegatePlotCommand<OxyMouseDownEventArgs> temp = new DelegatePlotCommand<OxyMouseDownEventArgs>((v, c, a) =>
      {
        // The manipulator starts on the first press, then the saved command is rebound so later
        // presses behave as before.
        c.AddMouseManipulator(v, manipulator, a);
        c.Bind(gesture, (IViewCommand<OxyMouseDownEventArgs>)bindingBackup.Command);
      });        
        controller.Bind(gesture, temp);
    }
    /// <summary>
    /// Removes the default zoom and pan commands from <paramref name="controller"/>.
    /// </summary>
    /// <param name="controller">Controller to unbind the gesture within.</param>
    public static void UnbindDefaultZoom(this PlotController controller)
    {
      // Unbinds middle-button, Ctrl+right and Ctrl+Alt+left presses; other default bindings
      // remain.
      controller.UnbindMouseDown(OxyMouseButton.Middle);
      controller.UnbindMouseDown(OxyMouseButton.Right, OxyModifierKeys.Control);
      controller.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control | OxyModifierKeys.Alt);
    }
  }
}
