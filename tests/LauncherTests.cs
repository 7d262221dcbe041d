using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class LauncherTests
{
    // A game folder with the launcher under both its names, and the bridge stand-in at the bridge's and the setup window's paths.
    [Fact]
    public void StartsBridgeWithGameFolderAndSetupUnderConfigureName()
    {
        string here = AppDomain.CurrentDomain.BaseDirectory, game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string mod = Path.Combine(game, "SoldaNor", "FotG_Gamepad_Wheel");
        Directory.CreateDirectory(Path.Combine(mod, "ControllerSetup"));
        File.Copy(Path.Combine(here, "FlightControl.exe"), Path.Combine(game, "FlightControl.exe"));
        File.Copy(Path.Combine(here, "FlightControl.exe"), Path.Combine(game, "ConfigureFlightControl.exe"));
        File.Copy(Path.Combine(here, "WheelBridge.exe"), Path.Combine(mod, "WheelBridge.exe"));
        File.Copy(Path.Combine(here, "WheelBridge.exe"), Path.Combine(mod, "ControllerSetup", "ControllerSetup.exe"));
        try
        {
            Assert.Equal("WheelBridge stand-in: [--game] [" + game + "] in " + game, Run(game, "FlightControl.exe"));
            Assert.Equal("WheelBridge stand-in: [] in " + game, Run(game, "ConfigureFlightControl.exe"));
        }
        finally { Directory.Delete(game, true); }
    }

    // The stand-in inherits the launcher's output, so reading to its end waits for both.
    static string Run(string dir, string exe)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, exe) + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }
}
