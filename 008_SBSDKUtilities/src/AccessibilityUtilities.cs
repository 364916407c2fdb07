using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using Accessibility;
using System.Security;
using System.Security.Permissions;

namespace SBSDKUtilities
{
    public class AccessibilityUtilities
    {
        [DllImport("oleacc.dll")]
        public static extern uint GetRoleText(uint dwRole, [Out] StringBuilder lpszRole, uint cchRoleMax);

        [DllImport("oleacc.dll")]
        public static extern uint GetStateText(uint dwStateBit, [Out] StringBuilder lpszStateBit, uint cchStateBitMax);

        [DllImport("oleacc.dll")]
        public static extern uint WindowFromAccessibleObject([In]IAccessible pacc, ref IntPtr phwnd);

        [DllImport("oleacc.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object AccessibleObjectFromWindow([In] int hwnd, [In] int dwId, ref Guid riid);

        [DllImport("oleacc.dll")]
        internal static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint id, ref Guid iid, [In, Out, MarshalAs(UnmanagedType.IUnknown)] ref object ppvObject);

        [DllImport("oleacc.dll")]
        public static extern int AccessibleChildren(IAccessible paccContainer, int iChildStart, int cChildren, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]
        object[] rgvarChildren, ref int pcObtained);

        /// <summary>
        /// Recursively collects descendants whose role text equals roleText. With ignoreInvisible,
        /// invisible objects are neither added nor descended into, so their whole subtree is
        /// skipped.
        /// </summary>
        public static void GetAccessibleObjectListByRole(IAccessible objParent, string roleText, ref List<IAccessible> accessibleObjList, bool ignoreInvisible)
        {
            if (objParent != null)
            {
                IAccessible[] iAccs = GetAccessibleChildren(objParent);

                foreach (IAccessible iAcc in iAccs)
                {
                    //Get name and role
                     string role = null;
                     // If reading the role or state throws, role stays null and state 0, so the
                     // object is not matched but is still treated as visible and searched.
                     AccessiblityState state = 0;

                    try
                    {
                        uint roleId = Convert.ToUInt32(iAcc.get_accRole(0));
                        role = GetRoleText(roleId);
                        state = (AccessiblityState)iAcc.get_accState(0);
                    }
                    catch (Exception) { }

                    if (ignoreInvisible)
                    {
                        if (role == roleText && (state & AccessiblityState.STATE_SYSTEM_INVISIBLE) == 0)
                            accessibleObjList.Add(iAcc);
                    }
                    else
                    {
                        if (role == roleText)
                            accessibleObjList.Add(iAcc);
                    }

                    if (ignoreInvisible)
                    {
                        if ((state & AccessiblityState.STATE_SYSTEM_INVISIBLE) == 0)
                        {
                            GetAccessibleObjectListByRole(iAcc, roleText, ref accessibleObjList, ignoreInvisible);
                        }
                    }
                    else
                    {
                        GetAccessibleObjectListByRole(iAcc, roleText, ref accessibleObjList, ignoreInvisible);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an array sized by accChildCount; entries AccessibleChildren does not fill stay
        /// null, and a child count that cannot be read gives an empty array.
        /// </summary>
        public static IAccessible[] GetAccessibleChildren(Accessibility.IAccessible objAccessible)
        {
            int count = 0;

            try
            {
                count = objAccessible.accChildCount;
            }
            catch (Exception)
            {
                count = 0;
            }

            IAccessible[] accessibleChildren = new IAccessible[count];
            object[] children = new object[count];

            int visual = 0;

            if (count != 0)
            {
                AccessibleChildren(objAccessible, 0, count, children, ref visual);
                for (int i = 0; i < count; i++)
                    accessibleChildren[i] = children[i] as IAccessible;
            }
            return accessibleChildren;
        }
              
        /// <summary>
        /// Fills a 1024-character buffer with the localized role name; callers compare against text
        /// such as "page tab", so the match depends on the system language.
        /// </summary>
        internal static string GetRoleText(uint roleId)
        {
            uint num = 1024;
            StringBuilder lpszRole = new StringBuilder((int)num);
            GetRoleText(roleId, lpszRole, num);

            return lpszRole.ToString();
        }
    }
}
