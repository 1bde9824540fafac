using System.Windows;

namespace MobileSensControl;

public class App : Application
{
}
