/*
 * Hosts a WebBrowser ActiveX control that fills the window and, on load, navigates to a local help
 * page; the cursor shows busy from each Navigate call until DocumentComplete. Start2 offers a
 * second path: it writes a generated job-list page into a temporary file, records its name in
 * HTMLFileName and navigates to it, and the close handler deletes that file. After every completed
 * load, the DHTML document is wrapped in Ddoc and a click handler is hooked to the hidden
 * hdnAction input, so in-page script calls reach DHTMLEvtClick. LoadPage, LoadHeader and
 * LoadFooter write into one TStr buffer in that order, after HTMLFileName is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Data;
using System.IO;
using System.Web;
using IXUTIL;

namespace EvtaTo
{
	/// <summary>
	/// Summary description for SingleView.
	/// </summary>
	public class SingleView : System.Windows.Forms.Form
	{
		private AxSHDocVw.AxWebBrowser axWBJobList;
		/// <summary>
		/// Path of the generated temporary page; null until Start2 runs, which tells the close
		/// handler whether there is a file to delete and gives LoadHeader the folder for the
		/// stylesheet link.
		/// </summary>
		private string HTMLFileName;
		/// <summary>
		/// Wrapper over the currently loaded document, replaced on every DocumentComplete;
		/// SetDocEvents does nothing while it is null.
		/// </summary>
		private IEExample.DHTMLDoc Ddoc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SingleView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SingleView));
			this.axWBJobList = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWBJobList)).BeginInit();
			this.SuspendLayout();
			// 
			// axWBJobList
			// 
			this.axWBJobList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWBJobList.Enabled = true;
			this.axWBJobList.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWBJobList.OcxState")));
			this.axWBJobList.Size = new System.Drawing.Size(616, 621);
			this.axWBJobList.TabIndex = 0;
			this.axWBJobList.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWBJobList_DocumentComplete);
			// 
			// SingleView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(616, 621);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.axWBJobList});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SingleView";
			this.Text = "Jobs View";
			this.Load += new System.EventHandler(this.SingleView_Load);
			this.Closed += new System.EventHandler(this.SingleView_Closed);
			((System.ComponentModel.ISupportInitialize)(this.axWBJobList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private void SingleView_Load(object sender, System.EventArgs e)
		{
			Start();
		}

		private void SingleView_Closed(object sender, System.EventArgs e)
		{
			if(HTMLFileName != null)
				File.Delete(HTMLFileName);
		}
		private void Start()
		{
			// Resolves the help page path through ut.FileNameFull and shows it; no temporary file
			// is made on this path, so HTMLFileName stays null.
			string fname = ut.FileNameFull(@"files\doc\AAJ.htm");
			Navigate(fname);
		}
		private void Start2()
		{
			// The file name must be set before LoadPage, because LoadHeader reads its directory to
			// build the stylesheet link.
			HTMLFileName = ut.TmpFileName("files","jv.html");
			TStr buf = TStr.New;
			LoadPage(buf);
			ut.FileWrite(buf.ToString(), HTMLFileName);
			Navigate(HTMLFileName);
		}
		/// <summary>
		/// Takes up to five optional arguments in order: url, target frame, extra headers, post
		/// data and flags; a missing or non-string url falls back to about:blank, and a missing
		/// target or headers become empty strings.
		/// </summary>
		public  void Navigate(params object[] data)
		{
			string url    = (data.Length > 0 && data[0] is string) ? (string)data[0] : "about:blank";

			object target = (data.Length > 1 && data[1] is string) ? data[1] : "";
			object hdrs    = (data.Length > 2 && data[2] is string) ? data[2] : "";
			object post    = "";
			if (data.Length > 3){
				post  = data[3];
				// A string body becomes one byte per character, keeping only the low 8 bits, and a
				// form content type is appended unless the headers already name one; for example
				// "a=1" becomes bytes 97, 61, 49.
				if (post is  string) {
					string s;
					int i;
					if (((string)hdrs).IndexOf("Content-Type:") < 0)
						hdrs = hdrs + "Content-Type: application/x-www-form-urlencoded\r\n";
					s = (string)(data[3]);
					post = new byte[s.Length];
					for (i=0; i<s.Length; i++) ((byte[])post)[i] = (byte)s[i];
				}
			}
			object flags = (data.Length > 4) ? data[4] : 0x00000000;		
			axWBJobList.Navigate(url, ref flags, ref target, ref post, ref hdrs);
			// The busy cursor stays until axWBJobList_DocumentComplete resets it.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor; 
		}

		private void axWBJobList_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// Each finished load replaces the wrapper, so handlers are attached again to the new
			// document's elements.
			this.Ddoc = new IEExample.DHTMLDoc( axWBJobList.Document );
			this.Cursor = System.Windows.Forms.Cursors.Default; 
			SetDocEvents();
		}

		private void SetDocEvents()
		{
			if(this.Ddoc == null)
				return;

			mshtml.IHTMLElementCollection tags = this.Ddoc.doc3.getElementsByTagName("INPUT");

			foreach (mshtml.IHTMLElement tag in tags) 
			{
				try
				{
					// Only the hidden hdnAction input gets a click handler; SubmitMe in the
					// generated page fills it and calls its click method.
					if(tag.id != "hdnAction")
						continue;

					IEExample.DHTMLElement h = new IEExample.DHTMLElement(this.Ddoc, tag);
					h.onClick   += new IEExample.DHTMLEvent(DHTMLEvtClick);
				}
				catch(Exception ex)
				{
					// A failure on one element is logged and the loop goes on with the rest.
					ut.Trace("Error:",tag.tagName +" "+ ex.ToString(), ut.l.Error);
				}

			}
		}

		private void DHTMLEvtClick( mshtml.IHTMLEventObj e, IEExample.DHTMLDoc src_doc)
		{

			MessageBox.Show("DHTMLEvtClick");
			 string s = "DHTMLEvtClick:";
			s += e.srcElement.tagName + " ";
			s += e.srcElement.id + " ";

			ut.Trc(s);
			// Stops the click from bubbling further in the page.
			e.cancelBubble = true;
		}

		private void DHTMLEvtChange( mshtml.IHTMLEventObj e, IEExample.DHTMLDoc src_doc)
		{

			MessageBox.Show("DHTMLEvtChange");
			 string s = "DHTMLEvtClick:";
			s += e.srcElement.tagName + " ";
			s += e.srcElement.id + " ";

			ut.Trc(s);
			e.cancelBubble = true;
		}
		private  void   LoadHeader(TStr buf){

			// The stylesheet link uses the temp file's folder, so HTMLFileName must not be null
			// here.
			string path = Path.GetDirectoryName(HTMLFileName);
			// The mouse scripts color the parent of the element under the pointer, so hovering a
			// cell in a row with class ItemStyle or AlternatingItemStyle highlights that row and
			// leaving restores its base color; the hidden inputs at the end are how SubmitMe
			// passes an action and a value to the host.
			buf.add(
				"<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">"
				,"<TITLE>Evtato</TITLE>"
				,"<meta content=\"JavaScript\" name=\"vs_defaultClientScript\">"
				,"<HTML><HEAD>"
				,"<LINK href='", path, "\\CSS\\evtato.css' rel='stylesheet'>"
				,"<STYLE>A { FONT-WEIGHT: bolder; FONT-SIZE: 8pt; COLOR: white; FONT-FAMILY: Verdana, Arial, 'MS Sans Serif', Helvetica; BACKGROUND-COLOR: #003366; TEXT-ALIGN: left }\r\n" + 
				"\t    .HeadBtn { FONT-WEIGHT: bolder; FONT-SIZE: 7pt; COLOR: black; BACKGROUND-COLOR:#dfe4e8; font-variant:small-caps; }\r\n" +
				"\t    SPAN { COLOR:dodgerblue; FONT-SIZE:10pt; }\r\n" +
				"\t    .TitleMain { cursor: default; }\r\n" +
				"       </STYLE>" 		
				,"<script language='javascript' id='clientEventHandlersJS'>"
				,"\r\n" + 
"    function document_onmouseout(){\r\n" + 
"\t    if(window.event.srcElement == null )\r\n" + 
"\t\t    return;\r\n" + 
"\t    if (window.event.srcElement != null)\r\n" + 
"\t\t    if (window.event.srcElement.parentElement.className == 'ItemStyle'){\r\n" + 
"\t\t\t    window.event.srcElement.parentElement.style.backgroundColor = '#dfe4e8'; \r\n" + 
"\t\t    }\r\n" + 
"\t\t    if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){\r\n" + 
"\t\t\t    window.event.srcElement.parentElement.style.backgroundColor = '#F7F7F7'; \r\n" + 
"\t\t    }\r\n" + 
"    }\t\r\n" + 
"\r\n" + 
"    function document_onmouseover(){\r\n" + 
"\t    if(window.event.srcElement == null )\r\n" + 
"\t\t    return;\r\n" + 
"\t    if (window.event.srcElement != null)\r\n" + 
"\t\t    if (window.event.srcElement.parentElement.className == 'ItemStyle'){\r\n" + 
"\t\t\t    window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE';\r\n" + 
"\t\t    }\r\n" + 
"\t\t    if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){\r\n" + 
"\t\t\t    window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE'; \r\n" + 
"\t\t    }\r\n" + 
"    }\t\t\r\n" + 
"function SubmitMe(action, par1){\r\n" + 
"  document.EvtaTo.hdnVal1.value=par1;\r\n" + 
"  document.EvtaTo.hdnAction.value=action;\r\n" + 
"  alert(document.EvtaTo.hdnAction.value);\r\n" + 
"  document.EvtaTo.hdnAction.click();\r\n" + 
"  return;\r\n" + 
"}\r\n" + 
"      "
				,"</script> \n"
				,"<script LANGUAGE='javascript' FOR='document' EVENT='onmouseover'>\r\n" + 
				"\t      document_onmouseover()\r\n" + 
				"       </script>\r\n" +
				"       <script LANGUAGE='javascript' FOR='document' EVENT='onmouseout'>\r\n" + 
				"\t      document_onmouseout()\r\n" + 
				"       </script>\r\n" +
				"      </HEAD>"
				,"\n"
				,"<body leftMargin=3 topMargin=1>\r\n" 
				+ "<form id='EvtaTo' name='EvtaTo' method='post'  >\r\n"
				+ "<input type='hidden' id='hdnAction' name='hdnAction'>\r\n"
				+ "<input type='hidden' id='hdnVal1' name='hdnVal1'>\r\n"
		
			);
		}

		/// <summary>
		/// Closes the form and body that LoadHeader opened.
		/// </summary>
		void LoadFooter(TStr buf)
		{
			buf.add("</form>" + "\n   </body>  \n</HTML>");
		}

		private  void   LoadPage(TStr buf){

			LoadHeader(buf);
			buf.add("<a href=javascript:SubmitMe('Reload','10');>Reload</a>");
			buf.add(
				"<table  id='tblMain2' width='760' cellSpacing='0' cellPadding='0' border='1'>\r\n" +
				"             <tr class='AlternatingItemStyle'>  \r\n" +
				"             <td >\r\n" +
				"              row aaaaaa\r\n" +
				"             </td>\r\n" +
				"             </tr></table>  "			
			);


			HTDB db = new HTDB();
			JobsViewParams viewParam = new JobsViewParams();
			// Reads all stored postings through HTDB; each field passes through db.dbv and is
			// HTML-encoded before it is written into a cell.
			IDataReader rdr = db.GetAllDATA(ref viewParam);

			buf.add(
				"<table id='tblMain' width='100%' cellSpacing='0' cellPadding='0' border='0'>\r\n" +
				"<tr class='tableHead'>\r\n <td COLSPAN='4'>Titles</td>\r\n</tr>\r\n"
				);

			// alt1 is flipped before each row, so rows alternate starting with
			// AlternatingItemStyle, then ItemStyle; these class names are what the mouseover
			// script looks for on the row of the hovered cell.
			bool alt1 = true;
			while(rdr.Read())
			{
				alt1 = !alt1;
				if(alt1){
					buf.add("<tr class='ItemStyle'>\n");
				}
				else{
					buf.add("<tr class='AlternatingItemStyle'>");
				}

			
				buf.add("<td nowrap>"
					, HttpUtility.HtmlEncode(db.dbv(rdr["jtitle"]))
					,"</td>\n");

				buf.add("<td nowrap>"
					, HttpUtility.HtmlEncode(db.dbv(rdr["company"]))
					,"</td>\n");

				buf.add("<td nowrap>"
					, HttpUtility.HtmlEncode(db.dbv(rdr["location"]))
					,"</td>\n");

				buf.add("<td nowrap>"
					, HttpUtility.HtmlEncode(db.dbv(rdr["postid"]))
					,"</td>\n");

				buf.add("<td nowrap>"
					, HttpUtility.HtmlEncode(db.dbv(rdr["website"]))
					,"</td> \n</tr>");


			}
			// Closes the connection and with it the reader.
			db.CloseConnection();
			buf.add("</table>");
			LoadFooter(buf);
		}
  }
}
