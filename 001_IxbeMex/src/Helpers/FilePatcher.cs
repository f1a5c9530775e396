/*
 * Extracts a bundled xdelta3 executable for the running platform, then launches it as a hidden
 * child process to create or apply binary patches. The constructor writes the binary to disk
 * (unless it already exists) and stores its location in patcherPath; on Linux and macOS it is also
 * marked executable. MakePatchAsync and ApplyPatchAsync both start that path, so extraction must
 * have succeeded first; otherwise patcherPath stays empty. MakePatchAsync reports success from the
 * exit code alone. ApplyPatchAsync also scans the tool's output through two handlers that write
 * the shared _Success and _Message fields, which it reads after the process exits.
 */
using IxbeMex.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IxbeMex.Properties;

namespace IxbeMex.Helpers
{
    /// <summary>
    /// Třída pro opravu souborů - XDELTA3
    /// </summary>
    public class FilePatcher
    {
        /// <summary>
        /// Set to 100 by the output handlers as soon as any non-blank line arrives; nothing else in
        /// this class changes it.
        /// </summary>
        private double _Progress = 0;
        /// <summary>
        /// Stays empty until PrepareFilesForPatching succeeds for Windows, Linux or macOS; on any
        /// other platform, or if extraction throws early, both patch methods start a process with
        /// no file name.
        /// </summary>
        private string patcherPath = "";
        private string _Message = "";
        /// <summary>
        /// Starts true and is reset to true by each ApplyPatchAsync call; only a non-zero exit code
        /// or an output line containing "error" or "fail" turns it false.
        /// </summary>
        private bool _Success = true;

        /// <summary>
        /// Each construction runs the extraction and, on Linux or macOS, a chmod, so creating many
        /// instances repeats that process launch.
        /// </summary>
        public FilePatcher()
        {
            PrepareFilesForPatching();
        }

        /// <summary>
        /// Rozbalí soubory pro provádění patche na základě platformy
        /// </summary>
        private void PrepareFilesForPatching()
        {
            try
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // The resource is written only when the file is missing, so an existing file
                    // at this path is reused as-is and never compared with the bundled bytes.
                    if (!File.Exists(Path.Combine(Statics.download_temp_folder_root, "patcher.dll")))
                    {
                        File.WriteAllBytes(Path.Combine(Statics.download_temp_folder_root, "patcher.dll"), Properties.Resources.xdelta3_x86_64_win);
                        patcherPath = Path.Combine(Statics.download_temp_folder_root, "patcher.dll");
                    }
                    else
                    {
                        patcherPath = Path.Combine(Statics.download_temp_folder_root, "patcher.dll");
                    }
                }

                // These platform checks are separate ifs rather than else-ifs, but only the branch
                // for the current OS matches, so patcherPath is set at most once per call.
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    if (!File.Exists(Path.Combine(Statics.download_temp_folder_root, "patcher.lnx")))
                    {
                        File.WriteAllBytes(Path.Combine(Statics.download_temp_folder_root, "patcher.lnx"), Properties.Resources.xdelta3_x64_linux);
                        patcherPath = Path.Combine(Statics.download_temp_folder_root, "patcher.lnx");
                    }
                    else
                    {
                        patcherPath = Path.Combine(Statics.download_temp_folder_root, "patcher.lnx");
                    }

                        
                    // The extracted binary must be executable before it can be started, so the
                    // chmod process is waited for.
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = "chmod",
                        ArgumentList = { "+x", patcherPath },
                    };
                    // chmod is run even when the file already existed, so permissions are
                    // re-applied on every construction.
                    using (Process chmod = Process.Start(startInfo)) chmod.WaitForExit();
                }

                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // Unlike the Windows and Linux branches, the macOS binary goes under the
                    // ApplicationData folder rather than download_temp_folder_root, with the path
                    // built by string concatenation instead of Path.Combine.
                    if (!File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\patcher.mac"))
                    {
                        File.WriteAllBytes(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\patcher.mac", Properties.Resources.xdelta3_mac);
                        patcherPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\patcher.mac";
                    }
                    else
                    {
                        patcherPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\patcher.mac";
                    }

                    // As on Linux, this marks patcherPath executable and is waited for.
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = "chmod",
                        ArgumentList = { "+x", patcherPath },
                    };
                    using (Process chmod = Process.Start(startInfo)) chmod.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the constructor still returns;
                // patcherPath may already be set if the failure came after the write, for example
                // from chmod.
                LogWriter.WriteLog("PrepareFilesForPatching", LogLevel.ERROR, ex.Message.ToString(), ModuleType.Patcher, "");
            }
        }

        /// <summary>
        /// The task completes with the exit code from Exited. This only happens if the caller set
        /// EnableRaisingEvents, and BeginOutputReadLine needs RedirectStandardOutput and
        /// RedirectStandardError to be true. On failure it returns a faulted task, so awaiting it throws
        /// the real error.
        /// </summary>
        public static Task<int> RunProcessAsync(Process process)
        {
            try
            {
                // Bridges the Exited event to an awaitable task; the task completes only when that
                // event fires.
                var tcs = new TaskCompletionSource<int>();

                process.Exited += (s, ea) => tcs.SetResult(process.ExitCode);
                // Output lines are echoed to the console and not stored, so callers of this method
                // see only the exit code.
                process.OutputDataReceived += (s, ea) => Console.WriteLine(ea.Data);
                process.ErrorDataReceived += (s, ea) => Console.WriteLine("ERR: " + ea.Data);

                // A false return or an exception from Start lands in the catch below, which logs
                // it and hands back a faulted task instead of throwing synchronously.
                if (!process.Start()) throw new InvalidOperationException("Could not start process: " + process);

                // Asynchronous reading can only begin after Start; without it a tool writing a lot
                // of output could block on a full pipe.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                return tcs.Task;
            }
            catch (Exception ex) 
            {
                LogWriter.WriteLog("RunProcessAsync", LogLevel.ERROR, ex.Message.ToString(), ModuleType.Patcher, "");
                return Task.FromException<int>(ex);
            }
        }

        /// <summary>
        /// Vytvoří XDELTA3 patch.
        /// </summary>
        /// <returns></returns>
        public async Task<(bool success, string message)> MakePatchAsync(string origfile, string newfile, string outfile)
        {
            try
            {
                using Process activeCMD = new();

                // The Windows and Linux/macOS branches build the same argument list; on any other
                // OS FileName stays unset, Start throws, and the catch below turns that into
                // (false, message).
                ProcessStartInfo startInfo = new();

                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // xdelta3 is called as "-s source target output", which encodes by default:
                    // origfile is the old file, newfile the new one, and outfile receives the
                    // patch. ArgumentList quotes each path, so spaces are safe. A null argument
                    // becomes "" so the positions don't shift.
                    startInfo.FileName = patcherPath;
                    startInfo.ArgumentList.Add("-s");
                    startInfo.ArgumentList.Add(origfile ?? "");
                    startInfo.ArgumentList.Add(newfile ?? "");
                    startInfo.ArgumentList.Add(outfile ?? "");
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    startInfo.FileName = patcherPath;
                    startInfo.ArgumentList.Add("-s");
                    startInfo.ArgumentList.Add(origfile ?? "");
                    startInfo.ArgumentList.Add(newfile ?? "");
                    startInfo.ArgumentList.Add(outfile ?? "");
                }

                // UseShellExecute must be false for the output redirection set below to be
                // allowed.
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                activeCMD.StartInfo = startInfo;
                // Needed for the Exited event that RunProcessAsync waits on; without it the
                // awaited task would never complete.
                activeCMD.EnableRaisingEvents = true;

                // ConfigureAwait(false) lets the rest of this method run on a thread-pool thread
                // rather than the caller's context.
                var exitCode = await RunProcessAsync(activeCMD).ConfigureAwait(false);
                // Only exit code 0 counts as success; e.g. exit code 1 gives (false, "...nebyl
                // úspěšně vytvořen!! ExitCode: 1").
                string mess = exitCode == 0 ? $"Soubor {outfile} byl úspěšně vytvořen s exit codem: {exitCode}" : $"Soubor {outfile} nebyl úspěšně vytvořen!! ExitCode: {exitCode}";
                return (exitCode == 0, mess);
            }
            catch (Exception ex)
            {
                // Any failure, including a faulted task from RunProcessAsync, becomes a false
                // result carrying the exception text rather than a thrown exception.
                LogWriter.WriteLog("MakePatchAsync", LogLevel.ERROR, ex.Message.ToString(), ModuleType.Patcher, "");
                return (false, ex.Message.ToString());
            }

        }

        /// <summary>
        /// Aplikuje XDELTA3 patch pro soubor
        /// </summary>
        /// <param name="filename">Původní soubor (text)</param>
        /// <param name="patchfile">Patch soubor</param>
        /// <param name="outfile">Cílový soubor (text)</param>
        /// <returns></returns>
        public async Task<(bool success, string message)> ApplyPatchAsync(string filename, string patchfile, string outfile)
        {
            // Reset so a failure from an earlier call on this instance does not carry over.
            _Success = true;
            using (Process activeCMD = new Process())
            {
                // Handlers are attached before Start so no early output line is missed.
                activeCMD.OutputDataReceived += HandleCMDOutput;
                activeCMD.ErrorDataReceived += HandleCMDError;

                ProcessStartInfo startInfo = new ProcessStartInfo();

                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    startInfo.FileName = patcherPath;
                    // "-d -s source patch output" decodes: it rebuilds outfile from filename and
                    // the patch in patchfile.
                    startInfo.ArgumentList.Add("-d");
                    startInfo.ArgumentList.Add("-s");
                    startInfo.ArgumentList.Add(filename ?? "");
                    startInfo.ArgumentList.Add(patchfile ?? "");
                    startInfo.ArgumentList.Add(outfile ?? "");
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    startInfo.FileName = patcherPath;
                    startInfo.ArgumentList.Add("-d");
                    startInfo.ArgumentList.Add("-s");
                    startInfo.ArgumentList.Add(filename ?? "");
                    startInfo.ArgumentList.Add(patchfile ?? "");
                    startInfo.ArgumentList.Add(outfile ?? "");
                }

                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                activeCMD.StartInfo = startInfo;
                activeCMD.EnableRaisingEvents = true;

                // There is no try/catch in this method, so a failure to start (for example an
                // empty patcherPath) propagates to the caller instead of becoming a (false,
                // message) result.
                activeCMD.Start();
                activeCMD.BeginOutputReadLine();
                activeCMD.BeginErrorReadLine();
                await activeCMD.WaitForExitAsync();
                // A non-zero exit forces failure even when no output line mentioned an error.
                if (activeCMD.ExitCode != 0) _Success = false;

                // Here success is judged from the tool's text and its exit code. _Message holds
                // the last non-blank line received.
                if (!_Success)
                {
                    // On failure the message is whatever non-blank line arrived last, from stdout
                    // or stderr, or "" if the tool printed nothing.
                    return (_Success, _Message);
                }
                return (_Success, "Soubor " + outfile + " byl úspěšně modifikován.");
            }
        }

        /// <summary>
        /// Zachytává výstup z příkazové řádku při modifikaci XDELTA patchem.
        /// </summary>
        private void HandleCMDOutput(object sender, DataReceivedEventArgs e)
        {
            // A null Data value marks the end of the stream and is ignored, as are blank lines, so
            // _Message keeps the last line with content.
            if (e != null && e.Data != null)
            {
                if (e.Data.Trim() != "")
                {
                    // The match ignores case via ToLower; e.g. "Checksum FAIL" becomes "checksum
                    // fail", which contains "fail", so _Success turns false.
                    if (e.Data.ToLower().Contains("error") || e.Data.ToLower().Contains("fail")) _Success = false;
                    _Progress = 100d;
                    _Message = e.Data;
                }
            }
        }
        /// <summary>
        /// Handles stderr the same way as HandleCMDOutput handles stdout; both write the same
        /// fields, so whichever stream delivers the last line decides _Message.
        /// </summary>
        private void HandleCMDError(object sender, DataReceivedEventArgs e)
        {
            if (e != null && e.Data != null)
            {
                if (e.Data.Trim() != "")
                {
                    if (e.Data.ToLower().Contains("error") || e.Data.ToLower().Contains("fail")) _Success = false;
                    _Progress = 100d;
                    _Message = e.Data;
                }
            }
        }
    }
}
