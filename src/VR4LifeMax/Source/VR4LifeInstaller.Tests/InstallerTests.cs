/*
 * Exercises the installer end to end by launching its built DLL through dotnet, with a scratch
 * working folder and XDG_DATA_HOME pointed at a second scratch folder. It then checks files on
 * disk and the console text. Each test seeds its inputs in those folders before calling Run. xUnit
 * builds a new instance per test, so the scratch folders are never shared, but the bundle path is.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VR4LifeInstaller.Tests
{
    // Runs the built installer as a user does; it writes under CommonApplicationData, so each test removes the bundle.
    public class InstallerTests : IDisposable
    {
        static readonly string Bundle = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Autodesk\ApplicationPlugins\VR4Life");
        readonly string work = Directory.CreateTempSubdirectory().FullName;
        readonly string data = Directory.CreateTempSubdirectory().FullName;

        string Run()
        {
            // Redirecting input lets Run close stdin at once, so the installer reads end of input
            // if it waits for a key.
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "VR4LifeInstaller.dll")) { WorkingDirectory = work, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.Environment["XDG_DATA_HOME"] = data;
            using var p = Process.Start(info);
            p.StandardInput.Close();
            // Output is read fully before WaitForExit so the child cannot stall on a full pipe
            // while the test waits for it to exit.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        [Fact]
        public void RemovesOldInstall()
        {
            string loader = Path.Combine(data, @"Autodesk\3dsMax\2026 - 64bit\ENU\scripts\startup\vr4life_loader.ms");
            string plugin = Directory.CreateDirectory(Path.Combine(data, @"Autodesk\3dsMax\2026 - 64bit\ENU\scripts\VR4Life_Plugin")).FullName;
            File.WriteAllText(loader, "old");
            File.WriteAllText(Path.Combine(plugin, "old.py"), "old");
            string output = Run();
            Assert.False(File.Exists(loader) || Directory.Exists(plugin));
            // Both removal messages must appear next to each other, in this order, joined by a
            // single "\n".
            Assert.Contains(" - Loader antigo removido.\n - Pasta de scripts antiga removida.", output);
        }

        [Fact]
        public void InstallsBundleAndSkipsMissingFile()
        {
            string[] payload = { "VR4Life-dll.dll", "run_vr4life.py", "vr4life_updater.py" };
            foreach (var f in payload) File.WriteAllText(Path.Combine(work, f), f);
            string output = Run();
            string xml = File.ReadAllText(Path.Combine(Bundle, "PackageContents.xml"));
            Assert.Contains("ModuleName=\"./Contents/VR4Life-dll.dll\"", xml);
            Assert.Contains("ModuleName=\"./Contents/scripts/vr4life_macros.ms\"", xml);
            string contents = Path.Combine(Bundle, "Contents"), scripts = Path.Combine(contents, "scripts");
            // Files ending in .dll go directly in Contents and the rest in Contents\scripts. Each
            // file's text is its own name, so a swapped copy fails, e.g. run_vr4life.py must read
            // "run_vr4life.py".
            foreach (var f in payload) Assert.Equal(f, File.ReadAllText(Path.Combine(f.EndsWith(".dll") ? contents : scripts, f)));
            Assert.False(File.Exists(Path.Combine(scripts, "version.txt")));
            string macros = File.ReadAllText(Path.Combine(scripts, "vr4life_macros.ms"));
            // The macros use forward slashes, so a path like X:\a\scripts becomes X:/a/scripts/.
            string target = " (on execute do python.executeFile \"" + scripts.Replace('\\', '/') + "/";
            Assert.Contains("macroScript VR4Life_Launcher category:\"Lumen Forge\"" + target + "run_vr4life.py\")", macros);
            Assert.Contains("macroScript VR4Life_Update category:\"Lumen Forge\"" + target + "vr4life_updater.py\")", macros);
            Assert.Contains(">>> INSTALACAO E LIMPEZA CONCLUIDAS COM SUCESSO!", output);
        }

        [Fact]
        public void ReportsErrorWhenBundleCannotBeMade()
        {
            // A plain file at the bundle path blocks creating the folder, which drives the
            // installer into its error branch.
            File.WriteAllText(Bundle, "not a folder");
            string output = Run();
            Assert.Contains("ERRO: ", output);
            Assert.DoesNotContain("SUCESSO", output);
        }

        public void Dispose()
        {
            // After the error test the bundle path is a file, hence the else branch; File.Delete
            // does not throw when nothing exists there.
            if (Directory.Exists(Bundle)) Directory.Delete(Bundle, true); else File.Delete(Bundle);
            Directory.Delete(work, true);
            Directory.Delete(data, true);
        }
    }
}
