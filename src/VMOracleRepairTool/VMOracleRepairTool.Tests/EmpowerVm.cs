/*
 * Builds a sample Empower VM in its own temporary folder by running the empower-vm bash script
 * from the nearest stubs folder. Tests then start the tool on it, read its single log, and reach
 * its Oracle, admin and service files through path helpers. Every script run must exit with 0, or
 * the test fails and shows the script's output. Dispose deletes the whole folder.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace VMOracleRepairTool.Tests
{
    // A sample Empower VM laid by stubs/empower-vm in a temporary folder, on which stubs/start runs the tool.
    sealed class EmpowerVm : IDisposable
    {
        /// <summary>
        /// Found once, by walking up from the test binaries' folder to the first folder that
        /// contains stubs.
        /// </summary>
        static readonly string Stubs = FindStubs(AppContext.BaseDirectory);

        /// <summary>
        /// Each instance gets a fresh folder, so tests never share files.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("empower-vm").FullName;

        public EmpowerVm(string installType, string servicePacks, string setupVersion = "3471")
        {
            Run("empower-vm", Folder, installType, servicePacks, setupVersion);
        }

        /// <summary>
        /// Oracle("") gives the product folder itself, which is the root that snapshot tests scan.
        /// </summary>
        public string Oracle(string path) => Path.Combine(Folder, "oracle/product/12.2.0", path);

        public string Admin(string home, string file) => Oracle(home + "/Network/Admin/" + file);

        public string Services(string service) => Path.Combine(Folder, "services", service);

        // starts the tool and returns what it and the programs it ran printed
        public string Start() => Run("start", Folder);

        /// <summary>
        /// Single throws unless the run left exactly one .log file.
        /// </summary>
        public string Log => File.ReadAllText(Directory.GetFiles(Folder, "*.log").Single());

        /// <summary>
        /// Yields an empty string when the log has no Computer Name line.
        /// </summary>
        public string Computer => Regex.Match(Log, @"Computer Name\s+: (\S+)").Groups[1].Value;

        public void Dispose() => Directory.Delete(Folder, true);

        static string Run(string script, params string[] args)
        {
            var start = new ProcessStartInfo("bash") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(Stubs, script));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using var process = Process.Start(start)!;
            // Output is read to the end before WaitForExit, so a full pipe cannot block the
            // script.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, script + " failed:\n" + output);
            return output;
        }

        static string FindStubs(string folder) =>
            Directory.Exists(Path.Combine(folder, "stubs")) ? Path.Combine(folder, "stubs") : FindStubs(Path.GetDirectoryName(folder)!);
    }
}
