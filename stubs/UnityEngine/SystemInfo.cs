// Stand-in for Unity 4's UnityEngine (not the real engine): SystemInfo with a device id stable for the machine.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        private static string _deviceId;

        // SHA-1 of the machine and user names, as 40 hex digits.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId == null)
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in hash)
                        {
                            sb.Append(b.ToString("x2"));
                        }
                        _deviceId = sb.ToString();
                    }
                }
                return _deviceId;
            }
        }
    }
}
