using System;
using System.Security.Principal;

namespace Lorvolin.Common.Administrator
{
    class CAdministrator
    {
        /// <summary>
        /// Check that the current user runs with administrator rights.
        /// </summary>
        /// <returns>true : administrator</returns>
        public bool CheckAuthority()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
