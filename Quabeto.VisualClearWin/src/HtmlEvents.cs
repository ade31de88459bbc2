/*
 * Declares the delegate types that subscribers use for this library's HTML and web browser events.
 * There is one general HTML handler, and one handler for each browser event, named after the
 * DWebBrowserEvents2 event interface of the web browser control. Each browser delegate pairs the
 * object that raised the event with an event object of the matching name, so a handler written for
 * one event can't be attached to another. The delegates hold no logic; what arrives in e, and
 * whether a handler can change it, depends on those event classes.
 */
namespace Quabeto.VisualClearWin
{
    /// <summary>
    /// Shared signature for HTML events. Unlike the browser handlers below, it names its first
    /// parameter s, which has no effect on callers or on which methods fit.
    /// </summary>
    public delegate void HtmlEventHandler(object s, HtmlEventArgs e);
    /// <summary>
    /// In the browser's event model this comes before a navigation starts, ahead of
    /// NavigateComplete2 and DocumentComplete for the same navigation.
    /// </summary>
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
    public delegate void DWebBrowserEvents2_BeforeScriptExecuteEventHandler(object sender, DWebBrowserEvents2_BeforeScriptExecuteEvent e);
    public delegate void DWebBrowserEvents2_ClientToHostWindowEventHandler(object sender, DWebBrowserEvents2_ClientToHostWindowEvent e);
    public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
    /// <summary>
    /// DocumentComplete can arrive once for each frame as well as for the top document, so a
    /// handler may see it several times for one page.
    /// </summary>
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
    public delegate void DWebBrowserEvents2_FileDownloadEventHandler(object sender, DWebBrowserEvents2_FileDownloadEvent e);
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
    /// <summary>
    /// Covers a navigation that failed, in place of a normal completion.
    /// </summary>
    public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
    public delegate void DWebBrowserEvents2_NewProcessEventHandler(object sender, DWebBrowserEvents2_NewProcessEvent e);
    /// <summary>
    /// NewWindow2 and NewWindow3 both cover a request to open a new window, so a host may need to
    /// handle either form.
    /// </summary>
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);
    public delegate void DWebBrowserEvents2_OnFullScreenEventHandler(object sender, DWebBrowserEvents2_OnFullScreenEvent e);
    public delegate void DWebBrowserEvents2_OnMenuBarEventHandler(object sender, DWebBrowserEvents2_OnMenuBarEvent e);
    public delegate void DWebBrowserEvents2_OnStatusBarEventHandler(object sender, DWebBrowserEvents2_OnStatusBarEvent e);
    public delegate void DWebBrowserEvents2_OnTheaterModeEventHandler(object sender, DWebBrowserEvents2_OnTheaterModeEvent e);
    public delegate void DWebBrowserEvents2_OnToolBarEventHandler(object sender, DWebBrowserEvents2_OnToolBarEvent e);
    public delegate void DWebBrowserEvents2_OnVisibleEventHandler(object sender, DWebBrowserEvents2_OnVisibleEvent e);
    public delegate void DWebBrowserEvents2_PrintTemplateInstantiationEventHandler(object sender, DWebBrowserEvents2_PrintTemplateInstantiationEvent e);
    public delegate void DWebBrowserEvents2_PrintTemplateTeardownEventHandler(object sender, DWebBrowserEvents2_PrintTemplateTeardownEvent e);
    public delegate void DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler(object sender, DWebBrowserEvents2_PrivacyImpactedStateChangeEvent e);
    public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
    public delegate void DWebBrowserEvents2_PropertyChangeEventHandler(object sender, DWebBrowserEvents2_PropertyChangeEvent e);
    public delegate void DWebBrowserEvents2_RedirectXDomainBlockedEventHandler(object sender, DWebBrowserEvents2_RedirectXDomainBlockedEvent e);
    public delegate void DWebBrowserEvents2_SetPhishingFilterStatusEventHandler(object sender, DWebBrowserEvents2_SetPhishingFilterStatusEvent e);
    public delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e);
    public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
    public delegate void DWebBrowserEvents2_ThirdPartyUrlBlockedEventHandler(object sender, DWebBrowserEvents2_ThirdPartyUrlBlockedEvent e);
    public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
    public delegate void DWebBrowserEvents2_UpdatePageStatusEventHandler(object sender, DWebBrowserEvents2_UpdatePageStatusEvent e);
    public delegate void DWebBrowserEvents2_WebWorkerFinsihedEventHandler(object sender, DWebBrowserEvents2_WebWorkerFinsihedEvent e);
    public delegate void DWebBrowserEvents2_WebWorkerStartedEventHandler(object sender, DWebBrowserEvents2_WebWorkerStartedEvent e);
    /// <summary>
    /// WindowClosing and the WindowSet and WindowStateChanged delegates below follow script
    /// requests to close, move, resize or restyle the browser's window.
    /// </summary>
    public delegate void DWebBrowserEvents2_WindowClosingEventHandler(object sender, DWebBrowserEvents2_WindowClosingEvent e);
    public delegate void DWebBrowserEvents2_WindowSetHeightEventHandler(object sender, DWebBrowserEvents2_WindowSetHeightEvent e);
    public delegate void DWebBrowserEvents2_WindowSetLeftEventHandler(object sender, DWebBrowserEvents2_WindowSetLeftEvent e);
    public delegate void DWebBrowserEvents2_WindowSetResizableEventHandler(object sender, DWebBrowserEvents2_WindowSetResizableEvent e);
    public delegate void DWebBrowserEvents2_WindowSetTopEventHandler(object sender, DWebBrowserEvents2_WindowSetTopEvent e);
    public delegate void DWebBrowserEvents2_WindowSetWidthEventHandler(object sender, DWebBrowserEvents2_WindowSetWidthEvent e);
    public delegate void DWebBrowserEvents2_WindowStateChangedEventHandler(object sender, DWebBrowserEvents2_WindowStateChangedEvent e);
}
