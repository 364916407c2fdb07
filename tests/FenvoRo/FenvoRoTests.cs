using System;
using System.Collections.Generic;
using System.IO;
using FenvoRo;
using PdfSharp.Pdf;
using pdftron.PDF;
using pdftron.SDF;
using Xunit;

namespace VelleVio.Tests
{
    public class FenvoRoTests
    {
        /// <summary>
        /// The viewer's security handler with the password dialog replaced by a list of typed passwords.
        /// </summary>
        private class TypedPasswords : MySecurityHandler
        {
            public readonly Queue<string> Passwords;
            public int Asked;

            public TypedPasswords(int key_len, int enc_code, params string[] passwords) : base(key_len, enc_code)
            {
                Passwords = new Queue<string>(passwords);
            }

            public override bool GetAuthorizationData(SecurityHandler.Permission p)
            {
                Asked++;
                InitPassword(Passwords.Dequeue());
                return true;
            }
        }

        private static TypedPasswords OpenProtected(out PDFDoc doc, params string[] passwords)
        {
            string path = Path.GetTempFileName();
            var pdf = new PdfDocument();
            pdf.AddPage();
            pdf.SecuritySettings.UserPassword = "secret";
            pdf.SecuritySettings.OwnerPassword = "owner";
            pdf.Save(path);

            var handler = new TypedPasswords(128, 2, passwords);
            SecurityManagerSingleton.Instance().RegisterSecurityHandler("Standard", new SecurityDescriptor("Standard Security", (name, key_len, enc_code) => handler));
            doc = new PDFDoc(path);
            File.Delete(path);
            return handler;
        }

        [Fact]
        public void ProtectedPdfIsRefusedAfterThreeWrongPasswords()
        {
            PDFDoc doc;
            TypedPasswords handler = OpenProtected(out doc, "a", "b", "c", "secret");

            Assert.ThrowsAny<Exception>(() => doc.InitSecurityHandler());
            Assert.Equal(3, handler.Asked);
        }

        [Fact]
        public void ProtectedPdfOpensWithTheRightPasswordAfterTwoWrongOnes()
        {
            PDFDoc doc;
            TypedPasswords handler = OpenProtected(out doc, "a", "b", "secret");

            Assert.True(doc.InitSecurityHandler());
            Assert.Equal(3, handler.Asked);
            Assert.Equal(1, doc.GetPageCount());
        }
    }
}
