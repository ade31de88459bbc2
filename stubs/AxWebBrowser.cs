// Stand-in for the Internet Explorer browser control's wrapper (AxWebBrowser and the
// DWebBrowserEvents2_*Event classes, in the shape that aximp gives them). It is compiled into
// Quabeto.VisualClearWin, because its events take the delegates that HtmlEvents.cs declares there.
// It renders nothing: it keeps the URLs it navigated to as its history, and GoBack and GoForward
// move in it. Each page it goes to gets a new HTMLDocument, and a click on it goes to that
// document. As the browser does, it raises its events from the message loop, after the call that
// caused them has returned.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
	public class AxWebBrowser : Control
	{
		const int CSC_NAVIGATEFORWARD = 1;
		const int CSC_NAVIGATEBACK = 2;
		const int OLECMDERR_E_NOTSUPPORTED = -2147221248;

		readonly List<string> history = new List<string>();
		int current = -1;
		HTMLDocument document;
		readonly List<MethodInvoker> pending = new List<MethodInvoker>();

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public object Document { get { return document; } }

		public bool Busy { get { return false; } }

		public string LocationURL { get { return current < 0 ? string.Empty : history[current]; } }

		public void Navigate(string url)
		{
			history.RemoveRange(current + 1, history.Count - current - 1);
			history.Add(url);
			Move(history.Count - 1);
		}

		public void GoBack()
		{
			if (current <= 0) throw new COMException("There is no page to go back to.", OLECMDERR_E_NOTSUPPORTED);
			Move(current - 1);
		}

		public void GoForward()
		{
			if (current >= history.Count - 1) throw new COMException("There is no page to go forward to.", OLECMDERR_E_NOTSUPPORTED);
			Move(current + 1);
		}

		public void Stop() { }

		public void Refresh2(ref object level)
		{
			if (current >= 0) Move(current);
		}

		public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
			// With nothing rendered, printing, refreshing and stopping have no more to do.
			if ((QueryStatusWB(cmdID) & SHDocVw.OLECMDF.OLECMDF_SUPPORTED) == 0)
				throw new COMException("The command " + cmdID + " is not supported.", OLECMDERR_E_NOTSUPPORTED);
			if (cmdID == SHDocVw.OLECMDID.OLECMDID_REFRESH) Refresh2(ref pvaIn);
		}

		public SHDocVw.OLECMDF QueryStatusWB(SHDocVw.OLECMDID cmdID)
		{
			switch (cmdID)
			{
				case SHDocVw.OLECMDID.OLECMDID_PRINT:
				case SHDocVw.OLECMDID.OLECMDID_REFRESH:
				case SHDocVw.OLECMDID.OLECMDID_STOP:
					return SHDocVw.OLECMDF.OLECMDF_SUPPORTED | SHDocVw.OLECMDF.OLECMDF_ENABLED;
			}
			return 0;
		}

		void Move(int index)
		{
			current = index;
			string url = history[current];
			bool forward = current < history.Count - 1, back = current > 0;
			document = new HTMLDocument(url);
			MethodInvoker raise = delegate
			{
				if (IsDisposed) return;// a closed browser raises nothing
				if (CommandStateChange != null)
				{
					CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(CSC_NAVIGATEFORWARD, forward));
					CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(CSC_NAVIGATEBACK, back));
				}
				if (DocumentComplete != null)
					DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(null, url));
			};
			// Events of the pages gone to before the box has a window wait for it.
			if (IsHandleCreated) BeginInvoke(raise);
			else pending.Add(raise);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			foreach (MethodInvoker raise in pending) BeginInvoke(raise);
			pending.Clear();
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (document != null) document.Click();
		}
	}

	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;

		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable)
		{
			this.command = command;
			this.enable = enable;
		}
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	// The browser's other events, which this stand-in never raises.
	public class DWebBrowserEvents2_BeforeNavigate2Event { }
	public class DWebBrowserEvents2_BeforeScriptExecuteEvent { }
	public class DWebBrowserEvents2_ClientToHostWindowEvent { }
	public class DWebBrowserEvents2_FileDownloadEvent { }
	public class DWebBrowserEvents2_NavigateComplete2Event { }
	public class DWebBrowserEvents2_NavigateErrorEvent { }
	public class DWebBrowserEvents2_NewProcessEvent { }
	public class DWebBrowserEvents2_NewWindow2Event { }
	public class DWebBrowserEvents2_NewWindow3Event { }
	public class DWebBrowserEvents2_OnFullScreenEvent { }
	public class DWebBrowserEvents2_OnMenuBarEvent { }
	public class DWebBrowserEvents2_OnStatusBarEvent { }
	public class DWebBrowserEvents2_OnTheaterModeEvent { }
	public class DWebBrowserEvents2_OnToolBarEvent { }
	public class DWebBrowserEvents2_OnVisibleEvent { }
	public class DWebBrowserEvents2_PrintTemplateInstantiationEvent { }
	public class DWebBrowserEvents2_PrintTemplateTeardownEvent { }
	public class DWebBrowserEvents2_PrivacyImpactedStateChangeEvent { }
	public class DWebBrowserEvents2_ProgressChangeEvent { }
	public class DWebBrowserEvents2_PropertyChangeEvent { }
	public class DWebBrowserEvents2_RedirectXDomainBlockedEvent { }
	public class DWebBrowserEvents2_SetPhishingFilterStatusEvent { }
	public class DWebBrowserEvents2_SetSecureLockIconEvent { }
	public class DWebBrowserEvents2_StatusTextChangeEvent { }
	public class DWebBrowserEvents2_ThirdPartyUrlBlockedEvent { }
	public class DWebBrowserEvents2_TitleChangeEvent { }
	public class DWebBrowserEvents2_UpdatePageStatusEvent { }
	public class DWebBrowserEvents2_WebWorkerFinsihedEvent { }
	public class DWebBrowserEvents2_WebWorkerStartedEvent { }
	public class DWebBrowserEvents2_WindowClosingEvent { }
	public class DWebBrowserEvents2_WindowSetHeightEvent { }
	public class DWebBrowserEvents2_WindowSetLeftEvent { }
	public class DWebBrowserEvents2_WindowSetResizableEvent { }
	public class DWebBrowserEvents2_WindowSetTopEvent { }
	public class DWebBrowserEvents2_WindowSetWidthEvent { }
	public class DWebBrowserEvents2_WindowStateChangedEvent { }
}
