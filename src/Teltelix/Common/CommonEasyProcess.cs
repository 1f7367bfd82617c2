/*
 * Starts an executable with its own folder as the working directory. It can then block until the
 * new process's main window is visible or the process has exited, polling every 10 ms through
 * WaitSleep.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Teltelix.Common
{
    public class EasyProcess
    {
        [DllImport("user32")]
        private static extern bool IsWindowVisible(IntPtr hWnd);
        public static Process StartExe(string path, bool is_window_show = true)
        {
            // GetDirectory needs a backslash in path; without one it throws before any process
            // starts.
            Process process = Process.Start(new ProcessStartInfo
            {
                FileName = path,
                WorkingDirectory = CommonFiles.GetDirectory(path),
            });
            // if window show
            if (is_window_show)
            {
                while (!process.HasExited && !IsWindowVisible(process.MainWindowHandle))
                {
                    WaitSleep.Do(10);
                }
            }
            return process;
        }

    }

    public class WaitSleep
    {
        public static void Do(int time)
        {
            // The caller blocks on task.Wait for the whole sleep, so this pauses it just as a
            // direct sleep would.
            Task task = Task.Factory.StartNew(() => _Sleep_Task(time)); task.Wait();
        }
        private static void _Sleep_Task(int time)
        {
            Thread.Sleep(time);
        }
    }
}
