// Stand-in for the maker's QuareFen.Windows.MsDeviceId (not available here): a stable id of this machine, hashed
// (from the registry MachineGuid on Windows, /etc/machine-id elsewhere), the same for every run and user.
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace QuareFen.Windows
{
    public static class MsDeviceId
    {
        private static readonly string[] MachineIdFiles = { "/etc/machine-id", "/var/lib/dbus/machine-id" };
        private static string deviceId;

        /// <summary>The SHA-256 of the machine's id, as lowercase hex; never throws.</summary>
        public static string GetDeviceId()
        {
            if (deviceId == null)
            {
                var machineId = ReadMachineId();
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(machineId));
                    deviceId = string.Concat(hash.Select(b => b.ToString("x2")));
                }
            }

            return deviceId;
        }

        private static string ReadMachineId()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                               .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        if (key?.GetValue("MachineGuid") is string machineGuid && machineGuid.Length > 0)
                        {
                            return machineGuid;
                        }
                    }
                }
                else
                {
                    foreach (var file in MachineIdFiles)
                    {
                        if (File.Exists(file))
                        {
                            var machineId = File.ReadAllText(file).Trim();
                            if (machineId.Length > 0)
                            {
                                return machineId;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable id falls back to the machine name below.
            }

            return Environment.MachineName;
        }
    }
}
