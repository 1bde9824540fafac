/*
 * Runs a bundled installer when the program is started with the single argument /my_Install. The
 * installer bytes from the resources are written to a temporary executable, which is started with
 * elevation when the current user lacks administrative rights and then awaited until it exits. The
 * installer's exit code becomes the result, with 1 reported as 0.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.IO;
using System;
using System.Runtime.Versioning;
using DRAVANOR.MobileSens.SerialIf.Ressources;
namespace DRAVANOR.MobileSens.SerialIf.install
{
    [SupportedOSPlatform("windows")]
    public static class InstallerHelper
    {
        public static bool IsInstallMode(string[] args)
        {
            // Needs exactly one argument, matched case-sensitively; extra arguments or a different
            // case fail the check.
            return (args.Length == 1 && args[0] == "/my_Install");
        }
        public static int ExecuteInstallation(string[] args)
        {
            if (!IsInstallMode(args))
            {
                // -1 tells the caller that the arguments did not ask for installation.
                return -1;
            }


            // The bundled installer is written to a newly created, randomly named folder in the
            // temp folder, so each run uses its own copy.
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDir);
            var tempPath = Path.Combine(tempDir, "tempfile.exe");

            File.WriteAllBytes(tempPath, Ressources.Resource.CDM212364_Setup);
            Process process;
            if (!windows.WindowsPrincipalHelpers.HasAdministrativeRights())
            {
                var result = windows.WindowsPrincipalHelpers.RunElevevated(tempPath);

                // If RunElevevated yields no process, no exit code can be read, so the method
                // throws instead of returning a code.
                if (result.IsNothing)
                {
                    throw new Exception("Failed to execute driver installer as admin");
                }
                process = result.Value;
            }
            else
            {
                process = System.Diagnostics.Process.Start(tempPath);
            }


            process.WaitForExit();

            var exitcode = process.ExitCode;
            if (exitcode == 1)
            {
                exitcode = 0;
            }
            return exitcode;
        }
    }
}
