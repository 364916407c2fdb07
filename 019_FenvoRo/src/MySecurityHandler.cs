using System;
using pdftron.SDF;

namespace FenvoRo
{
    // This class definition contains methods which override the three virtual functions of the parent class 
    // (StdSecurityHandler) that must be implemented.  They are:  "Clone",  "GetAuthorizationData";
    // and "EditSecurityData".  (The other virtual functions "Create" and "AuthorizeFailed" don't need to be
    // overwritten.)  This class overrides the functions with generic implementations just to satisfy the C#
    // compiler.
    // 
    // Although the StdSecurityHandler interface supports both user and master passwords, the only one
    // this class uses is user password -- there is no need for a master pw in our app (since we aren't
    // supporting an authoring flow where a document creator or publisher adds a master pw to a pdf.)
    class MySecurityHandler : StdSecurityHandler
    {
        // This counts the authorisation failed times
        private int failCount = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public MySecurityHandler(int key_len, int enc_code)
            : base(key_len, enc_code)
        { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="mySecurityHandler">Object to copy</param>
        public MySecurityHandler(MySecurityHandler mySecurityHandler)
            : base(mySecurityHandler)
        { }

        /// <summary>
        /// Gets authorization from the user
        /// </summary>
        /// <param name="p">Type of security check</param>
        /// <returns>Whether the user has authorization or not</returns>
        public override bool GetAuthorizationData(SecurityHandler.Permission p)
        {
            PasswordDlg passwordDlg = new PasswordDlg();
            // failCount lives on this handler instance, so the error label appears from the second
            // prompt onward.
            passwordDlg.ShowError = (failCount != 0);  // Show error after first trial fails

            bool? dialogResult = passwordDlg.ShowDialog();
            // Cancel or closing the dialog gives false or null, and both return false without
            // setting a password.
            if (dialogResult != null && (bool)dialogResult)
            {
                // The typed text is only stored here. A wrong password is reported back through
                // AuthorizeFailed.
                InitPassword(passwordDlg.Password);
                return true;
            }
            return false;
        }

        /// <summary>
        /// In this method subclasses should override to allow the user to edit security
        /// data for the indicated PDFDoc.
        /// </summary>
        /// <param name="doc">The pdftron.SDF.SDFDoc.</param>
        /// <returns>true if the security information was modified; otherwise, false.</returns>
        public override bool EditSecurityData(SDFDoc doc)
        {
            // Here we overshadow this virtual function with a generic implementation to satisfy C#.
            return false;
        }

        /// <summary>
        /// Keeps a count of failed authorization attempts
        /// </summary>
        public override void AuthorizeFailed()
        {
            // Each failure counts on this instance. The third one throws instead of returning.
            failCount++;

            // After N trials, stop asking for password by throwing an exception
            if (failCount >= 3)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Creates a security handler of the specified name.
        /// </summary>
        /// <param name="name">A security handler name.</param>
        /// <param name="key_len">The length, in bits, of the key to use for the document. This should be one of 40, 56 or 128.</param>
        /// <param name="enc_code">The encryption code. This should be used as a reference either to RC4 or AES encryption methods.</param>
        /// <returns>A security handler of the specified name.</returns>
        public static SecurityHandler Create(string name, int key_len, int enc_code)
        {
            // Here we overshadow this virtual function with a generic implementation to satisfy C#.
            return new MySecurityHandler(key_len, enc_code);
        }

        /// <summary>
        /// Clones (does deep copy of) security handler.
        /// </summary>
        /// <returns>A newly created Security handler that is a copy of this object.</returns>
        public override pdftron.SDF.SecurityHandler Clone()
        {
            // The copy constructor does not copy failCount, so a clone starts counting from zero.
            return new MySecurityHandler(this);
        }
    }
}
