using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// Funkce, které nepatří jiné funkční třídě, ale jako funkce se často používají.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Vrací cestu se zpětnými lomítky nahrazenými lomítky.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string PathNormalize(string file)
        {
            // Only backslashes are changed; a null argument throws.
            return file.Replace("\\", "/");
        }

        /// <summary>
        /// Vrací cestu bez dané adresářové cesty.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="dir"></param>
        /// <returns>Vrací cestu souboru bez dané cesty.</returns>
        public static string PathRemoveDirectory(string file, string dir)
        {
            // Both paths are normalized so that mixed separators still match as a prefix.
            string nfilepath = PathNormalize(file);
            string ndir = PathNormalize(dir);

            // The trailing slash stops "C:/game" from matching "C:/gamedata". For example,
            // "C:\game\data\a.txt" with dir "C:\game" becomes "data/a.txt".
            ndir = DirectoryCheckLastSlash(ndir);

            // The prefix is removed only when it starts at index 0. Otherwise the normalized path
            // comes back whole.
            if (ndir.Length > 0 && nfilepath.IndexOf(ndir) == 0) nfilepath = nfilepath.Substring(ndir.Length);

            return nfilepath;
        }

        /// <summary>
        /// Vrací cestu z daného souboru bez přípony
        /// </summary>
        /// <param name="file">Cesta k souboru</param>
        /// <param name="ext">Přípona souboru</param>
        /// <returns>Cesta bez daného přípony</returns>
        public static string PathRemoveExtension(string file, string ext)
        {
            // This drops ext.Length characters without checking that file ends with ext, so
            // "a.txt" with ".txt" gives "a". An ext longer than file throws.
            return file.Substring(0, file.Length - ext.Length);
        }

        /// <summary> 
        /// Kalkuluje MD5 hash ze zadaného souboru pro kontrolu souborů.
        /// </summary>
        /// <param name="fName">Cesta k souboru.</param>
        /// <returns>Vrací MD5 hash daného souboru.</returns> 
        public static string MD5Calculator(string fName)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(fName))
                {
                    // This gives 32 uppercase hex digits without dashes.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToUpper();
                }
            }
        }


        /// <summary>
        /// Kontroluje cestu adresáře a opravuje (dodává lomítko) podle toho, zda je v daném cestě ještě lomítko.
        /// </summary>
        /// <param name="dir"></param>
        /// <returns>Vrací cestu s lomítkem.</returns>
        public static string DirectoryCheckLastSlash(string dir)
        {
            // null and "" give "". A path with no separator gets "/" appended, so "C:" becomes
            // "C:/". A lone separator is returned as is. Otherwise a missing trailing separator is
            // added as "\" if any backslash is present, else "/".
            bool isWindowsPath = dir != null && dir.Contains(":");
            bool isLinuxSep = dir != null && dir.Contains("/");
            bool isWinSep = dir != null && dir.Contains("\\");
            if (dir == null) return "";
            else if (dir.Equals("")) return "";
            else if (!isLinuxSep && !isWinSep && !isWindowsPath)
            {
                return dir + "/";
            }
            else if (!isLinuxSep && !isWinSep && isWindowsPath) return dir + "/";
            else if ((isLinuxSep || isWinSep) && dir.Length == 1) return dir;

            int ind = -1;
            if (isLinuxSep)
            {
                int lastSlash = dir.LastIndexOf("/");
                if (lastSlash > ind) ind = lastSlash;
            }
            if (isWinSep)
            {
                int lastSlash = dir.LastIndexOf("\\");
                if (lastSlash > ind) ind = lastSlash;
            }

            // The path already ends with a separator, so it is left unchanged.
            if (ind == dir.Length - 1) return dir;
            else
            {
                if (!isWinSep) dir = dir + "/";
                else dir = dir + "\\";
                return dir;
            }
        }

        /// <summary>
        /// Spouští dané úlohy na pozadí.
        /// </summary>
        /// <param name="process">Předávaný proces ke spuštění.</param>
        /// <returns></returns>
        public static Task<int> RunProcessAsync(Process process)
        {
            var tcs = new TaskCompletionSource<int>();

            process.Exited += (s, ea) => tcs.SetResult(process.ExitCode);
            process.OutputDataReceived += (s, ea) => Console.WriteLine(ea.Data);
            process.ErrorDataReceived += (s, ea) => Console.WriteLine("ERR: " + ea.Data);

            if (!process.Start()) throw new InvalidOperationException("Could not start process: " + process);

            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            return tcs.Task;
        }
    }
}
