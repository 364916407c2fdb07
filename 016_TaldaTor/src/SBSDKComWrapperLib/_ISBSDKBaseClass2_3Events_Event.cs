/*
 * Declares the .NET event view of a COM source interface, so subscribers attach handlers with +=
 * and ComEventInterface routes them to that interface's callbacks.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SBSDKComWrapperLib {
    [ComImport, TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_Event"), ComEventInterface(typeof(_ISBSDKBaseClass2_3Events), typeof(_ISBSDKBaseClass2_3Events))]
    public interface _ISBSDKBaseClass2_3Events_Event {
        event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;
        event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
    }

    /// <summary>
    /// Subscribers to OnMultiPointContact receive only an integer count from each callback.
    /// </summary>
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler([In] int iCount);
}
