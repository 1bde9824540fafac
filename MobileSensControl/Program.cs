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

        // Everything else is created in App.OnStartup, inside the running dispatcher.
        return new App().Run();
    }
}
