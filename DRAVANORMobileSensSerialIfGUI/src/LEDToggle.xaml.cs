/*
 * Clickable on/off control whose state lives in a bool dependency property; releasing the left
 * mouse button on its canvas flips that state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für LEDToggle.xaml
    /// </summary>
    public partial class LEDToggle : UserControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(name: "Value",
                                        propertyType: typeof(bool),
                                        ownerType: typeof(LEDToggle),
                                        typeMetadata: new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                                        );

        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }

        }

        #endregion

        public LEDToggle()
        {
            InitializeComponent();
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Goes through the property setter, so bindings see each flip.
            Value = !Value;
        }
    }
}
