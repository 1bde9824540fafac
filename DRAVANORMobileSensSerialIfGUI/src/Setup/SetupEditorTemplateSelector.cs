using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Template selector for the Step Views of the SetupEditor 
    /// </summary>
    internal sealed class SetupEditorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Template for the starting steps
        /// </summary>
        public DataTemplate StepLoad { get; set; }

        /// <summary>
        /// Template for the edit steps
        /// </summary>
        public DataTemplate StepEdit { get; set; }

        /// <summary>
        /// Template for the save step
        /// </summary>
        public DataTemplate StepSave { get; set; }

        /// <summary>
        /// Decides which template should be used for item
        /// </summary>
        /// <param name="item">ViewModel of step</param>
        /// <param name="container">view of the step</param>
        /// <returns>the template for item</returns>
        /// <exception cref="ArgumentException">if item is from invalid type</exception>
        public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
        {
            // Both load step types share one template; order matters only if these types derive
            // from one another, since the first matching arm wins.
            return item switch
            {
                SetupCreateLoadStepViewModel _ => StepLoad,
                SetupEditLoadStepViewModel _ => StepLoad,
                SetupEditorStepViewModel _ => StepEdit,
                SetupEditorStepSaveViewModel _ => StepSave,
                _ => throw new ArgumentException("Invalid Object Type"),
            };
        }
    }
}
