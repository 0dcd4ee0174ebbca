using System;
using System.Diagnostics;
using System.Management;

namespace Obdanix.Helper
{
    /// <summary>Process helpers of the solver monitors.</summary>
    public static class ProcessUtils
    {
        /// <summary>
        /// Kills the child processes of a process that carry the given program name (and their own
        /// children).
        /// </summary>
        public static void KillChildProcessByName(int parentId, string name)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, Name FROM Win32_Process WHERE ParentProcessId=" + parentId))
                {
                    foreach (ManagementObject child in searcher.Get())
                    {
                        int id = Convert.ToInt32(child["ProcessId"]);
                        KillChildProcessByName(id, name);
                        if (string.IsNullOrEmpty(name) || string.Equals(Convert.ToString(child["Name"]), name, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                Process.GetProcessById(id).Kill();
                            }
                            catch (ArgumentException)
                            {
                            }
                        }
                    }
                }
            }
            catch (PlatformNotSupportedException)
            {
            }
        }
    }
}
