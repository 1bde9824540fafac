using DRAVANOR.MobileSens.SerialIf.install;

namespace MobileSensControl;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Started with "/my_Install" (elevated) only to install the FTDI driver.
        if (InstallerHelper.IsInstallMode(args))
        {
            return InstallerHelper.ExecuteInstallation(args);
        }

        var app = new App();
        return app.Run(new MainWindow());
    }
}
