// Stands in for the PDF engine (pdftron): pdftron.SDF's security handlers and pdftron.Common's
// exception. The password flow hands on to PDFsharp's password provider (see PDFDoc.InitSecurityHandler).
using System;
using System.Collections.Generic;

namespace pdftron.Common
{
    public class PDFNetException : Exception
    {
        public PDFNetException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace pdftron.SDF
{
    public class SDFDoc
    {
        // PDFsharp always drops unreachable objects when it saves.
        public enum SaveOptions { e_remove_unused = 2 }
    }

    public delegate SecurityHandler CreateDelegate(string name, int key_len, int enc_code);

    public class SecurityHandler
    {
        public enum Permission { e_doc_open = 2 }

        public virtual bool GetAuthorizationData(Permission p) { return false; }
        public virtual bool EditSecurityData(SDFDoc doc) { return false; }
        public virtual void AuthorizeFailed() { }
        public virtual SecurityHandler Clone() { return (SecurityHandler)MemberwiseClone(); }
    }

    public class StdSecurityHandler : SecurityHandler
    {
        internal readonly int KeyLength, EncCode;
        internal string Password;

        public StdSecurityHandler(int key_len, int enc_code) { KeyLength = key_len; EncCode = enc_code; }
        public StdSecurityHandler(StdSecurityHandler s) : this(s.KeyLength, s.EncCode) { Password = s.Password; }

        /// <summary>The user password tried on the next authorisation.</summary>
        public void InitPassword(string password) { Password = password; }
    }

    public class SecurityDescriptor
    {
        internal readonly CreateDelegate Create;

        public SecurityDescriptor(string name, CreateDelegate create) { Create = create; }
    }

    public sealed class SecurityManagerSingleton
    {
        static readonly SecurityManagerSingleton _instance = new SecurityManagerSingleton();
        readonly Dictionary<string, SecurityDescriptor> _handlers = new Dictionary<string, SecurityDescriptor>();

        public static SecurityManagerSingleton Instance() { return _instance; }

        public void RegisterSecurityHandler(string name, SecurityDescriptor descriptor) { lock (_handlers) _handlers[name] = descriptor; }

        /// <summary>A new handler for the document's /Filter, or null when none is registered.</summary>
        internal SecurityHandler Create(string name, int key_len, int enc_code)
        {
            SecurityDescriptor d;
            lock (_handlers)
                if (!_handlers.TryGetValue(name, out d)) return null;
            return d.Create(name, key_len, enc_code);
        }
    }
}
