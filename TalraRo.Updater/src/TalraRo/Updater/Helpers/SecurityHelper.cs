using System;
using System.Security.Principal;

namespace TalraRo.Updater.Helpers
{
    internal static class SecurityHelper
    {
        /// <summary>
        /// Whether this process runs with administrator rights; <paramref name="defaultValue"/> when
        /// the system cannot tell.
        /// </summary>
        public static bool IsAdmin(bool defaultValue)
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
