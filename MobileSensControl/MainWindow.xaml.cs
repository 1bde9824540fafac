using System.Windows;
using System.Windows.Controls;

namespace MobileSensControl;

public partial class MainWindow : Window
{
    private readonly MainViewModel vm;

    public MainWindow(MainViewModel vm)
    {
        this.vm = vm;
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// The live tab streams only while it is shown: it is told when it is shown and hidden.
    /// </summary>
    private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selection changes of lists inside the tabs bubble up here too.
        if (e.Source != Tabs)
        {
            return;
        }
        if (e.RemovedItems.Contains(LiveTab))
        {
            vm.Live.Deselect();
        }
        if (e.AddedItems.Contains(LiveTab))
        {
            vm.Live.Select();
        }
    }

    private void Exit_Click(object sender, RoutedEventArgs e) => Close();
}
