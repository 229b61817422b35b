/*
 * Moves a 3ds Max plugin from an old per-user startup install to a package folder under the
 * machine-wide application data path. Main first deletes the old loader script and scripts folder.
 * It then creates the package tree, writes its manifest, copies the DLL and Python files, and
 * generates a macro file whose paths point at the new scripts folder.
 */
using System;
using System.IO;
using System.Text;

namespace VR4LifeInstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("=== VR4Life: Instalador Professional (Limpeza + Logica Babylon) ===");
            // Steps run in order with no rollback, so a failure partway leaves earlier deletions
            // and writes in place.
            try {
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string loaderOld = Path.Combine(localAppData, @"Autodesk\3dsMax\2026 - 64bit\ENU\scripts\startup\vr4life_loader.ms");
                string scriptsOld = Path.Combine(localAppData, @"Autodesk\3dsMax\2026 - 64bit\ENU\scripts\VR4Life_Plugin");
                if (File.Exists(loaderOld)) { File.Delete(loaderOld); Console.WriteLine(" - Loader antigo removido."); }
                // The recursive flag lets a non-empty folder be removed instead of throwing.
                if (Directory.Exists(scriptsOld)) { Directory.Delete(scriptsOld, true); Console.WriteLine(" - Pasta de scripts antiga removida."); }
                
                string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string packageDir = Path.Combine(commonAppData, @"Autodesk\ApplicationPlugins\VR4Life");
                string contentsDir = Path.Combine(packageDir, "Contents");
                string scriptsDir = Path.Combine(contentsDir, "scripts");
                // CreateDirectory also builds every missing parent, so packageDir and contentsDir
                // exist before the manifest and DLL are written into them.
                if (!Directory.Exists(scriptsDir)) Directory.CreateDirectory(scriptsDir);
                string packageXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                    "<ApplicationPackage SchemaVersion=\"1.0\" Version=\"1.0\" Name=\"VR4Life\" ProductCode=\"{A1B2C3D4-E5F6-4789-A1B2-C3D4E5F67890}\">\r\n" +
                    "  <Components>\r\n" +
                    "    <RuntimeRequirements OS=\"Win64\" Platform=\"3ds Max\" SeriesMin=\"2024\" SeriesMax=\"2026\" />\r\n" +
                    "    <ComponentEntry ComponentName=\"VR4Life_Connector\" ModuleName=\"./Contents/VR4Life-dll.dll\" />\r\n" +
                    "    <ComponentEntry ComponentName=\"VR4Life_Scripts\" ModuleName=\"./Contents/scripts/vr4life_macros.ms\" />\r\n" +
                    "  </Components>\r\n" +
                    "</ApplicationPackage>";
                File.WriteAllText(Path.Combine(packageDir, "PackageContents.xml"), packageXml, Encoding.UTF8);
                CopyFile("VR4Life-dll.dll", Path.Combine(contentsDir, "VR4Life-dll.dll"));
                string[] scriptFiles = { "run_vr4life.py", "vr4life_updater.py", "version.txt" };
                foreach (var f in scriptFiles) CopyFile(f, Path.Combine(scriptsDir, f));
                // Forward slashes keep the path usable inside the MAXScript string literals below,
                // where a backslash would start an escape sequence.
                string scriptPath = scriptsDir.Replace("\\", "/");
                string macros = "\r\n" +
                    "macroScript VR4Life_Launcher category:\"Lumen Forge\" (on execute do python.executeFile \"" + scriptPath + "/run_vr4life.py\")\r\n" +
                    "macroScript VR4Life_Update category:\"Lumen Forge\" (on execute do python.executeFile \"" + scriptPath + "/vr4life_updater.py\")\r\n";
                // The manifest's VR4Life_Scripts entry names this file, so it must be written
                // under this name in scriptsDir.
                File.WriteAllText(Path.Combine(scriptsDir, "vr4life_macros.ms"), macros, Encoding.UTF8);
                Console.WriteLine("\n>>> INSTALACAO E LIMPEZA CONCLUIDAS COM SUCESSO!");
            } catch (Exception ex) { Console.WriteLine("ERRO: " + ex.Message); }
            // Runs after both success and error, keeping the console open until a key is pressed.
            Console.ReadKey();
        }
        /// <summary>
        /// Relative names resolve against the current working directory, so the installer must run
        /// beside its files; a missing source is skipped silently and an existing destination is
        /// overwritten.
        /// </summary>
        private static void CopyFile(string src, string dest) { if (File.Exists(src)) File.Copy(src, dest, true); }
    }
}
