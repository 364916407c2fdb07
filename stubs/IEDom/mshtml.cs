// Stand-in for the IE DOM (mshtml interop): only the members BrabeVan's IEOverlayWrapper and IEEventSink call.
namespace mshtml
{
    public interface IHTMLEventObj { }

    public interface HTMLWindowEvents2
    {
        void onload(IHTMLEventObj pEvtObj);
        void onunload(IHTMLEventObj pEvtObj);
        bool onhelp(IHTMLEventObj pEvtObj);
        void onfocus(IHTMLEventObj pEvtObj);
        void onblur(IHTMLEventObj pEvtObj);
        void onerror(string description, string url, int line);
        void onresize(IHTMLEventObj pEvtObj);
        void onscroll(IHTMLEventObj pEvtObj);
        void onbeforeunload(IHTMLEventObj pEvtObj);
        void onbeforeprint(IHTMLEventObj pEvtObj);
        void onafterprint(IHTMLEventObj pEvtObj);
    }

    public interface IOmNavigator
    {
        string appVersion { get; }
    }

    public interface IHTMLFramesCollection2
    {
        int length { get; }
        IHTMLWindow2 item(object pvarIndex);
    }

    public interface IHTMLWindow2
    {
        IOmNavigator clientInformation { get; }
        IHTMLFramesCollection2 frames { get; }
        IHTMLDocument2 document { get; }
        object execScript(string code, string language);
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
    }

    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
        IHTMLElement getElementById(string v);
    }

    public interface IHTMLElement
    {
        void insertAdjacentHTML(string where, string html);
        object getAttribute(string strAttributeName, int lFlags);
    }

    public interface IHTMLElement2
    {
        int scrollTop { get; }
        int scrollLeft { get; }
        int scrollHeight { get; }
        int scrollWidth { get; }
    }

    public interface IHTMLElement3
    {
        bool isContentEditable { get; }
    }
}
