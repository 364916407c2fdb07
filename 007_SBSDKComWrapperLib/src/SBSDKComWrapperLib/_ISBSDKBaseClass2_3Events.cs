/*
 * Declares the events the SDK object raises: annotation XML, board status changes, tool change XML
 * with its board number, and multi-point contact counts. The dispatch-only source interface
 * carries the DispIds the object calls. The _Event interface exposes the same four callbacks as
 * .NET events through ComEventInterface. Each delegate below repeats its dispatch method's
 * signature, so handlers receive the same arguments.
 */
#pragma warning disable 1591

namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1049:TypesThatOwnNativeResourcesShouldBeDisposable", Justification="Generated code.")]
    [ComImport()]
    [TypeIdentifier()]
    [Guid("27EA596B-A82F-4BD3-B011-6E43729FC650")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISBSDKBaseClass2_3Events
    {
        
        /// <summary>
        /// PreserveSig keeps the signature exactly as declared, with no HRESULT translation, and
        /// the XML arrives marshalled from a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(7)]
        void OnXMLAnnotation([In()][MarshalAs(UnmanagedType.BStr)] string bstrXMLAnnotation);
        
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(18)]
        void OnBoardStatusChange();
        
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(19)]
        void OnXMLToolChange([In()]int iBoardNumber, [In()][MarshalAs(UnmanagedType.BStr)] string bstrXMLTool);
        
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(35)]
        void OnMultiPointContact([In()] int iCount);
    }
    
    /// <summary>
    /// Clients receive the callbacks by subscribing to these events. The TypeIdentifier scope and
    /// name must stay as given so that the embedded type matches its library counterpart.
    /// </summary>
    [ComImport()]
    [ComEventInterface(typeof(_ISBSDKBaseClass2_3Events), typeof(_ISBSDKBaseClass2_3Events))]
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_Event")]
    public interface _ISBSDKBaseClass2_3Events_Event
    {
        
		event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        
		event _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler OnBoardStatusChange;
        
		event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;

		event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
    }
    
    /// <summary>
    /// Each delegate's parameters and marshalling must match its dispatch method, or the callback
    /// arguments will not arrive as declared.
    /// </summary>
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler([In()][MarshalAs(UnmanagedType.BStr)] string bstrXMLAnnotation);
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler();
    
    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler([In()]int iBoardNumber, [In()][MarshalAs(UnmanagedType.BStr)] string bstrXMLTool);

    [TypeIdentifier("1ecc296c-a20e-4788-8ae7-07aee7c6adc7", "SBSDKComWrapperLib._ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler")]
    public delegate void _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler([In()] int iCount);
}
