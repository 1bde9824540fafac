using System.Diagnostics;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace DRAVANOR.MobileSens.SerialIf.windows
{
    /// <summary>
    /// Rights of the running Windows user and starting a program with administrator rights.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class WindowsPrincipalHelpers
    {
        public static bool HasAdministrativeRights()
        {
            using WindowsIdentity identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts <paramref name="path"/> elevated (UAC prompt); nothing when it was refused or could not start.
        /// </summary>
        public static Maybe<Process> RunElevevated(string path)
        {
            try
            {
                Process? process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, Verb = "runas" });
                return process is null ? Maybe.Nothing : Maybe.Value(process);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return Maybe.Nothing;
            }
        }
    }
}
