using IxbeMex.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// Společné cesty, adresy a pomocné funkce aplikace.
    /// </summary>
    public static class Statics
    {
        /// <summary>
        /// Soubor s logy (vedle něj je i soubor s projekty).
        /// </summary>
        public static readonly string log_file = Path.Combine(Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "CZMaker")).FullName, "CZMaker.log");

        /// <summary>
        /// Dočasný adresář (sem se rozbaluje patcher).
        /// </summary>
        public static readonly string download_temp_folder_root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CZMaker")).FullName;

        public static readonly string cz_maker_docs = "https://docs.example/czmaker";

        public static readonly string cz_maker_tutorial = "https://docs.example/czmaker/tutorial";

        /// <summary>
        /// Vrací adresář relativní cesty souboru s lomítkem na konci, v kořeni prázdný řetězec.
        /// </summary>
        public static string GetRelativeDir(string relativePath)
        {
            return Functions.DirectoryCheckLastSlash(Path.GetDirectoryName(relativePath));
        }

        /// <summary>
        /// Otevře adresu systémovým prohlížečem.
        /// </summary>
        public static void OpenUrl(string url)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    Process.Start("open", url);
                }
                else
                {
                    Process.Start("xdg-open", url);
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(OpenUrl), LogLevel.ERROR, ex.Message.ToString(), ModuleType.MainThread, url);
            }
        }
    }
}
