using System;
using System.Collections.Generic;
using Accessibility;

namespace SBSDKUtilities
{
    /// <summary>
    /// Wraps a ribbon's accessible tree and lists its visible, named page tabs in tree order. The
    /// home tab index constants are positions in that list for each Office version.
    /// </summary>
    public class AccessibleRibbon
    {
        public const int HomeTabIndexExcel2013 = 0;
        public const int HomeTabIndexWord2013 = 0;
        public const int HomeTabIndexPPT2013 = 0;
        public const int HomeTabIndexExcel2010 = 2;
        public const int HomeTabIndexWord2010 = 6;        
        public const int HomeTabIndexPPT2010 = 10;
        public const int HomeTabIndexExcel2010_WIN7 = 0;
        public const int HomeTabIndexWord2010_WIN7 = 0;
        public const int HomeTabIndexPPT2010_WIN7 = 0;
        public const int HomeTabIndexExcel2007 = 0;
        public const int HomeTabIndexWord2007 = 0;
        public const int HomeTabIndexPPT2007 = 0;

        private IAccessible _iAcc;
        private List<AccessibleItem> _tabList = new List<AccessibleItem>();

        public AccessibleRibbon(IAccessible iAcc)
        {
            _iAcc = iAcc;
            LoadTabInfo();
        }

        /// <summary>
        /// Switch to the tab by index
        /// </summary>
        /// <param name="tabIndex">The index of tabs</param>
        public void ShowTab(int tabIndex)
        {
            if (tabIndex < 0 || tabIndex >= _tabList.Count)
                return;

            AccessibleItem tab = _tabList[tabIndex];

            if (tab != null && ((tab.State & AccessiblityState.STATE_SYSTEM_HASPOPUP) == 0))
                tab.Invoke();
        }

        /// <summary>
        /// The list is built once in the constructor; later ribbon changes are not seen.
        /// </summary>
        private void LoadTabInfo()
        {
            List<AccessibleItem> allTabs = GetAllUIItemsOfType("page tab", true);
            foreach (AccessibleItem tab in allTabs)
            {
                if (!String.IsNullOrEmpty(tab.Name))
                {
                    _tabList.Add(tab);
                }
            }
        }

        private List<AccessibleItem> GetAllUIItemsOfType(string typestr, bool ignoreInvisible)
        {
            List<AccessibleItem> accessibleItemList = new List<AccessibleItem>();
            List<IAccessible> accessibleObjList = new List<IAccessible>();

            //Get all the accessible control by role
            AccessibilityUtilities.GetAccessibleObjectListByRole(_iAcc, typestr, ref accessibleObjList, ignoreInvisible);

            //Convert iAccessible to accessible item
            foreach (IAccessible iAcc in accessibleObjList)
            {
                AccessibleItem accessibleObj = new AccessibleItem(iAcc);
                accessibleItemList.Add(accessibleObj);
            }

            return accessibleItemList;
        }
    }
}
