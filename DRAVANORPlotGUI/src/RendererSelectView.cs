/*
 * A user control that holds one RendererSelectViewModel as a dependency property, so a parent can
 * bind or set it. Its code-behind only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for RendererSelectView.xaml
    /// </summary>
    public partial class RendererSelectView : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value starts as null.
        /// </summary>
        public static DependencyProperty RendererSelectProperty =
            DependencyProperty.Register(nameof(RendererSelect), typeof(RendererSelectViewModel),
                                        typeof(RendererSelectView));

        public RendererSelectViewModel RendererSelect
        {
            get => (RendererSelectViewModel)GetValue(RendererSelectProperty);
            set => SetValue(RendererSelectProperty, value);
        }

        public RendererSelectView()
        {
            InitializeComponent();
        }
    }
}
