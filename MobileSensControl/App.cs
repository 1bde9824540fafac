using System.Threading;
using System.Windows;

using DRAVANOR;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.Plot.GUI.settings;
using DRAVANOR.SerialIf.FTDI;
using Microsoft.Extensions.DependencyInjection;

namespace MobileSensControl;

/// <summary>
/// Creates the program's services, the device chain and the main window, and stops them on exit.
/// </summary>
public class App : Application
{
    private ServiceProvider? services;
    private MobileSensSelectorViewModel? selector;
    private MainViewModel? main;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // First: collector events, command refreshes and message boxes go through it.
        DispatcherHelper.Setup(Dispatcher);
        // An exception that no command catches is shown, and the program keeps running.
        DispatcherUnhandledException += (sender, args) =>
        {
            ExceptionMessageBox.Show(args.Exception);
            args.Handled = true;
        };

        ApplicationBuilder builder = new();
        builder.ConfigureMobileSensGUI();
        services = (ServiceProvider)builder.Build();
        MessageService.Current = services.GetRequiredService<IMessageService>();

        // A settings file that cannot be read keeps the built-in settings, as the watcher does.
        try
        {
            PlotSettingsSerializer.Load(PlotGUISettings.GlobalPath);
        }
        catch (Exception)
        {
        }
        SettingsWatcher.SetupWatch(PlotGUISettings.GlobalPath, PlotSettingsSerializer.Load);

        // FTDI handles -> MobileSens devices -> one view model per device -> the selected device.
        MobileSensCollectorViewModel collector = new(new MobileSensDeviceCollector(new FTDIHandleCollector()));
        selector = new MobileSensSelectorViewModel(collector, MobileSensOpenCloseHandlerAuth.Default);
        main = new MainViewModel(selector, new SemaphoreSlim(1, 1));

        MainWindow window = new(main);
        services.GetRequiredService<WindowHandlerService>().SetApplicationWindow(window);
        MainWindow = window;
        window.Show();

        // Started on the UI thread, so the device task loops continue on it.
        selector.Start();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        main?.Dispose();
        selector?.Stop();
        // Disposes the collector view model, each device view model (ending its task loop) and
        // the device collector.
        selector?.Dispose();
        services?.Dispose();
        base.OnExit(e);
    }
}
