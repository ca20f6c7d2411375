/*
 * STAND-IN for AxSHDocVw.AxWebBrowser, the Windows Forms wrapper of Internet Explorer's WebBrowser
 * ActiveX control (and its event-argument classes and delegates). It renders nothing: after Navigate
 * returns it loads the page (file path, file:// or http URL), parses it into an mshtml document,
 * runs the page's script, shows the page's text in a read-only text box, and raises IE's events in
 * IE's order (BeforeNavigate2, DownloadBegin, NavigateComplete2, TitleChange, DownloadComplete,
 * DocumentComplete, ProgressChange(0,0); NavigateError instead of the middle when the page cannot
 * be loaded). Its ActiveX object (GetOcx) is a connection point container for
 * SHDocVw.DWebBrowserEvents2: an advised sink gets the same events as calls of its methods. Its user clicks and double-clicks the page's
 * elements in the text (the innermost element under the mouse gets the event), types an input's
 * new value or chooses a select's option in a small dialog, which raises the element's onchange.
 * No layout, styles or images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

#pragma warning disable 67
namespace AxSHDocVw
{
	public class AxWebBrowser : Control, ISupportInitialize
	{
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event EventHandler DownloadBegin;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event EventHandler DownloadComplete;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		// subscribed by the program, never raised by this stand-in
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_ClientToHostWindowEventHandler ClientToHostWindow;
		public event DWebBrowserEvents2_PropertyChangeEventHandler PropertyChange;
		public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;
		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
		public event EventHandler OnQuit;

		public AxHost.State OcxState { get; set; }
		public Control ContainingControl { get; set; }
		/// <summary>The loaded mshtml document (IHTMLDocument2/3); null before the first load.</summary>
		public object Document { get; private set; }

		private TextBox view = new TextBox();
		/// <summary>Where each element's text lies in the view, outer elements first.</summary>
		private List<mshtml.Span> spans = new List<mshtml.Span>();
		private Dictionary<int, SHDocVw.DWebBrowserEvents2> sinks = new Dictionary<int, SHDocVw.DWebBrowserEvents2>();
		private int nextCookie = 1;

		public AxWebBrowser()
		{
			view.Multiline = true;
			view.ReadOnly = true;
			view.ScrollBars = ScrollBars.Vertical;
			view.Dock = DockStyle.Fill;
			view.MouseClick += delegate(object s, MouseEventArgs e) { if (e.Button == MouseButtons.Left) User(e.Location, "click"); };
			view.MouseDoubleClick += delegate(object s, MouseEventArgs e) { if (e.Button == MouseButtons.Left) User(e.Location, "dblclick"); };
			Controls.Add(view);
		}

		private void Show(mshtml.HTMLDocumentClass doc)
		{
			spans.Clear();
			view.Text = doc.View(spans);
		}

		/// <summary>Puts the view's caret on an element's text (its scrollIntoView).</summary>
		private void ScrollTo(mshtml.HTMLElementClass el)
		{
			foreach (mshtml.Span s in spans)
				if (s.el == el)
				{
					view.Select(s.start, 0);
					view.ScrollToCaret();
					return;
				}
		}

		/// <summary>
		/// The user's click or double-click at p: raised on the innermost element there; a click on a
		/// text input or select then asks for its new value and, when it changed, raises onchange.
		/// </summary>
		private void User(Point p, string type)
		{
			mshtml.HTMLDocumentClass doc = Document as mshtml.HTMLDocumentClass;
			int i = view.GetCharIndexFromPosition(p);
			mshtml.HTMLElementClass el = null;
			foreach (mshtml.Span s in spans)
				if (s.start <= i && i < s.end)
					el = s.el;
			if (doc == null || el == null)
				return;
			doc.Fire(el, type);
			string kind = el.tagName == "INPUT" ? ((string)el.getAttribute("type") ?? "text").ToLower() : el.tagName;
			if (type != "click" || Document != doc || kind != "text" && kind != "password" && kind != "SELECT" && kind != "TEXTAREA")
				return;
			string v = Ask(el);
			if (v == null || v == el.value)
				return;
			el.value = v;
			int top = view.GetCharIndexFromPosition(new Point(1, 1));
			Show(doc);
			view.Select(top, 0);
			view.ScrollToCaret();
			doc.Fire(el, "change");
		}

		/// <summary>A small dialog asking for an input's text or a select's option; null when cancelled.</summary>
		private static string Ask(mshtml.HTMLElementClass el)
		{
			using (Form f = new Form())
			{
				f.Name = "IEStubPrompt";
				f.Text = (string)el.getAttribute("title") ?? (el.id != "" ? el.id : el.tagName);
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.StartPosition = FormStartPosition.CenterScreen;
				f.ClientSize = new Size(260, 70);
				List<string> values = new List<string>();
				Control input;
				if (el.tagName == "SELECT")
				{
					ComboBox c = new ComboBox();
					c.DropDownStyle = ComboBoxStyle.DropDownList;
					foreach (HtmlAgilityPack.HtmlNode o in el.node.Descendants("option"))
					{
						c.Items.Add(HtmlAgilityPack.HtmlEntity.DeEntitize(o.InnerText).Trim());
						values.Add(mshtml.HTMLElementClass.OptionValue(o));
					}
					c.SelectedIndex = values.IndexOf(el.value);
					input = c;
				}
				else
					input = new TextBox { Text = el.value };
				input.SetBounds(8, 8, 244, 20);
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				ok.SetBounds(96, 40, 75, 23);
				cancel.SetBounds(177, 40, 75, 23);
				f.Controls.AddRange(new Control[] { input, ok, cancel });
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				if (f.ShowDialog() != DialogResult.OK)
					return null;
				ComboBox list = input as ComboBox;
				return list == null ? input.Text : list.SelectedIndex < 0 ? null : values[list.SelectedIndex];
			}
		}

		public void BeginInit() {}
		public void EndInit() {}

		public void GoHome()
		{
			object o = null, t = null, p = null, h = null;
			Navigate("about:blank", ref o, ref t, ref p, ref h);
		}

		/// <summary>
		/// Returns at once; the page is loaded and the events raised later on the control's thread
		/// (queued with BeginInvoke; a control without a handle gets one first, on this thread).
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			object f = Flags, t = TargetFrameName, p = PostData, h = Headers;
			if (!IsHandleCreated)
				CreateHandle();
			BeginInvoke(new MethodInvoker(delegate { Load(URL, f, t, p, h); }));
		}

		private void Sinks(Action<SHDocVw.DWebBrowserEvents2> call)
		{
			foreach (SHDocVw.DWebBrowserEvents2 s in new List<SHDocVw.DWebBrowserEvents2>(sinks.Values))
				call(s);
		}

		private void Load(string url, object flags, object target, object post, object headers)
		{
			if (IsDisposed)
				return;
			object u = url;
			bool cancel = false;
			DWebBrowserEvents2_BeforeNavigate2Event bn = new DWebBrowserEvents2_BeforeNavigate2Event(this, u, flags, target, post, headers, cancel);
			if (BeforeNavigate2 != null) BeforeNavigate2(this, bn);
			Sinks(s => s.BeforeNavigate2(this, ref u, ref flags, ref target, ref post, ref headers, ref cancel));
			if (bn.cancel || cancel)
				return;
			if (DownloadBegin != null) DownloadBegin(this, EventArgs.Empty);
			Sinks(s => s.DownloadBegin());

			string html = null;
			object status = 0;
			try
			{
				html = Fetch(url, post as byte[], headers as string);
			}
			catch (WebException ex)
			{
				HttpWebResponse r = ex.Response as HttpWebResponse;
				status = r != null ? (int)r.StatusCode : -1;
			}
			catch (Exception)
			{
				status = -1;
			}
			mshtml.HTMLDocumentClass doc = new mshtml.HTMLDocumentClass(this, html ?? "<html><head><title>Navigation Canceled</title></head><body>The page cannot be displayed: " + url + "</body></html>", url);
			Document = doc;
			doc.scrollTo = ScrollTo;
			if (html == null)
			{
				object frame = target;
				DWebBrowserEvents2_NavigateErrorEvent ne = new DWebBrowserEvents2_NavigateErrorEvent(this, u, frame, status, false);
				if (NavigateError != null) NavigateError(this, ne);
				Sinks(s => s.NavigateError(this, ref u, ref frame, ref status, ref cancel));
			}
			else
			{
				if (NavigateComplete2 != null) NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(this, u));
				Sinks(s => s.NavigateComplete2(this, ref u));
				string title = doc.title != "" ? doc.title : url;
				if (TitleChange != null) TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent(title));
				Sinks(s => s.TitleChange(title));
				doc.RunScripts();
			}
			Show(doc);
			if (DownloadComplete != null) DownloadComplete(this, EventArgs.Empty);
			Sinks(s => s.DownloadComplete());
			if (html != null)
			{
				if (DocumentComplete != null) DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, u));
				Sinks(s => s.DocumentComplete(this, ref u));
			}
			if (ProgressChange != null) ProgressChange(this, new DWebBrowserEvents2_ProgressChangeEvent(0, 0));
			Sinks(s => s.ProgressChange(0, 0));
		}

		/// <summary>
		/// The page's markup: about:blank is an empty document, http goes through HttpWebRequest
		/// (a non-empty byte[] body is POSTed with the "Name: value\r\n" headers), anything else is a file.
		/// </summary>
		private static string Fetch(string url, byte[] post, string headers)
		{
			if (url == "about:blank")
				return "<html><head></head><body></body></html>";
			if (!url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
				return File.ReadAllText(url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url);
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			foreach (string line in (headers ?? "").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int i = line.IndexOf(':');
				string name = line.Substring(0, i).Trim(), val = line.Substring(i + 1).Trim();
				if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
					req.ContentType = val;
				else
					req.Headers[name] = val;
			}
			if (post != null && post.Length > 0)
			{
				req.Method = "POST";
				req.ContentLength = post.Length;
				using (Stream st = req.GetRequestStream())
					st.Write(post, 0, post.Length);
			}
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
			using (StreamReader rd = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
				return rd.ReadToEnd();
		}

		/// <summary>The control's ActiveX object, as AxHost gives it: the connection point container.</summary>
		public object GetOcx() { return new Ocx(this); }

		private class Ocx : UCOMIConnectionPointContainer
		{
			private AxWebBrowser wb;
			public Ocx(AxWebBrowser wb) { this.wb = wb; }
			public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) { ppEnum = null; }
			public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
			{
				ppCP = riid == typeof(SHDocVw.DWebBrowserEvents2).GUID ? new ConnectionPoint(wb) : null;
			}
		}

		/// <summary>The DWebBrowserEvents2 connection point: Advise stores the sink, Unadvise removes it.</summary>
		private class ConnectionPoint : UCOMIConnectionPoint
		{
			private AxWebBrowser wb;
			public ConnectionPoint(AxWebBrowser wb) { this.wb = wb; }
			public void GetConnectionInterface(out Guid pIID) { pIID = typeof(SHDocVw.DWebBrowserEvents2).GUID; }
			public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) { ppCPC = new Ocx(wb); }
			public void Advise(object pUnkSink, out int pdwCookie)
			{
				pdwCookie = wb.nextCookie++;
				wb.sinks[pdwCookie] = (SHDocVw.DWebBrowserEvents2)pUnkSink;
			}
			public void Unadvise(int dwCookie) { wb.sinks.Remove(dwCookie); }
			public void EnumConnections(out UCOMIEnumConnections ppEnum) { ppEnum = null; }
		}
	}

	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_ClientToHostWindowEventHandler(object sender, DWebBrowserEvents2_ClientToHostWindowEvent e);
	public delegate void DWebBrowserEvents2_PropertyChangeEventHandler(object sender, DWebBrowserEvents2_PropertyChangeEvent e);
	public delegate void DWebBrowserEvents2_WindowClosingEventHandler(object sender, DWebBrowserEvents2_WindowClosingEvent e);
	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
	public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object pDisp, uRL, flags, targetFrameName, postData, headers; public bool cancel;
		public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel)
		{ this.pDisp = pDisp; this.uRL = uRL; this.flags = flags; this.targetFrameName = targetFrameName; this.postData = postData; this.headers = headers; this.cancel = cancel; }
	}
	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object pDisp, uRL;
		public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp, uRL;
		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}
	public class DWebBrowserEvents2_TitleChangeEvent
	{
		public string text;
		public DWebBrowserEvents2_TitleChangeEvent(string text) { this.text = text; }
	}
	public class DWebBrowserEvents2_ProgressChangeEvent
	{
		public int progress, progressMax;
		public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) { this.progress = progress; this.progressMax = progressMax; }
	}
	public class DWebBrowserEvents2_NavigateErrorEvent
	{
		public object pDisp, uRL, frame, statusCode; public bool cancel;
		public DWebBrowserEvents2_NavigateErrorEvent(object pDisp, object uRL, object frame, object statusCode, bool cancel)
		{ this.pDisp = pDisp; this.uRL = uRL; this.frame = frame; this.statusCode = statusCode; this.cancel = cancel; }
	}
	public class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;
		public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
	}
	public class DWebBrowserEvents2_ClientToHostWindowEvent
	{
		public int cX, cY;
		public DWebBrowserEvents2_ClientToHostWindowEvent(int cX, int cY) { this.cX = cX; this.cY = cY; }
	}
	public class DWebBrowserEvents2_PropertyChangeEvent
	{
		public string szProperty;
		public DWebBrowserEvents2_PropertyChangeEvent(string szProperty) { this.szProperty = szProperty; }
	}
	public class DWebBrowserEvents2_WindowClosingEvent
	{
		public bool isChildWindow, cancel;
		public DWebBrowserEvents2_WindowClosingEvent(bool isChildWindow, bool cancel) { this.isChildWindow = isChildWindow; this.cancel = cancel; }
	}
	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command; public bool enable;
		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable) { this.command = command; this.enable = enable; }
	}
	public class DWebBrowserEvents2_NewWindow2Event
	{
		public object ppDisp; public bool cancel;
		public DWebBrowserEvents2_NewWindow2Event(object ppDisp, bool cancel) { this.ppDisp = ppDisp; this.cancel = cancel; }
	}
}
