using System;
using Accessibility;

namespace SBSDKUtilities
{
    /// <summary>
    /// Snapshot of an accessible object's name, value, state and role taken at construction; each
    /// property that throws is left at its default.
    /// </summary>
    public class AccessibleItem
    {
        private string _name = null;
        private string _value = null;
        private AccessiblityState _state;
        private string _role = null;
        private IAccessible _iAcc;

        public string Name
        {
            get { return _name; }
        }

        public string value
        {
            get { return _value; }
        }

        public AccessiblityState State
        {
            get { return _state; }
        }

        public string Role
        {
            get { return _role; }
        }

        public AccessibleItem(IAccessible iAcc)
        {
            _iAcc = iAcc;

            if (_iAcc != null)
                SetAccessibleProperties();
        }

        private void SetAccessibleProperties()
        {
            try
            {
                _name = _iAcc.get_accName(0);
            }
            catch (Exception) { }
            try
            {
                _value = _iAcc.get_accValue(0);
            }
            catch (Exception) { }

            //Get state
            try
            {
                _state = (AccessiblityState)_iAcc.get_accState(0);
            }
            catch (Exception) { }

            //Get roletext
            try
            {
                uint roleId = Convert.ToUInt32(_iAcc.get_accRole(0));
                _role = AccessibilityUtilities.GetRoleText(roleId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the object's default action; returns false when there is no object or the action
        /// throws.
        /// </summary>
        public bool Invoke()
        {
            bool retVal = false;

            if (_iAcc != null)
            {
                if (_iAcc != null)
                {
                    try
                    {
                        _iAcc.accDoDefaultAction(0);
                        retVal = true;
                    }
                    catch (Exception)
                    {
                        retVal = false;
                    }
                }
            }
            return retVal;
        }
    }
}
