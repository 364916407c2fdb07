// Stand-in for the Lync client SDK (Microsoft.Office.Uc interop): only the members LyncWBOverlay calls.
using System.Collections;

namespace Microsoft.Office.Uc
{
    public enum OIInterface { OIInterfaceClient = 1, OIInterfaceAutomation = 2 }

    public enum AnnotationTool { AnnotationToolSelect, AnnotationToolAnnotationPen, AnnotationToolHighlightPen }

    public interface UCOfficeIntegration
    {
        object GetInterface(string version, OIInterface oiInterface);
    }

    public interface IClient
    {
        ConversationManager ConversationManager { get; }
    }

    public interface ConversationManager
    {
        IEnumerable Conversations { get; }
    }

    public interface Conversation { }

    public interface IAutomation
    {
        ConversationWindow GetConversationWindow(Conversation conversation);
    }

    public interface ConversationWindow
    {
        int Handle { get; }
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
    }

    public interface IConversationWindow2 : ConversationWindow
    {
        void SetPreferredAnnotationTool(AnnotationTool tool, uint color);
    }
}
