/*
 * User control that holds a view-model object in a dependency property, so XAML can bind it or set
 * it like any other property.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für LEDCtrlView.xaml
    /// </summary>
    public partial class LEDCtrlView : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// No metadata is given, so the value stays null until a binding or caller assigns a view
        /// model.
        /// </summary>
        public static readonly DependencyProperty LEDCtrlProperty =
            DependencyProperty.Register("LEDCtrl", typeof(LEDCtrlViewModel), typeof(LEDCtrlView));

        public LEDCtrlViewModel LEDCtrl
        {
            get { return (LEDCtrlViewModel)GetValue(LEDCtrlProperty); }
            set{SetValue(LEDCtrlProperty, value); }
        }
        #endregion


        public LEDCtrlView()
        {
            InitializeComponent();
        }

    }
}
