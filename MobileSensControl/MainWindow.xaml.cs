using System.Windows;

namespace MobileSensControl;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
