/*
 * Receives the duplex callbacks from the proxy service and re-raises tool-change, annotation and
 * contact data as events. Every callback, KeepAlive included, sets a flag that
 * ConnectionShouldExpire reads and clears, so a caller polling it can tell whether anything
 * arrived between two polls.
 */
using SBSDKProxyCommon;
using SBSDKUtilities;
using SBSDKComWrapperLib;
using DraveZo;
using System.ServiceModel;

namespace SBSDKUtilities
{
    /// <summary>
    /// With UseSynchronizationContext off, callbacks run on service threads instead of being posted
    /// to the opening thread's synchronization context, so handlers must marshal to a UI thread
    /// themselves.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    class SBSDKProxyCallback : ISBSDKProxyCallback
    {

        public event _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler PointerTypeChanged;
        public event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        public event ProcessContactHandler OnMultiPointContact;

        bool bReceivedMsg;

        public void XMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            bReceivedMsg = true;
            if (PointerTypeChanged != null)
            {
                PointerTypeChanged(iBoardNumber, bstrXMLTool);
            }
            Logger.Log(LogLevel.Error, "SBSDKProxyClient:XMLToolChange", "CALLBACK bstrXMLTool is {0}", bstrXMLTool);
        }

        public void ContactData(int hWnd, short iState, int lTimeStamp, int iId, float fX, float fY)
        {
            bReceivedMsg = true;
            // A hover (state 4) is no contact: as a ContactType it would read as FAKE_CLICK.
            if (OnMultiPointContact != null && iState != (short)_SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_HOVER)
            {
                OnMultiPointContact(hWnd, (ContactType)iState, lTimeStamp, iId, fX, fY, 0, 0, 0, 0, 0, 0, 0, 0);
            }
        }

        public void XMLAnnotation(string xmlAnnot)
        {
            bReceivedMsg = true;
            if (OnXMLAnnotation != null)
            {
                OnXMLAnnotation(xmlAnnot);
            }
        }

        public void KeepAlive()
        {
            bReceivedMsg = true;
        }

        /// <summary>
        /// True only when no callback arrived since the previous call; each call clears the flag,
        /// so traffic followed by silence gives false, then true.
        /// </summary>
        public bool ConnectionShouldExpire()
        {
            bool ret = !bReceivedMsg;
            bReceivedMsg = false;
            return ret;
        }
    }
}
