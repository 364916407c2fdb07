/*
 * Turns each fixed English source text into the text shown to users: every getter hands its source
 * string to the singleton returned by LocalizationUtils.GetInstance() and returns what comes back.
 * The two private routes differ only after the lookup. GetTranslatedString returns the result as
 * is. GetTranslatedStringWithFormatting passes it to ReplaceFormatting, which calls
 * GetNextFormatIndex in a loop to find the leftmost "%s" or "%d" and replace it with the next
 * numbered placeholder. The class declares no fields and shares no state between calls, so
 * properties can be read in any order. The route a property uses decides whether its caller must
 * run the result through String.Format, and with how many arguments.
 */
#region Using Directives

using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

#endregion

namespace DraveZo
{
	/// <summary>
	/// Holds every user-facing string as a static read-only property. Each getter translates its
	/// text on every read rather than storing the result. Texts that take runtime values go through
	/// GetTranslatedStringWithFormatting, so callers receive numbered .NET placeholders for
	/// String.Format. The other texts are returned exactly as translated.
	/// </summary>
	public class StringConstants
	{
		#region constants
		
		/// <summary>
		/// Every getter below translates anew on each access. Read the property at the moment the
		/// text is needed rather than storing it, or later changes in LocalizationUtils will not
		/// show.
		/// </summary>
		public static String STR_SMART_NOTE_TITLE
		{
			get
			{
				// Only the first argument decides the returned title. The description is dropped
				// inside GetTranslatedString, so rewording it changes nothing at runtime.
				return GetTranslatedString ( "SMART Note", "Visible Title for all SMART Notes" );
			}
		}
		
		/// <summary>
		/// This source text and the one in STR_SETTINGS_LAUNCH_BUTTON_START differ only in the case
		/// of one letter. Each property passes its own spelling, so editing either one changes only
		/// what that property looks up.
		/// </summary>
		public static String STR_ACTIVATEVELLEVIO
		{
			get
			{
				return GetTranslatedString ( "Turn on VelleVio", "Setting to turn VelleVio Layer on for a window" );
			}
		}
		
		/// <summary>
		/// Plain route with no placeholder conversion. Any "%" or brace in the translated name
		/// would reach the caller as written.
		/// </summary>
		public static String STR_VELLEVIO
		{
			get
			{
				return GetTranslatedString ( "VelleVio", "label to enable VelleVio on office applications and label of the group box in the VelleVio PowerPoint Toolbar menu" );
			}
		}
		
		/// <summary>
		/// Its description contrasts it with STR_VELLEVIO. Both are plain lookups, so neither
		/// result needs String.Format.
		/// </summary>
		public static String STR_MICROSOFT_INK
		{
			get
			{
				return GetTranslatedString ( "Microsoft Ink", "label to disable VelleVio on office applications" );
			}
		}
		
		/// <summary>
		/// The property name and the returned text do not match. STR_CURSOR yields the word
		/// "Select", while STR_CURSOR_TOOL yields "Select Tool", so callers must choose by property
		/// name, not by the text they expect.
		/// </summary>
		public static String STR_CURSOR
		{
			get
			{
				return GetTranslatedString ( "Select", "Label for selecting the cursor tool" );
			}
		}
		
		/// <summary>
		/// Each tool label from STR_CURSOR through STR_ERASER takes the plain route and needs no
		/// arguments.
		/// </summary>
		public static String STR_PEN
		{
			get
			{
				return GetTranslatedString ( "Pen", "Label for selecting the pen tool" );
			}
		}
		
		public static String STR_CALLIGRAPHIC
		{
			get
			{
				return GetTranslatedString ( "Calligraphic Ink", "Setting to turn on calligraphic ink" );
			}
		}
		
		public static String STR_HIGHLIGHTER
		{
			get
			{
				return GetTranslatedString ( "Highlighter", "Label for selecting the highlighter tool" );
			}
		}
		
		public static String STR_ERASER
		{
			get
			{
				return GetTranslatedString ( "Eraser", "Label for selecting the eraser tool" );
			}
		}
		
		public static String STR_CURSOR_TOOL
		{
			get
			{
				return GetTranslatedString ( "Select Tool", "Label for selection tool in Office PowerPoint" );
			}
		}
		
		/// <summary>
		/// Not related to the STR_COLOR_ properties further down, which return lowercase color
		/// words meant for insertion into tooltip patterns. This one is a standalone label.
		/// </summary>
		public static String STR_COLOR_SELECT
		{
			get
			{
				return GetTranslatedString ( "Select Color", "Label for color selection in Office PowerPoint" );
			}
		}
		
		/// <summary>
		/// The same word appears inside longer texts such as STR_OFFICE_RF_NOMSINK. Those are
		/// separate source strings, so translating this label does not change them.
		/// </summary>
		public static String STR_CAPTURE 
		{
			get
			{
				return GetTranslatedString ( "Capture", "Menu item for launching the captire tool" );
			}
		}
		
		/// <summary>
		/// STR_UNDO and STR_REDO are independent lookups. Nothing in this class pairs them, so each
		/// result depends only on its own source text.
		/// </summary>
		public static String STR_UNDO
		{
			get
			{
				return GetTranslatedString ( "Undo", "Menu item for Undoing the last action" );
			}
		}
		
		public static String STR_REDO
		{
			get
			{
				return GetTranslatedString ( "Redo", "Menu item for redoing the last undone action" );
			}
		}
		
		/// <summary>
		/// The name mentions all ink, but the text passed is the shorter "Clear Ink". Only that
		/// source text shapes the returned label.
		/// </summary>
		public static String STR_CLEARALLINK
		{
			get
			{
				return GetTranslatedString ( "Clear Ink", "Menu item for cleaing the ink" );
			}
		}
		
		/// <summary>
		/// The name says options while the source text says "Settings". The source text is what
		/// goes to the lookup, so renaming the property would not change the label.
		/// </summary>
		public static String STR_OPTIONS 
		{
			get
			{
				return GetTranslatedString ( "Settings", "Menu item for launching the advanced Settings dialog" );
			}
		}
		
		/// <summary>
		/// The main help label. The document viewer has its own longer help text in STR_SIDVM_HELP,
		/// which is looked up separately.
		/// </summary>
		public static String STR_HELP
		{
			get
			{
                return GetTranslatedString ( "Help", "Menu item for launching help" );
			}
		}
		
		/// <summary>
		/// The three trailing periods are part of the source text, so the menu's ellipsis comes
		/// from the translation, not from the caller. They also keep this text distinct from
		/// STR_ABOUT_TITLE, whose source lacks them.
		/// </summary>
		public static String STR_ABOUT 
		{
			get
			{
				return GetTranslatedString ( "About VelleVio...", "Menu item for launching about dialog" );
			}
		}
		
		/// <summary>
		/// STR_INKOFF and STR_USEAPPINK carry the same description text. Since descriptions never
		/// reach the lookup, that sharing has no effect on either result.
		/// </summary>
		public static String STR_INKOFF
		{
			get
			{
				return GetTranslatedString ( "VelleVio is OFF.", "message for turn off vellevio" );
			}
		}
		
		public static String STR_USEAPPINK
		{
			get
			{
				return GetTranslatedString ( "Use the application's ink tools.", "message for turn off vellevio" );
			}
		}

        /// <summary>
        /// Has no final period and differs in wording from STR_PEN_NOTI. The two are different
        /// source strings and translate independently.
        /// </summary>
        public static String STR_OFFICE_PENS_MESSAGE
        {
            get
            {
                return GetTranslatedString("Use the Microsoft Office Pens ribbon for colors", "Message to notify user that they will have to switch to the Pens ribbon to change pen color");
            }
        }
		
		public static String STR_EXIT
		{
			get
			{
				return GetTranslatedString ( "Exit", "Menu item for exiting VelleVio" );
			}
		}
		

		/// <summary>
		/// A title for a save dialog. Unlike STR_SAVEAS_GRAPHICS it contains no '|' separator, so
		/// it can be used as returned.
		/// </summary>
		public static String STR_SAVEAS_CAPTURE
		{
			get
			{
				return GetTranslatedString ( "Save Capture as Image", "Title for save as dialogue.");
			}
		}

		/// <summary>
		/// Goes through the plain route, so the '*' and '|' characters reach the caller exactly as
		/// the lookup returns them. The formatting route would leave them alone as well, since it
		/// rewrites only "%s" and "%d".
		/// </summary>
		public static String STR_SAVEAS_GRAPHICS
		{
			get
			{
				// This is a file dialog filter: the part before "|" is the label shown to the
				// user, and the part after it is the pattern. A translation must keep "|*.png"
				// intact, or the filter no longer parses as a label and pattern pair.
				return GetTranslatedString ( "Portable Network Graphics|*.png", "Graphics file type");
			}
		}

		/// <summary>
		/// If the lookup hands back the source unchanged, GetNextFormatIndex finds "%s" at index 13
		/// and the two characters there become "{0}". The next search starts at index 14, finds
		/// nothing and ends the loop.
		/// </summary>
		public static String STR_NOTIFY_CAPTURE_TO
		{
			get
			{
				// Converted to "Capturing to {0}". The caller supplies the location as the single
				// argument.
				return GetTranslatedStringWithFormatting ( "Capturing to %s", "Message displayed in the notification dialogue for the Capture feature to show where to store the Capture file");
			}
		}
		#endregion about window		

		#region about window

		/// <summary>
		/// The empty description here gives the same lookup as a filled one would, because
		/// GetTranslatedString forwards an empty description in every case.
		/// </summary>
		public static String STR_ABOUT_TITLE
		{
			get { return GetTranslatedString ( "About VelleVio", "" ); }
		}

		public static String STR_ABOUT_DESC
		{
			get { return GetTranslatedString ( "VelleVio enables you to write and draw digital ink in the applications you use the most with your SMART interactive product.", "" ); }
		}

	    public static String STR_ABOUT_COPYRIGHT
		{
            // The "\n" splits the notice onto two lines where it is displayed.
            get { return GetTranslatedString("(C) 1995-2014 Example Corp.\nAll rights reserved.", ""); }
		}

	    /// <summary>
	    /// The about window's four section labels, STR_ABOUT_LABEL_DESC through
	    /// STR_ABOUT_LABEL_SUPPORT, are separate plain lookups with no placeholders.
	    /// </summary>
	    public static String STR_ABOUT_LABEL_DESC
		{
			get { return GetTranslatedString ( "Description", "" ); }
		}

		public static String STR_ABOUT_LABEL_LISC
		{
			get { return GetTranslatedString ( "License", "" ); }
		}

		public static String STR_ABOUT_LABEL_IP
		{
			get { return GetTranslatedString ( "Intellectual Property", "" ); }
		}

		public static String STR_ABOUT_LABEL_SUPPORT
		{
			get { return GetTranslatedString ( "Technical Support", "" ); }
		}

		/// <summary>
		/// The trailing colon is part of the source text. Whatever punctuation the translation
		/// returns is what the label shows; the caller adds none.
		/// </summary>
		public static String STR_ABOUT_CONTACT
		{
            get { return GetTranslatedString("Contact Support:", ""); }
		}

		/// <summary>
		/// Even this value passes through the lookup. What is displayed is the translated text, not
		/// necessarily the literal written here.
		/// </summary>
		public static String STR_ABOUT_WEB
		{
			get { return GetTranslatedString ( "vendor.example/contactsupport", "" ); }
		}

		/// <summary>
		/// Contact details take the plain route, like STR_ABOUT_WEB, and are returned as
		/// translated.
		/// </summary>
		public static String STR_ABOUT_PHONE
		{
			get { return GetTranslatedString( "Phone: 1.800.555.0100 or +1.555.555.0199", "" ); }
		}

		/// <summary>
		/// Callers need exactly three arguments for the converted pattern. With fewer,
		/// String.Format throws a FormatException when it reaches a placeholder that has no
		/// argument.
		/// </summary>
		public static String STR_ABOUT_VERSION
		{
			// Converted to "Version {0} {1} {2} ", which needs three String.Format arguments. The
			// trailing space is part of the source text and therefore part of the lookup.
			get { return GetTranslatedStringWithFormatting( "Version %s %s %s ", "" ); }
		}

		public static String STR_ABOUT_ADDR
		{
			// Each "\n" starts a new line of the postal block as it is displayed.
			get { return GetTranslatedString( "Example Corp\n100 Sample Street\nAnytown, ST 00000\nCOUNTRY", "" ); }
		}

		/// <summary>
		/// The trademark signs are ordinary characters of the source string handed to the lookup.
		/// The plain route adds no processing of its own.
		/// </summary>
		public static String STR_ABOUT_LEGAL
		{
			get { return GetTranslatedString( "PDF technology in VelleVio™ is powered by PDFNet SDK, (C) 2001-2011 PDFTron™ Systems Inc., and distributed by Example Corp under license.", ""); }
		}
		#endregion about

		#region viewer
		/// <summary>
		/// These viewer zoom labels are separate from the SIDVM menu texts such as
		/// STR_SIDVM_ZOOM_TO_FIT, which have different source strings and are looked up
		/// independently.
		/// </summary>
		public static String STR_VIEWER_FITWIDTH
		{
			get
			{
				return GetTranslatedString ( "Fit Width", "Zoom context menu item, fits the PDF document to the width of the viewer" );
			}
		}
		
		public static String STR_VIEWER_FITPAGE
		{
			get
			{
				return GetTranslatedString ( "Fit Page", "Zoom context menu item, fits the PDF document to the size of the viewer" );
			}
		}
		
		/// <summary>
		/// The four dock labels from here to STR_VIEWER_BOTTOM are independent plain lookups. No
		/// property links a label to a dock position, so callers make that mapping themselves.
		/// </summary>
		public static String STR_VIEWER_LEFT
		{
			get
			{
				return GetTranslatedString ( "Left", "Dock context menu item, dock left" );
			}
		}
		
		public static String STR_VIEWER_RIGHT
		{
			get
			{
				return GetTranslatedString ( "Right", "Dock context menu item, dock right" );
			}
		}
		
		public static String STR_VIEWER_TOP
		{
			get
			{
				return GetTranslatedString ( "Top", "Dock context menu item, dock top" );
			}
		}
		
		public static String STR_VIEWER_BOTTOM
		{
			get
			{
				return GetTranslatedString ( "Bottom", "Dock context menu item, dock bottom" );
			}
		}
		
		/// <summary>
		/// Returns "Two Page View", while the SIDVM menus use "Two Pages" and "Facing Pages". These
		/// are separate source strings and may translate differently.
		/// </summary>
		public static String STR_VIEWER_FACING
		{
			get
			{
				return GetTranslatedString ( "Two Page View", "Set page presentation mode to facing for 2-up view" );
			}
		}

        /// <summary>
        /// The viewer's password prompt draws on three plain lookups: a title, a field label and an
        /// error line.
        /// </summary>
        public static String STR_VIEWER_PW_TITLE
        {
            get
            {
                return GetTranslatedString("Password Required", "Title of the password prompt dialog");
            }
        }

        public static String STR_VIEWER_PW_LABEL
        {
            get
            {
                return GetTranslatedString("Password:", "Label of the password field");
            }
        }
		
		public static String STR_VIEWER_PW_ERROR
		{
			get
			{
				return GetTranslatedString ( "Incorrect password. Please try again.", "Error msg when password is incorrect" );
			}
		}
		
		/// <summary>
		/// A generic error title. The numbered STR_VIEWER_ERROR_ properties hold message bodies,
		/// and their numbers exist only in the names; nothing here indexes them.
		/// </summary>
		public static String STR_VIEWER_ERROR
		{
			get
			{
				return GetTranslatedString ( "Error", "Title for error messages" );
			}
		}
		
		public static String STR_VIEWER_ERROR_1
		{
			get
			{
				return GetTranslatedString ( "This file will close because it is no longer available.", "Error in the document viewer when the file that was opened is removed (USB key)" );
			}
		}
		
		public static String STR_VIEWER_ERROR_2
		{
			get
			{
				return GetTranslatedString ( "You are unable to open the file you selected because it is not a valid PDF or image file.", "Error displayed when the file can not be read" );
			}
		}

        public static String STR_VIEWER_ERROR_3
        {
            get
            {
				return GetTranslatedString ( "A security error prevents opening this file.", "Error displayed when a security exception is thrown when opening the PDF document.");
            }
        }
        
		/// <summary>
		/// No placeholder is present, so the message cannot include a file name. Any name must be
		/// shown by the caller elsewhere.
		/// </summary>
		public static String STR_VIEWER_INFORMATION_CANNOTSAVE
		{
			get
			{
				return GetTranslatedString ( "The file may be read-only or in use by another program.", "Tell the user that the file cannot be saved because either the file is opened by another app or its writing permission is not granted." );
			}
		}

		/// <summary>
		/// Only the single word is translated. Joining it with a window title is left to the
		/// caller, since no pattern in this class contains it.
		/// </summary>
		public static String STR_VIEWER_TITLE_UNTITLED_DOCUMENT
		{
			get
			{
				return GetTranslatedString ( "Untitled", "The window title is VelleVio Document Viewer - Untitled" );
			}
		}

		/// <summary>
		/// Title of the save prompt whose body comes from STR_VIEWER_CLOSESAVE_MSGBOX_TEXT. Only
		/// the body is a pattern; this title needs no arguments.
		/// </summary>
		public static String STR_VIEWER_CLOSESAVE_MSGBOX_TITLE
		{
			get
			{
				return GetTranslatedString ( "Save Before Closing", "Title for the message box" );
			}
		}

		/// <summary>
		/// Example: if the lookup returns the source unchanged and the argument is "Report.pdf",
		/// String.Format gives: Do you want to save the changes to "Report.pdf"?
		/// </summary>
		public static String STR_VIEWER_CLOSESAVE_MSGBOX_TEXT
		{
			get
			{
				// Converted to "Do you want to save the changes to \"{0}\"?", with the document
				// name as the single argument. The escaped quotes are part of the text.
				return GetTranslatedStringWithFormatting ( "Do you want to save the changes to \"%s\"?", "Text displayed in the message box" );
			}
		}

		#endregion

		// flyout
		public static String STR_FLYOUT_DEFAULT_TOOLTIP
		{
			get
			{
				return GetTranslatedString( "VelleVio's current tool", "Default tooltip if it doesn't get set otherwise.");
			}
		}
		
		
		/// <summary>
		/// The flyout tooltips come in three sets: mouse, finger and pen. In each set the
		/// WITH_COLOR entry is the only one that needs an argument, and its NO_COLOR partner is
		/// plain text for use when no color word is supplied.
		/// </summary>
		public static String STR_FLYOUT_MOUSE_PEN_WITH_COLOR
		{
			get
			{
				// Converted to "The mouse writes in {0} ink.". The argument is expected to be a
				// color word such as those from the STR_COLOR_ properties.
				return GetTranslatedStringWithFormatting( "The mouse writes in %s ink.", "Tooltip from the flyout when mouse is assigned to a known color pen");
			}
		}
		
		public static String STR_FLYOUT_MOUSE_PEN_NO_COLOR
		{
			get
			{
				return GetTranslatedString( "The mouse writes in ink.", "Tooltip from the flyout when the mouse is assigned to an unknown color pen");
			}
		}
		
		/// <summary>
		/// Yellow and green have whole sentences of their own rather than a pattern with a color
		/// argument, so each color phrase is translated as a unit. The _OTHER text names no color.
		/// </summary>
		public static String STR_FLYOUT_MOUSE_HIGHLIGHTER_YELLOW
		{
			get{
				return GetTranslatedString( "The mouse highlights in yellow.", "Tooltip from the flyout when the mouse is assigned to yellow highlighter");
			}
		}

		public static String STR_FLYOUT_MOUSE_HIGHLIGHTER_GREEN
		{
			get{
				return GetTranslatedString( "The mouse highlights in green.", "Tooltip from the flyout when the mouse is assigned to green highlighter");
			}
		}
		
		public static String STR_FLYOUT_MOUSE_HIGHLIGHTER_OTHER
		{
			get{
				return GetTranslatedString( "The mouse highlights.", "Tooltip from the flyout when the mouse is assigned to something other than yellow or green highlighter");
			}
		}
		

		public static String STR_FLYOUT_MOUSE_ERASER
		{
			get{
				return GetTranslatedString( "The mouse erases ink.", "Tooltip from the flyout when the mouse is assigned to green highlighter");
			}
		}		
				
		/// <summary>
		/// Example: if both lookups return their sources unchanged, String.Format on this pattern
		/// with STR_COLOR_BLUE's "blue" gives "Touch writes in blue ink."
		/// </summary>
		public static String STR_FLYOUT_FINGER_PEN_WITH_COLOR
		{
			get
			{
				// Converted to "Touch writes in {0} ink.", taking one color argument.
				return GetTranslatedStringWithFormatting( "Touch writes in %s ink.", "Tooltip from the flyout when finger is assigned to a known color pen");
			}
		}
		
		public static String STR_FLYOUT_FINGER_PEN_NO_COLOR
		{
			get
			{
				return GetTranslatedString( "Touch writes in ink.", "Tooltip from the flyout when the finger is assigned to an unknown color pen");
			}
		}
		
		public static String STR_FLYOUT_FINGER_HIGHLIGHTER_YELLOW
		{
			get{
				return GetTranslatedString( "Touch highlights in yellow.", "Tooltip from the flyout finger the mouse is assigned to yellow highlighter");
			}
		}

		public static String STR_FLYOUT_FINGER_HIGHLIGHTER_GREEN
		{
			get{
				return GetTranslatedString( "Touch highlights in green.", "Tooltip from the flyout finger the mouse is assigned to green highlighter");
			}
		}
		
		public static String STR_FLYOUT_FINGER_HIGHLIGHTER_OTHER
		{
			get{
				return GetTranslatedString( "Touch highlights.", "Tooltip from the flyout when the finger is assigned to green highlighter");
			}
		}
		

		public static String STR_FLYOUT_FINGER_ERASER
		{
			get{
				return GetTranslatedString( "Touch erases ink.", "Tooltip from the flyout when the finger is assigned to green highlighter");
			}
		}

		/// <summary>
		/// Only the pen set has a selection tooltip. None of the mouse or finger properties has a
		/// counterpart.
		/// </summary>
		public static String STR_FLYOUT_PEN_CURSOR
		{
			get
			{
				return GetTranslatedString( "The pen selects.", "Tooltip from the flyout when pen is assigned to selection");
			}
		}
		
		/// <summary>
		/// The argument should already be translated, such as a STR_COLOR_ value, because
		/// String.Format inserts it verbatim into the translated pattern.
		/// </summary>
		public static String STR_FLYOUT_PEN_PEN_WITH_COLOR
		{
			get
			{
				// Converted to "The pen writes in {0} ink.", taking one color argument.
				return GetTranslatedStringWithFormatting( "The pen writes in %s ink.", "Tooltip from the flyout when pen is assigned to a known color pen");
			}
		}
		
		public static String STR_FLYOUT_PEN_PEN_NO_COLOR
		{
			get
			{
				return GetTranslatedString( "The pen writes in ink.", "Tooltip from the flyout when the pen is assigned to an unknown color pen");
			}
		}
		
		public static String STR_FLYOUT_PEN_HIGHLIGHTER_YELLOW
		{
			get{
				return GetTranslatedString( "The pen highlights in yellow.", "Tooltip from the flyout when the pen is assigned to yellow highlighter");
			}
		}

		public static String STR_FLYOUT_PEN_HIGHLIGHTER_GREEN
		{
			get{
				return GetTranslatedString( "The pen highlights in green.", "Tooltip from the flyout when the pen is assigned to green highlighter");
			}
		}
		
		public static String STR_FLYOUT_PEN_HIGHLIGHTER_OTHER
		{
			get{
				return GetTranslatedString( "The pen highlights.", "Tooltip from the flyout when the pen is assigned to green highlighter");
			}
		}
		

		public static String STR_FLYOUT_PEN_ERASER
		{
			get{
				return GetTranslatedString( "The pen erases ink.", "Tooltip from the flyout when the pen is assigned to green highlighter");
			}
		}

		
		// widgets in the ppt toolbar
		public static String STR_PPT_INK_TOOLS
		{
			get
			{
				// Every PPT toolbar label from here through STR_PPT_NEXT is a plain lookup except
				// STR_PPT_PAGE_NUMBER, which alone takes the formatting route.
				return GetTranslatedString( "PowerPoint Ink Tools", "Button for users to view PowerPoint's ink tools menu" );
			}			
		}
		
		public static String STR_PPT_MENU
		{
			get
			{
				return GetTranslatedString( "PowerPoint Menu", "Button for users to use PowerPoint's menu" );
			}			
		}
		
		public static String STR_PPT_NEW_SLIDE
		{
			get
			{
				return GetTranslatedString( "New Slide", "Button for users to be able to add a new slide" );
			}			
		}
		
		public static String STR_PPT_END_SHOW
		{
			get
			{
				return GetTranslatedString( "End Show", "Button for users to end the presentation" );
			}			
		}
		
		/// <summary>
		/// Example: String.Format on the converted pattern with 3 and 12 puts "3", "of" and "12" on
		/// three lines.
		/// </summary>
		public static String STR_PPT_PAGE_NUMBER
		{
			get
			{
				// After conversion this becomes "{0}\nof\n{1}", which needs two arguments. The
				// newlines stack the three parts on separate lines of the toolbar label.
				return GetTranslatedStringWithFormatting( "%d\nof\n%d", "Page a of b" );
			}			
		}
		
		/// <summary>
		/// A plain word with no placeholder, unlike STR_PPT_PAGE_NUMBER beside it, so it is used
		/// without String.Format.
		/// </summary>
		public static String STR_PPT_PAGE_NUMBER_END
		{
			get
			{
				return GetTranslatedString( "End", "Shows that you're on the end slide of the presentation" );
			}			
		}
		
		public static String STR_PPT_POINTER
		{
			get
			{
				return GetTranslatedString( "Pointer", "Toggles the pointer arrow on and off" );
			}			
		}
		
		public static String STR_PPT_PREVIOUS
		{
			get
			{
				return GetTranslatedString( "Previous", "Button for users to go to the previous slide" );
			}			
		}
		
		public static String STR_PPT_NEXT
		{
			get
			{
				return GetTranslatedString( "Next", "Button for users to go to the next slide" );
			}			
		}

		public static String STR_TRANSPARENT_TOOLBAR
		{
			get
			{
				return GetTranslatedString( "Transparent Toolbar", "Option to allow users to make the toolbar transparent" );
			}			
		}
		
		public static String STR_PPT_POINTER_INSTRUCTION
		{
			get
			{
				return GetTranslatedString( "Touch anywhere to set the location of the pointer.", "Instruction to direct users to touch anywhere on the SMART board to set the initial location of the Pointer.");
			}			
		}
		
		public static String STR_PPT_SLIDE_NO_TEXT
		{
			get
			{
				// This text already uses a .NET placeholder, so it goes through the plain lookup.
				// Passing it through the formatting path would leave it unchanged anyway, since it
				// contains no "%s" or "%d".
				return GetTranslatedString ( "Slide {0}", "Tells the user what slide they are on" );
			}
		}

        /// <summary>
        /// Example: if the lookup returns the source unchanged, String.Format with 4 and "Intro"
        /// gives "Slide 4 - Intro".
        /// </summary>
        public static String STR_PPT_SLIDE_TEXT
		{
			get
			{
				// Takes two String.Format arguments, {0} followed by {1}. The plain lookup keeps
				// these braces as written.
				return GetTranslatedString ( "Slide {0} - {1}", "Tells the user what slide they are on" );
			}
		}

		public static String STR_VERTICAL_TOOLBAR
		{
			get
			{
				return GetTranslatedString ( "Vertical Toolbar", "Option to allow users to switch the position of toolbar" );
			}			
		}
		
		public static String STR_PPT_DISCARD
		{
			get
			{
				return GetTranslatedString ( "Discard", "Button to discard presentation ink" );
			}			
		}

		public static String STR_PPT_KEEP
		{
			get
			{
				return GetTranslatedString ( "Keep", "Button to keep presentation ink" );
			}			
		}
		
		/// <summary>
		/// The prompt goes with STR_PPT_KEEP and STR_PPT_DISCARD. All three are plain and
		/// independent, so the translation of the question does not adjust the button words.
		/// </summary>
		public static String STR_PPT_KEEP_INK_PROMPT
		{
			get
			{
				return GetTranslatedString ( "Do you want to keep your ink annotations?", "Prompt for keeping or discarding presentation ink" );
			}			
		}

		public static String STR_PPT_START_SHARING
		{
			get
			{
				return GetTranslatedString ( "Share Screen", "" );
			}
		}

		public static String STR_PPT_STOP_SHARING
		{
			get
			{
				return GetTranslatedString ( "Stop Sharing", "" );
			}
		}

        /// <summary>
        /// The color words are lowercase because they are inserted mid-sentence into the flyout
        /// tooltip patterns.
        /// </summary>
        public static String STR_COLOR_BLACK
        {
            get
            {
                return GetTranslatedString("black", "The colour black");
            }
        }

        public static String STR_COLOR_BLUE
        {
            get
            {
                return GetTranslatedString("blue", "The colour blue");
            }
        }

        /// <summary>
        /// The word "green" also appears inside the HIGHLIGHTER_GREEN tooltips. Those are separate
        /// source strings, so this property does not feed them.
        /// </summary>
        public static String STR_COLOR_GREEN
        {
            get
            {
                return GetTranslatedString("green", "The colour green.");
            }
        }

        public static String STR_COLOR_RED
        {
            get
            {
                return GetTranslatedString("red", "The colour red");
            }
        }

        public static String STR_MICROSOFT_OFFICE
        {
            get
            {
                return GetTranslatedString("Microsoft Office", "Microsoft Office");
            }
        }

        /// <summary>
        /// The NOBOARDS properties supply two message parts and two answers, STR_NOBOARDS_HIDE and
        /// STR_NOBOARDS_KEEP. Nothing here combines them, so the caller assembles the dialog.
        /// </summary>
        public static String STR_NOBOARDS_NO_BOARDS_CONNECTED
        {
            get
            {
                return GetTranslatedString("No SMART interactive products are connected.", "Appears on the VelleVio tool menu when the last board is disconnected");
            }
        }
        public static String STR_NOBOARDS_HIDE_OVERLAYS
        {
            get
            {
                return GetTranslatedString("Do you want to keep VelleVio on or erase all ink and hide all VelleVio toolbars?", "Appears on the VelleVio tool menu when the last board is disconnected");
            }
        }
        public static String STR_NOBOARDS_HIDE
        {
            get
            {
                return GetTranslatedString("Erase and Hide", "Option to close all VelleVio overlays when no boards are attached");
            }
        }
        public static String STR_NOBOARDS_KEEP
        {
            get
            {
                return GetTranslatedString("Keep On", "Option to keep all overlays when no boards are attached");
            }
        }

        /// <summary>
        /// The five STR_OFFICE_OVERLAY_ texts are separate plain lookups: a button label, a panel
        /// text, a warning, a touch hint and a one-time notice, each returned on its own.
        /// </summary>
        public static String STR_OFFICE_OVERLAY_BTN
        {
            get
            {
                return GetTranslatedString("Show Office Pens Tab", "Label for the pens tab button");
            }
        }

        public static String STR_OFFICE_OVERLAY_PANEL
        {
            get
            {
                return GetTranslatedString("Choose ink tools and colors from the Microsoft Office Pens tab when editing Microsoft Office documents.", "Label for the pens tab info panel");
            }
        }

        public static String STR_OFFICE_OVERLAY_WARN
        {
            get
            {
                return GetTranslatedString("The VelleVio plug-in for Microsoft Office wasn't found. Install the plug-in to draw and save ink in Microsoft Office documents.", "Warning string displayed when the office add-in isn't found");
            }
        }

        public static String STR_OFFICE_OVERLAY_TOUCH
        {
            get
            {
                return GetTranslatedString("Press here to learn more.", "Instructions to touch the dialog.");
            }
        }

        public static String STR_OFFICE_OVERLAY_ONCE
        {
            get
            {
                return GetTranslatedString("This message won't appear again.", "Indicated the warning dialog won't be shown again");
            }
        }

        /// <summary>
        /// The STR_OFFICE_RF_ messages each name a different cause. Each property just returns its
        /// fixed text, so choosing among them is the caller's job.
        /// </summary>
        public static String STR_OFFICE_RF_ACTIVATION
        {
            get
            {
                return GetTranslatedString("You're unable to add ink to this document because this copy of Microsoft Office isn't activated. Activate Microsoft Office to enable all the features of VelleVio.", "Message shown when VelleVio shuts off due to a non-activated Office installation");
            }
        }

        public static String STR_OFFICE_RF_READONLY
        {
            get
            {
                return GetTranslatedString("You're unable to add ink to this document because the file is read-only. Save the file to enable all the features of VelleVio.", "Message shown when the office add-ins shut down due to a read-only file");
            }
        }

        public static String STR_OFFICE_RF_FINAL
        {
            get
            {
                return GetTranslatedString("You're unable to add ink to this document because it's marked as final. Turn off Mark as Final to enable all the features of VelleVio.", "Message shown when the office add-ins shut down due to a file marked as final");
            }
        }

        public static String STR_OFFICE_RF_OTHER
        {
            get
            {
                return GetTranslatedString("VelleVio is unavailable because of an unknown error. Try restarting your computer to resolve this issue.", "Message shown when the office add-ins shut down due to an unknown reason");
            }
        }

        /// <summary>
        /// Differs from STR_OFFICE_RF_READONLY only by its opening clause about slide navigation.
        /// The two share a closing sentence but are separate source strings.
        /// </summary>
        public static String STR_OFFICE_PRES_RF
        {
            get
            {
                return GetTranslatedString("Slide navigation is disabled and you're unable to add ink to this document because the file is read-only. Save the file to enable all the features of VelleVio.", "Message show when starting a PPT presentation when VelleVio is running with reduced functionality.");
            }
        }

        public static String STR_OFFICE_RF_NOMSINK
        {
            get
            {
                return GetTranslatedString("Microsoft Ink is unavailable because this version of Microsoft Office doesn't have ink tools. Use VelleVio to write over the document, and then Capture to save your notes.", "Message shown when the office addin shuts down because Microsoft Ink is not present on the system");
            }
        }

        public static String STR_OFFICE_MAC_ADDIN_UNAVAILABLE
        {
            get
            {
                // The "\n" puts the restart advice on its own line.
                return GetTranslatedString("You're unable to use ink in Presentation mode because the VelleVio plug-in for Microsoft PowerPoint didn't install correctly.\nRestart your computer to resolve this issue.", "Message shown on start up of Mac Office Power Point when the VelleVio addin has not been properly installed");
            }
        }

        public static String STR_INSERT_PROMPT
        {
            get
            {
                // The "\n" forces the prompt onto two lines. The leading space of the second line
                // is part of the source text.
                return GetTranslatedString("Touch where you would like to\n insert this text:", "User prompt asking to select where ink converted to text will be inserted.");
            }
        }

        /// <summary>
        /// The generic button words STR_OK, STR_CANCEL, STR_YES and STR_NO use the plain route,
        /// each costing one lookup per read.
        /// </summary>
        public static String STR_OK
        {
            get
            {
                return GetTranslatedString("OK", "");
            }
        }

        public static String STR_CANCEL
        {
            get
            {
                return GetTranslatedString("Cancel", "");
            }
        }

        public static String STR_YES
        {
            get
            {
                return GetTranslatedString("Yes", "");
            }
        }

        public static String STR_NO
        {
            get
            {
                return GetTranslatedString("No", "");
            }
        }

        public static String STR_MARQUEE_PROMPT
        {
            get
            {
                return GetTranslatedString("Drag a box around the ink you want to select.", "User prompt asking to do marquee selection.");
            }
        }

        public static String STR_SIDV
        {
            get
            {
                return GetTranslatedString("VelleVio Document Viewer", "");
            }
        }

        /// <summary>
        /// The three plug-in names are separate lookups. The application name is written inside
        /// each source string, not inserted through a placeholder.
        /// </summary>
        public static String STR_EXCEL_ADDIN
        {
            get
            {
                return GetTranslatedString("Plug-in for Microsoft Excel", "");
            }
        }

        public static String STR_PPT_ADDIN
        {
            get
            {
                return GetTranslatedString("Plug-in for Microsoft PowerPoint", "");
            }
        }

        public static String STR_WORD_ADDIN
        {
            get
            {
                return GetTranslatedString("Plug-in for Microsoft Word", "");
            }
        }
        
        public static String STR_BACKGROUND_TRANSPARENCY
        {
            get
            {
                return GetTranslatedString("Background", "Label for the Notes background transparency selection");
            }
        }

        // office pen/eraser cameos
        public static String STR_PEN_NOTI
        {
            get
            {
                // STR_PEN_NOTI and STR_PEN_NOTI_BUTTON make up a notice and its button label. Both
                // are plain and read independently.
                return GetTranslatedString("Use the Microsoft Office Pens ribbon to choose ink colors.", "Notify text when changing tool to pen in office addin");
            }
        }

        public static String STR_PEN_NOTI_BUTTON
        {
            get
            {
                return GetTranslatedString("Choose Ink Colors", "Button label for opening the Ink Tools ribbon to choose pen colors in office addin");
            }
        }

        public static String STR_ERASER_NOTI
        {
            get
            {
                return GetTranslatedString("Using the Eraser", "Notify text when changing tool to eraser in office addin");
            }
        }

        public static String STR_ERASER_NOTI_EXPLAIN
        {
            get
            {

                // The short eraser notice and this longer explanation are looked up separately, so
                // either can be shown without the other.
                return GetTranslatedString("The Eraser tool erases entire ink notes, not parts of ink notes.", "Notify explain text when changing tool to eraser in office addin");
            }
        }

        #region Newly added from SIDV

        #region From Mac port

        public static String STR_SETTINGS_TITLE
        {
            get
            {
                return GetTranslatedString("VelleVio Settings", "Title of the settings application");
            }
        }

        /// <summary>
        /// Each of the three SISM menu texts writes the application name into its source string, so
        /// the About, Hide and Quit items are fully separate translations.
        /// </summary>
        public static String STR_SETTINGS_ABOUT_SISM
        {
            get
            {
                return GetTranslatedString("About VelleVio Settings", "Menu item title for the menu of VelleVio Settings of Mac OS X");
            }
        }

        public static String STR_SETTINGS_HIDE_SISM
        {
            get
            {
                return GetTranslatedString("Hide VelleVio Settings", "Menu item title for the menu of VelleVio Settings of Mac OS X");
            }
        }

        public static String STR_SETTINGS_QUIT_SISM
        {
            get
            {
                return GetTranslatedString("Quit VelleVio Settings", "Menu item title for the menu of VelleVio Settings of Mac OS X");
            }
        }


        #region ApplicationLaunchView
        /// <summary>
        /// The log-on checkbox label and its explanation in STR_SETTINGS_LAUNCH_LOGIN_TEXT are
        /// separate lookups. The explanation is a single source string of several sentences.
        /// </summary>
        public static String STR_SETTINGS_LAUNCH_LOGIN_TITLE
        {
            get
            {
                return GetTranslatedString("Start VelleVio when you log on", "Checkbox label, start VelleVio at login");
            }
        }

		public static String STR_SETTINGS_LAUNCH_LOGIN_TEXT
		{
			get
			{
				return GetTranslatedString ( "If you clear this check box, VelleVio doesn't start the next time you log on. You can draw in only SMART Notebook software and SMART Meeting Pro software. You're unable to create VelleVio Notes or draw over other applications. You can turn on VelleVio at any time through the Start menu.", "Descriptive text for above");
			}
		}

        /// <summary>
        /// The start and stop button texts are two lookups. Neither property reads any state, so
        /// switching between them is up to the caller.
        /// </summary>
        public static String STR_SETTINGS_LAUNCH_BUTTON_START
        {
            get
            {
                return GetTranslatedString("Turn On VelleVio", "Button to turn VelleVio on or off");
            }
        }

        public static String STR_SETTINGS_LAUNCH_BUTTON_STOP
        {
            get
            {
                return GetTranslatedString("Turn Off VelleVio", "Button to turn VelleVio on or off");
            }
        }
        #endregion
        #region MiscView
        public static String STR_SETTINGS_HELP_SISM
        {
            get
            {
                return GetTranslatedString("VelleVio Settings Help", "Menu item title for the Help menu of VelleVio Settings of Mac OS X");
            }
        }

        public static String STR_SETTINGS_FOREGROUND_ONLY
        {
            get
            {
                return GetTranslatedString("With no boards attached, show the VelleVio toolbar only on foreground windows or on windows that have ink on them", "");
            }
        }

        public static String STR_SETTINGS_FOREGROUND_TEXT
        {
            get
            {
                return GetTranslatedString("If you select this option, VelleVio toolbars will only appear on foreground windows or on windows that have ink on them.", "");
            }
        }

        /// <summary>
        /// The group title and its two options, STR_SETTINGS_HIDE_TOOLBAR_TEXT and
        /// STR_SETTINGS_SHOW_TOOLBAR_TEXT, are three independent lookups.
        /// </summary>
        public static String STR_SETTINGS_HIDE_TOOLBAR_GROUP_TITLE
        {
            get
            {
                return GetTranslatedString("When a SMART product is connected", "");
            }
        }

        public static String STR_SETTINGS_HIDE_TOOLBAR_TEXT
        {
            get
            {
                return GetTranslatedString("Show VelleVio toolbars only if a window has ink on it", "");
            }
        }

        public static String STR_SETTINGS_SHOW_TOOLBAR_TEXT
        {
            get
            {
                return GetTranslatedString("Always show VelleVio toolbars", "");
            }
        }

        public static String STR_SETTINGS_HIDE_TOOLBAR_VIDEO_TITLE
        {
            get
            {
                return GetTranslatedString("Hide VelleVio toolbars for full screen video", "Checkbox label, hide VelleVio toolbars for full screen video");
            }
        }

		public static String STR_SETTINGS_HIDE_TOOLBAR_VIDEO_TEXT
		{
			get
			{
				return GetTranslatedString ( "If you select this option, VelleVio toolbars are hidden when you play video in full screen with some applications. The toolbars appear briefly if you touch the video or draw ink on it.", "Descriptive text for above");
			}
		}

        public static String STR_SETTINGS_MINI_TOOLBAR_TITLE
        {
            get
            {
                return GetTranslatedString("Use the mini VelleVio Toolbar", "");
            }
        }

        public static String STR_SETTINGS_MINI_TOOLBAR_TEXT
        {
            get
            {
                return GetTranslatedString("If you select this option, VelleVio toolbars take up less space than the regular-sized toolbars but still provide the same options.", "");
            }
        }

        public static String STR_SETTINGS_APPLY
        {
            get
            {
                return GetTranslatedString("Apply", "");
            }
        }
        #endregion

        public static String STR_SETTINGS_PPT_SHOWTOOLBAR_TITLE
        {
            get
            {
                return GetTranslatedString("Show the VelleVio Toolbar for PowerPoint in Presentation mode", "Checkbox label, show the PPT Toolbar");
            }
        }

		public static String STR_SETTINGS_PPT_SHOWTOOLBAR_TEXT
		{
			get
			{
				return GetTranslatedString ( "If you clear this check box, the VelleVio Toolbar for PowerPoint doesn't appear in Presentation mode, but you can draw on slides and use gestures to navigate through slides.", "Descriptive text for above" );
			}
		}

		/// <summary>
		/// The orientation label keeps its colon in the source text. Its two choices are
		/// STR_SETTINGS_PPT_HORIZONTAL and STR_SETTINGS_PPT_VERTICAL, both distinct from
		/// STR_VERTICAL_TOOLBAR.
		/// </summary>
		public static String STR_SETTINGS_PPT_ORIENTATION
		{
			get{ return GetTranslatedString( "Default orientation:", "" ); }
		}

		public static String STR_SETTINGS_PPT_HORIZONTAL
		{
			get{ return GetTranslatedString( "Horizontal", "" ); }
		}

		public static String STR_SETTINGS_PPT_VERTICAL
		{
			get{ return GetTranslatedString( "Vertical", "" ); }
		}

		public static String STR_SETTINGS_PPT_DISABLENAV_TITLE
		{
			get{ return GetTranslatedString( "Disable slide navigation gestures in Microsoft PowerPoint Presentation mode", "Checkbox label, disable slide navigation gestures" ); }
		}

		/// <summary>
		/// A long multi-sentence text passed as one source string, so a translation replaces it as
		/// a whole.
		/// </summary>
		public static String STR_SETTINGS_PPT_DISABLENAV_TEXT
		{
			get{ return GetTranslatedString( "If you select this option, you disable the slide navigation gestures in PowerPoint Presentation mode, such as double-tapping to advance slides. This prevents items, like jacket sleeves and watches from accidentally advancing slides. If you disable the slide navigation gestures, you can use the on-screen tools to navigate the slides instead.", "Descriptive text, disable slide navigation gestures" ); }
		}

		public static String STR_SETTINGS_PPT_USEPRESENTERVIEW_TITLE
		{
			get{ return GetTranslatedString( "Use Presenter View when presenting on multiple displays", "Checkbox label, enable for presenter view" ); }
		}

		/// <summary>
		/// The double space after the first sentence belongs to the source string passed to the
		/// lookup.
		/// </summary>
		public static String STR_SETTINGS_PPT_USEPRESENTERVIEW_TEXT
		{
			get { return GetTranslatedString("Use this option if you are using multiple displays and want presenter view to be displayed.  VelleVio turns this off by default since ink can be drawn over the slideshow but not the presenter view.", "Description, enable for presenter view"); }
		}
				
		public static String STR_SETTINGS_OPACITY_LBL
		{
			get
			{ 
				return GetTranslatedString( "VelleVio Note opacity", "Settings - opacity label" );
			}
		}
		
		public static String STR_SETTINGS_OPACITY_TEXT
		{
			get
			{
				return GetTranslatedString( "The lower the opacity, the more transparent the notes.", "Settings - opacity explanatory text" );
			}
		}
		
		public static String STR_TRANSPARENT_NB_NOTIFICATION 
		{
			get
			{
				return GetTranslatedString("VelleVio is disabled when SMART Notebook software is in Transparent mode.", "Message shown when SMART Notebook enters Transparent Background view");
			}
		}
				
		public static String STR_SETTINGS_DROP_SHADOW_CHECK
		{
			get
			{
				return GetTranslatedString("Use drop shadows on VelleVio", "Checkbox label in settings for drop shadows");
			}
		}

		public static String STR_SETTINGS_DROP_SHADOW_LBL
		{
			get
			{
				return GetTranslatedString("This option gives the ink a more 3D appearance.  If you clear this check box, it could increase performance on slower computers.", "Explanatory text for drop shadow checkbox");
			}
		}

		#endregion

         #region SettingsView and SettingsViewTest

	    /// <summary>
	    /// Same plain translated-text getter pattern as the rest of the class.
	    /// </summary>
	    public static String STR_SETTINGS_HIDEOFFICEPENERASERPOPUPS_CHK 
			{ 
				// This checkbox text and the explanation below share a description. Only their
				// different source texts set the results apart.
				get {
					return GetTranslatedString("Hide VelleVio pop-up windows for Microsoft Office pens and erasers in Edit mode", "Label to allow the user to hide VelleVio popups for Office Pens and Erasers");
				}
			}

	    public static String STR_SETTINGS_HIDEOFFICEPENERASERPOPUPS_LBL 
			{ 
				get {
					return GetTranslatedString("Use this option to disable any VelleVio pop-up windows that appear when you use Microsoft Office pens and erasers. Notifications about file permissions and statuses will still appear.", "Label to allow the user to hide VelleVio popups for Office Pens and Erasers");
				}
			}

	    /// <summary>
	    /// Three navigation labels, general, office and troubleshooting, each a plain lookup. The
	    /// troubleshooting texts further down are separate strings.
	    /// </summary>
	    public static String STR_SETTINGS_NAV_LBL_GENERAL 
			{ 
				get {
					return GetTranslatedString("General Settings", "Settings navigation label");
				}
			}

	    public static String STR_SETTINGS_NAV_LBL_OFFICE 
			{ 
				get {
					return GetTranslatedString("Microsoft Office Settings", "Settings navigation label");
				}

			}

	    public static String STR_SETTINGS_NAV_LBL_TROUBLESHOOTING 
			{ 
				get {
					return GetTranslatedString("Troubleshooting", "Settings navigation label");
				}
			}

        public static String STR_SETTINGS_DELETEAFTERCONVERT_LBL
        {
            get
            {
                return GetTranslatedString("Erase ink after it's converted to text", "Settings checkbox label");
            }
        }

        public static String STR_SETTINGS_DELETEAFTERCONVERT_TEXT
        {
            get
            {
                return GetTranslatedString("This option automatically erases your ink after you insert it as text in an application.", "Settings checkbox description");
            }
        }
        #endregion
        
  
        #region WritingAppearanceView

        public static String STR_SETTINGS_DETAILED_INKTHICKNESS_LBL
 		{ 
			get { 
				return GetTranslatedString("Use detailed ink thicknesses", "");
			}
		}

        public static String STR_SETTINGS_DETAILED_INKTHICKNESS_TEXT
		{ 
			get { 
				return GetTranslatedString("This option gives you access to more ink thicknesses in the VelleVio Toolbar.", "");
			}
            
		}

		#endregion

        #region WritingAppearanceView
        /// <summary>
        /// The group title and its two choices with their explanations, five properties in all,
        /// pass empty descriptions and return fixed text.
        /// </summary>
        public static String STR_SETTINGS_MSEDITMODE_GBX
		{
			get
			{
				return GetTranslatedString ( "In Microsoft Office Edit mode, use the following by default:" , "" );
			}
		}

        public static String STR_SETTINGS_MSEDITMODE_VELLEVIO_CHK
		{
			get
			{
				return GetTranslatedString ( "VelleVio so that my ink doesn't permanently affect my content" , "" );
			}
		}

		public static String STR_SETTINGS_MSEDITMODE_VELLEVIO_LBL
		{
			get
			{
				return GetTranslatedString ( "This option ensures that you don't write directly in your documents and affect the content. This is useful if you're highlighting important points or drawing attention to content. You can use Capture to save any notes." , "" );
			}
		}

		public static String STR_SETTINGS_MSEDITMODE_MSINK_CHK
		{
			get
			{
				return GetTranslatedString ( "Microsoft Ink so that my ink is written and saved directly in my content" , "" );
			}
		}

		public static String STR_SETTINGS_MSEDITMODE_MSINK_LBL
		{
			get
			{
				return GetTranslatedString ( "This option enables you to write directly in your documents. This is useful if you're reviewing or making changes to content. You can save the document to save any notes or drawings.", "" );
			}
		}
		#endregion

		#region Misc

		public static String STR_SETTINGS_ALWAYSON_GROUP_LBL
		{
			get{ return GetTranslatedString( "When you aren't connected to a SMART product", "" ); }
		}

		public static String STR_SETTINGS_ALWAYSON_OPTION_FIRST
		{
			get{ return GetTranslatedString( "Choose whether VelleVio stays on and visible", "" ); }
		}

		public static String STR_SETTINGS_ALWAYSON_OPTION_SECOND
		{
			get{ return GetTranslatedString( "Always keep VelleVio on and visible", "" ); }
		}

		public static String STR_SETTINGS_ALWAYSON_OPTION_SECOND_DESC
		{
			get{ return GetTranslatedString( "If you select this option, VelleVio toolbars appear only on the active window and any windows that have ink on them. Some VelleVio features are available only when you're connected to a SMART product.", "" ); }
		}
		#endregion

        #region ConfigureUIView
        public static String STR_SETTINGS_INKANDNOTES_TITLE
		{
			get { return GetTranslatedString( "Ink and Notes", "" ); } 
		}
		#endregion

        #region Notes

        public static String STR_COPY
		{
			get { return GetTranslatedString("Copy", "");}
		}

		public static String STR_CUT
		{
			get { return GetTranslatedString("Cut", "");}
		}

		public static String STR_DELETE
		{
			get { return GetTranslatedString("Delete", "");}
		}

		public static String STR_CONVERT_TO_TEXT
		{
			get { return GetTranslatedString("Convert to Text", ""); }
		}

		public static String STR_SELECTALL
		{
			get{ return GetTranslatedString ( "Select All", "" ); }
		}

		/// <summary>
		/// The name says deselect, but the text looked up is "Select None". The source text, not
		/// the name, shapes the label.
		/// </summary>
		public static String STR_DESELECTALL
		{
			get{ return GetTranslatedString ( "Select None", "" ); }
		}

		public static String STR_CONTEXT_SELECTMULTIPLE
		{
			// Context menu label, kept next to the other selection labels used by notes.
			get{ return GetTranslatedString ( "Select Multiple", "" ); }
		}

		public static String STR_VIDEO_NOTIFICATION
		{
			get { return GetTranslatedString("The toolbar hides during video playback but appears after the next touch.", "Shown to user when VelleVio Toolbar is displayed over a video window then disappears"); }
		}
		#endregion

		/// <summary>
		/// The on and off status lines are two separate lookups. Neither property checks the
		/// component state, so the caller picks one.
		/// </summary>
		public static String STR_SETTING_TROUBLESHOOTING_TABLETPC_ON
		{
			get
			{
				return GetTranslatedString ( "Tablet PC Components are turned on", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_TABLETPC_OFF
		{
			get
			{
				return GetTranslatedString ( "Tablet PC Components are turned off", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_TABLETPC_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "Tablet PC Components are turned off on your computer. If you want to enable full functionality of VelleVio in Microsoft Office applications, turn on Tablet PC Components and then restart your computer.", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_TABLETPC_TURNONBTN
		{
			get
			{
				return GetTranslatedString ( "Turn on Tablet PC Components", "" );
			}
		}

		/// <summary>
		/// This and the NO_TOOLS variant end with the token inside parentheses. After conversion
		/// the closing parenthesis follows the placeholder directly, as in "... ink tools ({0})".
		/// </summary>
		public static String STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_HAS_TOOLS
		{
			get
			{
                // Converted to a single-placeholder pattern, {0}, for the Windows version text.
                return GetTranslatedStringWithFormatting("The installed version of Windows has built-in ink tools (%s)", "");
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_NO_TOOLS
		{
			get
			{
                // Converted to a single-placeholder pattern, {0}, for the Windows version text.
                return GetTranslatedStringWithFormatting("The installed version of Windows doesn't have built-in ink tools (%s)", "");
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_WINDOWSVERSION_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "Microsoft Ink isn't available in this version of Windows. Use VelleVio to write over documents and Capture to save your notes. To use Microsoft Ink, you must have a Windows Vista, Windows 7 or Windows 8 operating system.", "" );
			}
		}

		/// <summary>
		/// A plain variant without a version. The two properties below insert the version through a
		/// placeholder instead.
		/// </summary>
		public static String STR_SETTING_TROUBLESHOOTING_OFFICEVERSION
		{
			get
			{
				return GetTranslatedString ( "This version of Microsoft Office has built-in ink tools", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_INSTALLED
		{
			get
			{
                // Converted so that the Office version appears in place of {0}.
                return GetTranslatedStringWithFormatting("This version of Microsoft Office (%s) has built-in ink tools", "");
			}
		}

		/// <summary>
		/// The placeholder sits mid-sentence, so a translation may move it. ReplaceFormatting still
		/// numbers it {0} wherever it lands, because it is the only token.
		/// </summary>
		public static String STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_NOT_INSTALLED
		{
			get
			{
                // Converted so that the Office version appears in place of {0}.
                return GetTranslatedStringWithFormatting("This version of Microsoft Office (%s) doesn't have built-in ink tools", "");
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_OFFICE_NOT_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "Microsoft Office applications are installed on this computer" , "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_OFFICE_NOT_INSTALLED_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "No Microsoft Office applications are installed on this computer.", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_OFFICEVERSION_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "Microsoft Ink isn't available in this version of Office. Use VelleVio to write over documents and Capture to save your notes. To use Microsoft Ink, you must have Office 2007 or later.", "" );
			}
		}

		/// <summary>
		/// Each plug-in has an installed line, a not-installed line and an explanation. PPT, Word
		/// and Excel form three such triples, all plain lookups.
		/// </summary>
		public static String STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for PowerPoint is installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_NOT_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for PowerPoint isn't installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_PPTPLUGIN_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for PowerPoint isn't installed. Without the plug-in, VelleVio is available in Edit mode but not in Presentation mode. Install the plug-in or install VelleVio again to resolve this issue.", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for Word is installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_NOT_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for Word isn't installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_WORDPLUGIN_EXPLAIN
		{
			get
			{
				// This text and STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_EXPLAIN differ only in the
				// plug-in name, yet each is its own source string and is translated separately.
				return GetTranslatedString ( "The VelleVio plug-in for Word isn't installed. Without the plug-in, you can use VelleVio to write or draw over applications and Capture to save your notes but the plug-in is needed to use SMART Pens with Microsoft ink.  Install the plug-in or install VelleVio again to resolve this issue.", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for Excel is installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_NOT_INSTALLED
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for Excel isn't installed", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_EXCELPLUGIN_EXPLAIN
		{
			get
			{
				return GetTranslatedString ( "The VelleVio plug-in for Excel isn't installed. Without the plug-in, you can use VelleVio to write or draw over applications and Capture to save your notes but the plug-in is needed to use SMART Pens with Microsoft ink.  Install the plug-in or install VelleVio again to resolve this issue.", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_HOWTOINSTALLPLUGIN
		{
			get
			{
				return GetTranslatedString ( "How to install the plug-in", "" );
			}
		}

		public static String STR_SETTING_TROUBLESHOOTING_ABOUTINK
		{
			get
			{
				return GetTranslatedString ( "About VelleVio", "" );
			}
		}

        /// <summary>
        /// The six menu titles from here to STR_SIDVM_WINDOW are single words with the same
        /// description, so only the source text distinguishes their results.
        /// </summary>
        public static String STR_SIDVM_FILE
        {
            get
            {
                return GetTranslatedString("File", "Menu title");
            }
        }

        public static String STR_SIDVM_EDIT
        {
            get
            {
                return GetTranslatedString("Edit", "Menu title");
            }
        }

        public static String STR_SIDVM_VIEW
        {
            get
            {
                return GetTranslatedString("View", "Menu title");
            }
        }

        public static String STR_SIDVM_GO
        {
            get
            {
                return GetTranslatedString("Go", "Menu title");
            }
        }

        public static String STR_SIDVM_TOOLS
        {
            get
            {
                return GetTranslatedString("Tools", "Menu title");
            }
        }

        public static String STR_SIDVM_WINDOW
        {
            get
            {
                return GetTranslatedString("Window", "Menu title");
            }
        }

        /// <summary>
        /// The About, Hide and Quit items name the viewer inside each source string, while Hide
        /// Others and Show All are generic words.
        /// </summary>
        public static String STR_SIDVM_ABOUT_SIDV
        {
            get
            {
                return GetTranslatedString("About VelleVio Document Viewer", "Menu item title for the menu of VelleVio Document Viewer of Mac OS X");
            }
        }

        public static String STR_SIDVM_HIDE_SIDV
        {
            get
            {
                return GetTranslatedString("Hide VelleVio Document Viewer", "Menu item title for the menu of VelleVio Document Viewer of Mac OS X");
            }
        }

        public static String STR_SIDVM_HIDE_OTHERS
        {
            get
            {
                return GetTranslatedString("Hide Others", "Menu item title for the menu of VelleVio Document Viewer");
            }
        }

        public static String STR_SIDVM_SHOW_ALL
        {
            get
            {
                return GetTranslatedString("Show All", "Menu item title for the menu of VelleVio Document Viewer");
            }
        }

        public static String STR_SIDVM_QUIT_SIDV
        {
            get
            {
                return GetTranslatedString("Quit VelleVio Document Viewer", "Menu item title for the menu of VelleVio Document Viewer of Mac OS X");
            }
        }

        public static String STR_SIDVM_NEW_FROM_CLIPBOARD
        {
            get
            {
                return GetTranslatedString("New From Clipboard", "Menu item title for the File menu");
            }
        }

        /// <summary>
        /// Entries that open a dialog carry "..." in their source string, as in Open..., Save
        /// As..., Password... and Print....
        /// </summary>
        public static String STR_SIDVM_OPEN_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Open...", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_OPEN_RECENT
        {
            get
            {
                return GetTranslatedString("Open Recent", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_CLEAR_MENU
        {
            get
            {
                return GetTranslatedString("Clear Menu", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_CLOSE
        {
            get
            {
                return GetTranslatedString("Close", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_SAVE_AS_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Save As...", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_REVERT
        {
            get
            {
                return GetTranslatedString("Revert", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_PASSWORD_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Password...", "Menu item title for the File menu");
            }
        }

        public static String STR_SIDVM_PRINT_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Print...", "Menu item title for the File menu");
            }
        }

        /// <summary>
        /// "Find" and "Find..." are separate properties, and STR_SIDVM_FIND_COLON adds a third form
        /// with a colon. Each spelling is looked up on its own.
        /// </summary>
        public static String STR_SIDVM_FIND
        {
            get
            {
                return GetTranslatedString("Find", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_SEARCH_PDF
        {
            get
            {
                return GetTranslatedString("Search PDF", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_FIND_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Find...", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_FIND_NEXT
        {
            get
            {
                return GetTranslatedString("Find Next", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_FIND_PREVIOUS
        {
            get
            {
                return GetTranslatedString("Find Previous", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_USE_SELECTION_FOR_FIND
        {
            get
            {
                return GetTranslatedString("Use Selection for Find", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_JUMP_TO_SELECTION
        {
            get
            {
                return GetTranslatedString("Jump to Selection", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_START_DICTATION
        {
            get
            {
                return GetTranslatedString("Start Dictation", "Menu item title for the Edit menu");
            }
        }

        public static String STR_SIDVM_SPECIAL_CHARACTERS_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Special Characters...", "Menu item title for the Edit menu");
            }
        }

        /// <summary>
        /// The View menu has toggle, show and hide texts for both the contents pane and the status
        /// bar, six plain lookups. Which one to display is left to the caller.
        /// </summary>
        public static String STR_SIDVM_TOGGLE_CONTENTS_PANE
        {
            get
            {
                return GetTranslatedString("Toggle Contents Pane", "Menu item title for the View menu");
            }
        }

        public static String STR_SIDVM_TOGGLE_STATUS_BAR
        {
            get
            {
                return GetTranslatedString("Toggle Status Bar", "Menu item title for the View menu");
            }
        }

        public static String STR_SIDVM_SHOW_CONTENTS_PANE
        {
            get
            {
                return GetTranslatedString("Show Contents Pane", "Menu item title for the View menu");
            }
        }

        public static String STR_SIDVM_SHOW_STATUS_BAR
        {
            get
            {
                return GetTranslatedString("Show Status Bar", "Menu item title for the View menu");
            }
        }

        public static String STR_SIDVM_HIDE_CONTENTS_PANE
        {
            get
            {
                return GetTranslatedString("Hide Contents Pane", "Menu item title for the View menu");
            }
        }

        public static String STR_SIDVM_HIDE_STATUS_BAR
        {
            get
            {
                return GetTranslatedString("Hide Status Bar", "Menu item title for the View menu");
            }
        }

        /// <summary>
        /// The property name is spelled as it stands, and callers must use this exact name.
        /// </summary>
        public static String STR_SIDVM_PDF_DISPALY
        {
            get
            {
                return GetTranslatedString("PDF Display", "Menu item title for the PDF menu");
            }
        }

        /// <summary>
        /// The PDF menu uses plural forms such as "Single Pages", while the context menu below uses
        /// "Single Page" and "Two Pages". These are different source strings.
        /// </summary>
        public static String STR_SIDVM_SINGLE_PAGES
        {
            get
            {
                return GetTranslatedString("Single Pages", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_FACING_PAGES
        {
            get
            {
                return GetTranslatedString("Facing Pages", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_CONTINUOUS
        {
            get
            {
                return GetTranslatedString("Continuous", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_BOOK_MODE
        {
            get
            {
                return GetTranslatedString("Book Mode", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_PAGE_BREAKS
        {
            get
            {
                return GetTranslatedString("Page Breaks", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_AUTO_RESIZE
        {
            get
            {
                return GetTranslatedString("Automatically Resize", "Menu item title for the PDF menu");
            }
        }

        /// <summary>
        /// This is a menu item, while STR_SIDVM_ZOOM_TO_ACTUAL_SIZE further down is a toolbar
        /// tooltip. Their source texts differ, so they translate independently.
        /// </summary>
        public static String STR_SIDVM_ACTUAL_SIZE
        {
            get
            {
                return GetTranslatedString("Actual Size", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_ZOOM_TO_FIT
        {
            get
            {
                return GetTranslatedString("Zoom to Fit", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_ZOOM_IN
        {
            get
            {
                return GetTranslatedString("Zoom In", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_ZOOM_OUT
        {
            get
            {
                return GetTranslatedString("Zoom Out", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_ZOOM_TO_SELECTION
        {
            get
            {
                return GetTranslatedString("Zoom to Selection", "Menu item title for the PDF menu");
            }
        }

        public static String STR_SIDVM_FIRST
        {
            get
            {
                return GetTranslatedString("First", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_LAST
        {
            get
            {
                return GetTranslatedString("Last", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_GO_TO_PAGE_ELLIPSIS
        {
            get
            {
                return GetTranslatedString("Go to Page...", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_GO_TO_MARKED_PAGE
        {
            get
            {
                return GetTranslatedString("Go to Marked Page", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_JUMP_BACK_FROM_MARKED_PAGE
        {
            get
            {
                return GetTranslatedString("Jump Back From Marked Page", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_MARK_PAGE
        {
            get
            {
                return GetTranslatedString("Mark Page", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_BACK
        {
            get
            {
                return GetTranslatedString("Back", "Menu item title for the Go menu");
            }
        }

        public static String STR_SIDVM_FORWARD
        {
            get
            {
                return GetTranslatedString("Forward", "Menu item title for the Go menu");
            }
        }

        /// <summary>
        /// The Tools menu has Rotate Left and Rotate Right as well as the longer Rotate Page Left
        /// and Rotate Page Right. All four source strings are distinct.
        /// </summary>
        public static String STR_SIDVM_ROTATE_LEFT
        {
            get
            {
                return GetTranslatedString("Rotate Left", "Menu item title for the Tools menu");
            }
        }

        public static String STR_SIDVM_ROTATE_RIGHT
        {
            get
            {
                return GetTranslatedString("Rotate Right", "Menu item title for the Tools menu");
            }
        }

        public static String STR_SIDVM_ROTATE_PAGE_LEFT
        {
            get
            {
                return GetTranslatedString("Rotate Page Left", "Menu item title for the Tools menu");
            }
        }
                
        /// <summary>
        /// The property name is spelled as it stands, and callers must use this exact name.
        /// </summary>
        public static String STR_SIDVM_POTATE_PAGE_RIGHT
        {
            get
            {
                return GetTranslatedString("Rotate Page Right", "Menu item title for the Tools menu");
            }
        }

        public static String STR_SIDVM_MINIMIZE
        {
            get
            {
                return GetTranslatedString("Minimize", "Menu item title for the Window menu");
            }
        }

        /// <summary>
        /// The one-word "Zoom" is separate from "Zoom In", "Zoom Out" and "Zoom to Fit" and is
        /// translated on its own.
        /// </summary>
        public static String STR_SIDVM_ZOOM
        {
            get
            {
                return GetTranslatedString("Zoom", "Menu item title for the Window menu");
            }
        }

        public static String STR_SIDVM_ZOOM_ALL
        {
            get
            {
                return GetTranslatedString("Zoom All", "Menu item title for the Window menu");
            }
        }

        public static String STR_SIDVM_FIT_TO_PDF
        {
            get
            {
                return GetTranslatedString("Fit to PDF", "Menu item title for the Window menu");
            }
        }

        public static String STR_SIDVM_BRING_ALL_TO_FRONT
        {
            get
            {
                return GetTranslatedString("Bring All to Front", "Menu item title for the Window menu");
            }
        }

        public static String STR_SIDVM_HELP
        {
            get
            {
                return GetTranslatedString("VelleVio Document Viewer Help", "Menu item title for the Help menu");
            }
        }

        /// <summary>
        /// A single word shown beside the page box. It is not a pattern and is returned exactly as
        /// translated.
        /// </summary>
        public static String STR_SIDVM_PAGE
        {
            get
            {
                return GetTranslatedString("Page", "Text for the toolbar page box on the main window");
            }
        }

        public static String STR_SIDVM_TOOL_MODE
        {
            get
            {
                return GetTranslatedString("Tool Mode", "Text for a group of toolbar buttons on the main window");
            }
        }

        public static String STR_SIDVM_ROTATE
        {
            get
            {
                return GetTranslatedString("Rotate", "Text for a group of toolbar buttons on the main window");
            }
        }

        public static String STR_SIDVM_SEARCH
        {
            get
            {
                return GetTranslatedString("Search", "Text for a search box on the main window");
            }
        }

        /// <summary>
        /// Three texts for the in-document password area. STR_SIDVM_PASSWORD has no colon, unlike
        /// STR_VIEWER_PW_LABEL, so the two are distinct lookups.
        /// </summary>
        public static String STR_SIDVM_DOC_IS_PASSWORD_PROTECTED
        {
            get
            {
                return GetTranslatedString("This document is password protected.", "Text displayed in the documnet area for password protected files");
            }
        }

        public static String STR_SIDVM_PLS_ENTER_PASSWORD
        {
            get
            {
                return GetTranslatedString("Please enter the password below.", "Text displayed in the documnet area for password protected files");
            }
        }

        public static String STR_SIDVM_PASSWORD
        {
            get
            {
                return GetTranslatedString("Password", "Text displayed in the documnet area for password protected files");
            }
        }

        /// <summary>
        /// Print dialog labels: one checkbox text and three radio button texts, each a separate
        /// plain lookup.
        /// </summary>
        public static String STR_SIDVM_AUTO_ROTATE_EACH_PAGE
        {
            get
            {
                return GetTranslatedString("Automatically rotate each page", "Checkbox label in the Print dialog");
            }
        }

        public static String STR_SIDVM_NO_AUTO_PAGE_SCALING
        {
            get
            {
                return GetTranslatedString("No automatic page scaling", "Radio button label in the Print dialog");
            }
        }

        public static String STR_SIDVM_SCALE_EACH_PAGE_FIT_PAPER
        {
            get
            {
                return GetTranslatedString("Scale each page to fit paper", "Radio button label in the Print dialog");
            }
        }

        public static String STR_SIDVM_ONLY_SCALE_DOWN_LARGE_PAGES
        {
            get
            {
                return GetTranslatedString("Only scale down large pages", "Radio button label in the Print dialog");
            }
        }

        public static String STR_SIDVM_FIND_COLON
        {
            get
            {
                return GetTranslatedString("Find:", "Edit box label in the Find dialog");
            }
        }

        public static String STR_SIDVM_IGNORE_CASE
        {
            get
            {
                return GetTranslatedString("Ignore case", "Checkbox label in the Find dialog");
            }
        }

        /// <summary>
        /// STR_SIDVM_PAGE holds the same word without the colon, and the colon makes this a
        /// separate source string.
        /// </summary>
        public static String STR_SIDVM_PAGE_COLON
        {
            get
            {
                return GetTranslatedString("Page:", "Edit box label in the Go To Page dialog");
            }
        }

        /// <summary>
        /// Context menu tool names. The toolbar tooltips STR_SIDVM_TEXT_TOOL, STR_SIDVM_SCROLL_TOOL
        /// and STR_SIDVM_MAGNIFY_TOOL add the word Tool and are looked up separately.
        /// </summary>
        public static String STR_SIDVM_TEXT
        {
            get
            {
                return GetTranslatedString("Text", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_SCROLL
        {
            get
            {
                return GetTranslatedString("Scroll", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_MAGNIFY
        {
            get
            {
                return GetTranslatedString("Magnify", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_SINGLE_PAGE
        {
            get
            {
                return GetTranslatedString("Single Page", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_SINGLE_PAGE_CONTINUOUS
        {
            get
            {
                return GetTranslatedString("Single Page Continuous", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_TWO_PAGES
        {
            get
            {
                return GetTranslatedString("Two Pages", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_TWO_PAGES_CONTINUOUS
        {
            get
            {
                return GetTranslatedString("Two Pages Continuous", "Menu item title for the Context menu of a document");
            }
        }

        /// <summary>
        /// Context menu page navigation. The toolbar tooltips use the longer "Go to Next Page" and
        /// "Go to Previous Page" as separate source strings.
        /// </summary>
        public static String STR_SIDVM_NEXT_PAGE
        {
            get
            {
                return GetTranslatedString("Next Page", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_PREVIOUS_PAGE
        {
            get
            {
                return GetTranslatedString("Previous Page", "Menu item title for the Context menu of a document");
            }
        }

        public static String STR_SIDVM_PAGE_OF
        {
            get
            {
                // Read through the plain lookup, so the "%ld" tokens come back untouched. This
                // text is not a String.Format pattern as returned.
                return GetTranslatedString("Page %ld of %ld", "Page a of b for the status bar of the main window");
            }
        }

        public static String STR_SIDVM_ZOOM_POPUP_ENTRY_AUTO
        {
            get
            {
                return GetTranslatedString("Auto", "Zoom popup entry from the ZoomValue.strings file");
            }
        }

        public static String STR_SIDVM_GO_TO_PREVIOUS_PAGE
        {
            get
            {
                return GetTranslatedString("Go to Previous Page", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_GO_TO_NEXT_PAGE
        {
            get
            {
                return GetTranslatedString("Go to Next Page", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_GO_TO_PAGE
        {
            get
            {
                return GetTranslatedString("Go to Page", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_GO_BACK
        {
            get
            {
                return GetTranslatedString("Go Back", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_GO_FORWARD
        {
            get
            {
                return GetTranslatedString("Go Forward", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_ZOOM_TO_ACTUAL_SIZE
        {
            get
            {
                return GetTranslatedString("Zoom to Actual Size", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_TEXT_TOOL
        {
            get
            {
                return GetTranslatedString("Text Tool", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_SCROLL_TOOL
        {
            get
            {
                return GetTranslatedString("Scroll Tool", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_MAGNIFY_TOOL
        {
            get
            {
                return GetTranslatedString("Magnify Tool", "Tool tip for a toolbar button on the main window");
            }
        }

        public static String STR_SIDVM_ROTATE_LEFT_OR_RIGHT
        {
            get
            {
                return GetTranslatedString("Rotate Left or Right", "Tool tip for a toolbar button on the main window");
            }
        }

        /// <summary>
        /// The alert's question and its body are two lookups. The question mark is part of this
        /// source string.
        /// </summary>
        public static String STR_SIDVM_REMEMBER_PASSWORD
        {
            get
            {
                return GetTranslatedString("Remember Password?", "Text in an alert dialog for remembering password");
            }
        }

        public static String STR_SIDVM_SAVE_PASSWORD_IN_KEYCHAIN
        {
            get
            {
                return GetTranslatedString("Do you want to save this password in your Keychain?", "Text in an alert dialog for remembering password");
            }
        }

		/// <summary>
		/// The getter is indented differently, but behaves like the others and translates on every
		/// read.
		/// </summary>
		public static String STR_VELLEVIO_IS_CHANGING
			{
				get
				{
					return GetTranslatedString("VelleVio is changing" , "Menu item url link to a webpage about VelleVio's upcoming changes");
				}
			}
	        
		public static String STR_BREADCRUMB_REMINDER
		{
			get
			{
				return GetTranslatedString("Don't remind me again" , "Text in the breadcrumb popup to prevent it from being shown again");
			}
		}

        #endregion

		#region private helper functions
		
		/// <summary>
		/// Looks up the translation of the source text. The description argument is accepted for
		/// callers, but the lookup always receives an empty description. As a result, properties
		/// with the same source text, such as "About VelleVio" in the about window and in
		/// troubleshooting, resolve to the same translation whatever their descriptions say.
		/// Editing the English source text changes what is looked up.
		/// </summary>
		private static String GetTranslatedString( String source, String description = "" )
		{
			
			// A new lookup runs on every property access, nothing is cached here, so each read
			// reflects whatever LocalizationUtils returns at that moment.
			return LocalizationUtils.GetInstance().GetTranslatedString( source, "");
		}
		

		/// <summary>
		/// Translates first and converts the placeholders afterwards. This way a translation may
		/// move "%s" or "%d" anywhere in the sentence, and the numbering follows the translated
		/// order. Callers must then supply String.Format arguments in that numbered order. Any
		/// literal brace in a translated string would be read by String.Format as a placeholder.
		/// </summary>
		private static String GetTranslatedStringWithFormatting( String source, String description = "" )
		{
			// Only the source text reaches the lookup, together with an empty description.
			String translatedFormattingString = LocalizationUtils.GetInstance().GetTranslatedString( source, "");

			// Conversion runs on the translated text, so the placeholder count follows the
			// translation. One that drops a token yields fewer placeholders than the source had,
			// and one that adds a token needs more String.Format arguments.
			return ReplaceFormatting( translatedFormattingString );
		}
		
		
		/// <summary>
		/// Turns printf-style "%s" and "%d" tokens into numbered .NET placeholders, numbered in the
		/// order they appear, so the result can be passed to String.Format. For example,
		/// "%d\nof\n%d" becomes "{0}\nof\n{1}", and "Version %s %s %s " becomes "Version {0} {1}
		/// {2} ". A string with no tokens, including an empty string, comes back unchanged. Any
		/// other printf token, such as "%ld" or "%%", is left as it is because only the
		/// two-character forms are matched.
		/// </summary>
		private static String ReplaceFormatting( String s )
		{
			// Holds the number of tokens replaced so far. Its value before each increment becomes
			// the number inside the next placeholder, starting at zero.
			int count = 0;
			// The first search starts at index 0, so a token at the very start, as in
			// "%d\nof\n%d", is found. s must not be null, because GetNextFormatIndex calls IndexOf
			// on it directly.
			int tokenIndex = GetNextFormatIndex( s, 0 );
			
			// Each pass removes one token, and the inserted placeholder separates its neighbors,
			// so no new "%s" or "%d" can form. The loop therefore runs once per token. For
			// "%d\nof\n%d" the second token is found at index 7 after the first becomes "{0}".
			while( tokenIndex != -1 )
			{
				// Doubled braces in the format string produce literal braces, so the first token
				// becomes "{0}", the second "{1}", and so on. From the eleventh token on, the
				// placeholder is four characters long, such as "{10}".
				String replaceString = String.Format("{{{0}}}",count++);
				// Removes exactly the two characters of the matched token before inserting the
				// placeholder in its place. The index stays valid because the insert happens at
				// the same position the removal started from.
				s = s.Remove( tokenIndex, 2 );
				s = s.Insert( tokenIndex, replaceString );
				// Searching resumes one character past the start of the inserted placeholder. The
				// placeholder holds only braces and digits, so it can never be matched again as a
				// token.
				tokenIndex = GetNextFormatIndex( s, tokenIndex + 1 );
			}
			
			return( s );
		}
		
		/// <summary>
		/// Returns the position of the earliest "%s" or "%d" at or after startIndex, or -1 when
		/// neither remains. This lets ReplaceFormatting number mixed tokens strictly left to right.
		/// </summary>
		private static int GetNextFormatIndex( String s, int startIndex )
		{
			// startIndex stays within the string, because ReplaceFormatting passes one past the
			// start of a placeholder at least three characters long. Both searches scan from that
			// point to the end on every call.
			int sIndex = s.IndexOf( "%s", startIndex );
			int dIndex = s.IndexOf( "%d", startIndex );
			
			// When both tokens are present, the nearer one wins, so "%d ... %s" numbers the "%d"
			// first.
			if( (sIndex != -1) && (dIndex != -1) )
			{
				return( Math.Min( sIndex, dIndex ) );
			}
			else
			{
				// At most one index is found here. Max picks the one that is not -1, and yields -1
				// when both are missing, which ends the loop in ReplaceFormatting.
				return( Math.Max( sIndex, dIndex ));
			}
		}
		#endregion
	}
}
