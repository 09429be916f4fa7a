using System;
using System.Diagnostics;
using System.IO;

namespace Encore.Tests
{
    /// <summary>
    /// Runs the built example (Example.dll beside the tests) as a child process: PlayerPrefs and remote settings in
    /// a folder of the test, the input lines on standard input, its output back (the runtime's own errors after it).
    /// </summary>
    static class ExampleRunner
    {
        public static string NewDataFolder() => Directory.CreateTempSubdirectory("encore-example-").FullName;

        public static string Run(string dataFolder, params string[] lines)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            psi.Environment["UNITY_PLAYERPREFS_PATH"] = Path.Combine(dataFolder, "playerprefs.json");
            psi.Environment["UNITY_REMOTESETTINGS_PATH"] = Path.Combine(dataFolder, "remotesettings.json");
            psi.Environment["UNITY_SYSTEM_LANGUAGE"] = "English";
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var line in lines) p.StandardInput.WriteLine(line);
            p.StandardInput.Close();
            if (!p.WaitForExit(120_000))
            {
                p.Kill(true);
                throw new TimeoutException("the example did not finish");
            }
            return output.Result + err.Result;
        }
    }
}
