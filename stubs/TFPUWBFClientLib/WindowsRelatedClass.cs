// Stand-in for the fingerprint service's COM library (TFPUWBFClientLib): the Windows account calls.
// A plain stand-in for sign-in: the account facts come from the process's WindowsIdentity, and the
// Windows password is kept as a hash in the stand-in's store file, never set on the real account.
using System;
using System.Diagnostics;
using System.Security.Principal;

namespace TFPUWBFClientLib
{
    public class WindowsRelatedClass : IWindowsRelated
    {
        public void IsAdminProcess(ref int isAdmin)
        {
            isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator) ? 1 : 0;
        }

        public void GetCurrentUserName(ref string domainName, ref string userName)
        {
            domainName = Environment.UserDomainName;
            userName = Environment.UserName;
        }

        public int IsBuiltInAccount()
        {
            SecurityIdentifier user = WindowsIdentity.GetCurrent().User;
            return user != null && user.IsWellKnown(WellKnownSidType.AccountAdministratorSid) ? 1 : 0;
        }

        public int IsGuestAccount()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            return identity.IsGuest || (identity.User != null && identity.User.IsWellKnown(WellKnownSidType.AccountGuestSid)) ? 1 : 0;
        }

        public void VerifyWindowsPassword(string password)
        {
            // Until a password is set, the empty password verifies.
            if ((Store.Data.WindowsPasswordHash ?? Store.Hash(string.Empty)) != Store.Hash(password))
            {
                throw Store.Error(0x80040267);
            }
            Store.PasswordGiven = true;
        }

        public void SetWindowsPassword(string password)
        {
            Store.Data.WindowsPasswordHash = Store.Hash(password);
            Store.Save();
            Store.PasswordGiven = true;
        }

        public void StartProcess(int runAsAdmin, string arguments, string fileName)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = true,
                Verb = runAsAdmin != 0 ? "runas" : string.Empty
            });
        }
    }
}
