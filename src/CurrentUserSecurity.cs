/*
 * Decides whether the current Windows user holds given file system rights on a file or directory
 * by reading its access control list. The constructor captures the process identity and a
 * principal for it once. Both HasAccess overloads fetch explicit and inherited rules as SIDs and
 * hand them to a shared evaluator. The evaluator scans the rules that name the user or one of the
 * user's groups and resolves explicit and inherited allow and deny entries by precedence.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PasteToWord
{
    class CurrentUserSecurity
    {
        WindowsIdentity _currentUser;
        WindowsPrincipal _currentPrincipal;

        public CurrentUserSecurity()
        {
            _currentUser = WindowsIdentity.GetCurrent();
            _currentPrincipal = new WindowsPrincipal(_currentUser);
        }

        /// <summary>
        /// Rules are requested with identities as SecurityIdentifier, so the evaluator can cast
        /// each rule's identity to a SID.
        /// </summary>
        public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
        {
            // Get the collection of authorization rules that apply to the directory.
            AuthorizationRuleCollection acl = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            return HasFileOrDirectoryAccess(right, acl);
        }

        public bool HasAccess(FileInfo file, FileSystemRights right)
        {
            // Get the collection of authorization rules that apply to the file.
            AuthorizationRuleCollection acl
                = file.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            return HasFileOrDirectoryAccess(right, acl);
        }

        /// <summary>
        /// A deny rule counts if it shares any bit with the requested rights, but an allow rule
        /// counts only if it alone covers every requested bit; asking for Read|Write, a rule
        /// allowing only Read is ignored while a rule denying only Write blocks.
        /// </summary>
        private bool HasFileOrDirectoryAccess(FileSystemRights right, AuthorizationRuleCollection acl)
        {
            bool allow = false;
            bool inheritedAllow = false;
            bool inheritedDeny = false;

            for (int i = 0; i < acl.Count; i++)
            {
                var currentRule = (FileSystemAccessRule)acl[i];
                // If the current rule applies to the current user.
                if (_currentUser.User.Equals(currentRule.IdentityReference) ||
                    _currentPrincipal.IsInRole((SecurityIdentifier)currentRule.IdentityReference))
                {

                    if (currentRule.AccessControlType.Equals(AccessControlType.Deny))
                    {
                        if ((currentRule.FileSystemRights & right) > 0)
                        {
                            if (currentRule.IsInherited)
                            {
                                inheritedDeny = true;
                            }
                            else
                            { // Non inherited "deny" takes overall precedence.
                                return false;
                            }
                        }
                    }
                    else if (currentRule.AccessControlType
                                             .Equals(AccessControlType.Allow))
                    {

                        if ((currentRule.FileSystemRights & right) == right)
                        {
                            if (currentRule.IsInherited)
                            {
                                inheritedAllow = true;
                            }
                            else
                            {
                                allow = true;
                            }
                        }
                    }
                }
            }
            // The loop runs to the end before this check, so an explicit deny appearing after an
            // explicit allow still returns false.
            if (allow)
            { // Non inherited "allow" takes precedence over inherited rules.
                return true;
            }
            // With no explicit allow, access needs an inherited allow and no inherited deny; if no
            // rule matches at all, the result is false.
            return inheritedAllow && !inheritedDeny;
        }
    }
}
