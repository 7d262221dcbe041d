using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class Launcher
{
    [STAThread]
    private static int Main()
    {
        try
        {
            string gameDir = Path.GetDirectoryName(Application.ExecutablePath);
            string modDir = Path.Combine(gameDir, "SoldaNor", "FotG_Gamepad_Wheel");
            // The launcher's own file name picks the mode: a name starting with "Configure" in any
            // case, such as ConfigureWheel.exe, starts the controller setup tool, and any other
            // name starts the bridge.
            bool configure = Path.GetFileNameWithoutExtension(Application.ExecutablePath)
                .StartsWith("Configure", StringComparison.OrdinalIgnoreCase);
            string targetExe = configure
                ? Path.Combine(modDir, "ControllerSetup", "ControllerSetup.exe")
                : Path.Combine(modDir, "WheelBridge.exe");

            if (!File.Exists(targetExe))
            {
                throw new FileNotFoundException("Gamepad Wheel is missing. Run Setup.exe to install or repair it.");
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(targetExe);
            // Both targets run with the game folder as their working directory, not their own
            // folder.
            startInfo.WorkingDirectory = gameDir;
            startInfo.UseShellExecute = false;
            if (!configure)
            {
                // Trimming the backslash keeps a root path such as C:\ from ending in \" inside
                // the quotes, which Windows argument parsing would read as an escaped quote.
                startInfo.Arguments = "--game \"" + gameDir.TrimEnd('\\') + "\"";
            }

            // The launcher does not wait for the started process and exits with 0 once it has
            // started.
            Process.Start(startInfo);
            return 0;
        }
        catch (Exception ex)
        {
            // Any failure, including the missing-target exception above, is shown to the user and
            // gives exit code 1.
            MessageBox.Show(ex.Message, "Flight Control", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
