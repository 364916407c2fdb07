using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NSHTMLToRTFConverter
{
    public class HTMLToRTFConverter
    {
        private bool CopyClipBoardData(out DataObject newDataObject)
        {
            bool bReturnValue = false;
            newDataObject = new DataObject();
            try
            {
                // Returns null when the clipboard is empty; the method then reports false with an
                // empty DataObject.
                IDataObject clipboardDataObject = System.Windows.Forms.Clipboard.GetDataObject();
                if (clipboardDataObject != null)
                {
                    //loop through each format in the clipboard and add to the dataobject
                    string[] asFormats = clipboardDataObject.GetFormats();

                    foreach (string sFormat in asFormats)
                    {
                        //dont add an emf as this causes errors
                        if (sFormat != System.Windows.Forms.DataFormats.EnhancedMetafile)
                        {
                            newDataObject.SetData(sFormat, clipboardDataObject.GetData(sFormat));
                        }
                    }
                    //set the return value to true
                    bReturnValue = true;
                }
            }
            catch (Exception)
            {
            }

            return bReturnValue;
        }

        //This method extracts the actual HTML part from the input string. 
        //Some editors (Rich editor of Firefox for example) keep extra metadata in the input.
        //We are only interested in the part which starts from <html>.
        private string GetActualHTMLStringFromInputString(string inputString)
        {
            string actualhtml = "";

            // The match is case-insensitive and also hits tags such as <htmlx, since only the
            // prefix "<html" is checked.
            int startIndex = inputString.IndexOf("<html", System.StringComparison.OrdinalIgnoreCase);

            // <html> tag exists in the string.
            if (startIndex >= 0)
            {
                //The string contains metadata. 
                int metaIndex = inputString.IndexOf("imgrefurl", System.StringComparison.OrdinalIgnoreCase);

                //inputString = actual html from <html> tag.
                if (metaIndex < 0)
                {
                    // Everything before the tag is dropped, so leading metadata never reaches the
                    // browser control.
                    actualhtml = inputString.Substring(startIndex);
                }
            }

            return actualhtml;
        }

        /// <summary>
        /// Method to convert Html string to RTF string.
        /// </summary>
        /// <param name="inputString">Input HTML string that needs to be converted.</param>
        /// <returns>RTF string obtained from the conversion.</returns>
        public string ConvertHtmlToRtf(string inputString)
        {
            string rtf = "";

            try
            {
                string actualHtmlString = GetActualHTMLStringFromInputString(inputString);

                // Empty covers three cases: no html tag, image-search metadata present, or a
                // failure above.
                if (string.IsNullOrEmpty(actualHtmlString) == false)
                {
                    using (WebBrowser browser = new WebBrowser())
                    {
                        // The null check cannot fail after new, so the suppression line always
                        // runs.
                        if (browser != null)
                            browser.ScriptErrorsSuppressed = true;

                        browser.DocumentText = actualHtmlString;

                        // wait for the browser to load the complete html body text from the input string.
                        // The above assignment does not immediately load the html resulting into empty html body.
                        // The below while loop wait until the browser enters completed state and html body property is populated.
                        // The loop exists once the html body property is populated with complete html body.
                        // Resulting RTF string is complete and proper.

                        int loadStart = Environment.TickCount;
                        while (browser.DocumentText != actualHtmlString && Environment.TickCount - loadStart < 5000)
                        {
                            // Pumping the message loop is what lets the control finish loading;
                            // this only works on an STA thread with a message loop. If the text
                            // never matches, the wait ends after 5 seconds and what has loaded is
                            // copied.
                            Application.DoEvents();
                        }

                        // Select-all then copy puts the rendered document on the system clipboard,
                        // temporarily replacing whatever the user had there.
                        DataObject clipboardBackup;
                        bool hasClipboardBackup = CopyClipBoardData(out clipboardBackup);
                        try
                        {
                            browser.Document.ExecCommand("SelectAll", false, null);
                            browser.Document.ExecCommand("Copy", false, null);

                            if (Clipboard.ContainsText(TextDataFormat.Rtf))
                            {
                                // Only RTF is read back; other clipboard formats produced by the copy
                                // are ignored.
                                rtf = (string)Clipboard.GetData(DataFormats.Rtf);
                            }
                        }
                        finally
                        {
                            if (hasClipboardBackup)
                                Clipboard.SetDataObject(clipboardBackup, true);
                        }
                    }
                }
            }
            //Catch block for Clipboard copy failure.
            catch (ExternalException)
            {
                // Clipboard access failures yield the empty string rather than propagating.
                return rtf;
            }
            // Catch block for clipboard thread error.
            catch (System.Threading.ThreadStateException)
            {
                return rtf;
            }
            //Catch block for null input.
            catch (ArgumentNullException)
            {
                // A null input throws here from IndexOf and also yields the empty string.
                return rtf;
            }
            catch (Exception)
            {
            }

            return rtf;
        }
    }
}
