using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Rentalor.Common
{
    /// <summary>
    /// This PC's id: the Base64 SHA-256 of Windows' machine GUID (of the machine name where there is
    /// none), the same on every call.
    /// </summary>
    public class MachineIdGenerator : IMachineIdGenerator
    {
        public string Generate()
        {
            var machineGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
            using (var sha256 = SHA256.Create())
            {
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(machineGuid ?? Environment.MachineName)));
            }
        }
    }
}
