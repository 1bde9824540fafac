/*
 * A user control whose code-behind loads its XAML and exposes one bindable DataTemplateSelector
 * property, TemplateSelector, through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for StepNavigationView.xaml
    /// </summary>
    public partial class StepNavigationView : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty TemplateSelectorProperty =
        DependencyProperty.Register(nameof(TemplateSelector), typeof(DataTemplateSelector), typeof(StepNavigationView));
        public DataTemplateSelector TemplateSelector
        {
            get => (DataTemplateSelector)GetValue(TemplateSelectorProperty);
            set => SetValue(TemplateSelectorProperty, value);
        }

        public StepNavigationView()
        {
            InitializeComponent();
        }
    }
}
