#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    using Microsoft.Office.Core;

    /// <summary>
    ///The SlideShowView object represents the point of display of a slide
    ///</summary>
    [ComImport]
    [TypeIdentifierAttribute()]
    [GuidAttribute("91493459-5A91-11CF-8700-00AA0060263B")]
    public interface SlideShowView {
    
        /// <summary>
        ///Returns a <see cref='Slide'/> object that represents the currently displayed slide.
        ///</summary>
        Slide Slide {
            // The DispId must match the member's dispatch ID in the type library, because calls
            // made through late binding go by this number rather than by the property name.
            [DispId(2004)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    
        /// <summary>
        ///Sets or returns whether the mouse pointer appears during a slide show.         Read/write.
        ///</summary>
        PpSlideShowPointerType PointerType {
            // The getter and setter share DispId 2005, which is the usual way COM pairs property
            // get and put accessors under one dispatch ID.
            [DispId(2005)]
            get;
            [DispId(2005)]
            [param: InAttribute()]
            set;
        }
    
        /// <summary>
        ///Sets or returns the current state of the slide show. Can be one of the PpSlideShowState constants.
        ///</summary>
        PpSlideShowState State {
            // Reading and writing State go through the same DispId 2006, so a new value set here
            // is what later reads return.
            [DispId(2006)]
            get;
            [DispId(2006)]
            [param: InAttribute()]
            set;
        }
    
        /// <summary>
        ///Returns a <see cref='Slide'/> object that represents the last slide viewed.
        ///</summary>
        Slide LastSlideViewed {
            // MarshalAs Interface hands the caller a COM interface pointer wrapped as Slide, not a
            // copied value.
            [DispId(2010)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    
        /// <summary>
        ///Returns a <see cref='ColorFormat'/> object that specifies the color of the pointer.
        ///</summary>
        Microsoft.Office.Interop.PowerPoint.ColorFormat PointerColor {
            // This property has only a getter, so the pointer's colour is changed through the
            // returned ColorFormat, not by assigning a new object here.
            [DispId(2012)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        ///See NewPowerPoint::SlideShowView.Next.
        ///</summary>
        [DispId(2019)]
        void Next();

        /// <summary>
        ///See NewPowerPoint::SlideShowView.Previous.
        ///</summary>
        [DispId(2020)]
        void Previous();

        /// <summary>
        ///See NewPowerPoint::SlideShowView.GotoSlide.
        ///</summary>
        [DispId(2021)]
        void GotoSlide([InAttribute()] int Index, [InAttribute()] Microsoft.Office.Core.MsoTriState ResetSlide = Microsoft.Office.Core.MsoTriState.msoTrue);
        
        /// <summary>
        ///See NewPowerPoint::SlideShowView.Exit.
        ///</summary>
        [DispId(2025)]
        void Exit();

        /// <summary>
        ///See NewPowerPoint::SlideShowView.GotoClick.
        ///</summary>
        [DispId(2028)]
        void GotoClick([InAttribute()] int Index);

        /// <summary>
        ///See NewPowerPoint::SlideShowView.GetClickIndex.
        ///</summary>
        [DispId(2029)]
        int GetClickIndex();
    }
}
