/*
 * Holds only public string constants for the Office side: two message names, the subtypes and
 * three overlay commands. WindowRegistrationRequest and OverlayMessage repeat the text of the
 * same-named constants in DraveZo.CommsStrings.
 */
using System.Windows;

namespace TorneNex
{
    /// <summary>
    /// Class to hold string constants for communication between the
    /// Office add-in and Capture service.
    /// </summary>
    public class CommsStringsOffice
    {
        /// <summary>
        /// Messages
        /// </summary>
        public const string WindowRegistrationRequest = "WindowRegistrationRequest";
        public const string OverlayMessage = "OverlayMessage";



        /// <summary>
        /// Message subtypes.
        /// </summary>
        public const string AwareSubTypePensBubble = "showchoosecolorbubble";
        /// <summary>
        /// Subtype texts mix all-lowercase values such as "showeraserbubble" with mixed-case ones
        /// such as "ChangeToolToEraser", so each must keep its exact casing for a case-sensitive
        /// comparison to match.
        /// </summary>
        public const string AwareSubTypeEraserBubble = "showeraserbubble";
        public const string AwareSubTypePensRibbon = "ShowPensRibbon";
        public const string AwareSubTypeToolChooseColor = "ChangeToolChooseColor";
        public const string AwareSubTypeNoOfficePensTab = "noofficepenstab";
        public const string AwareSubTypeResetOfficePensTab = "resetofficepenstab";
        public const string AwareSubTypeShutdown = "addinshuttingdown";
        public const string AwareSubTypeToolSelect = "ChangeToolToSelect";
        public const string AwareSubTypeToolPen = "ChangeToolToPen";
        public const string AwareSubTypeToolHighlighter = "ChangeToolToHighlighter";
        public const string AwareSubTypeToolEraser = "ChangeToolToEraser";

        /// <summary>
        /// ShowOverlay, HideOverlay and ClearAllInk sit outside the subtype heading, and each
        /// identifier matches its text.
        /// </summary>
        public const string ShowOverlay = "ShowOverlay";
        public const string HideOverlay = "HideOverlay";
        public const string ClearAllInk = "ClearAllInk";
    }
}
