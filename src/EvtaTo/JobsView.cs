/*
 * Shows one page of job postings by having HTMLLib write the page markup for ViewParam to a temp
 * file and loading that file into the upper embedded browser, with a second browser at the bottom
 * for job details. The page talks back to the window through hidden inputs: a click on the INPUT
 * with id hdnAction makes DHTMLEvtClick read hdnAction, hdnVal1 and hdnVal2, and ProcessEvent
 * changes ViewParam and reloads. The window calls back into the page by name through its script
 * object (SelNext, SelPrev, PopUpNext, PopUpPrev). ViewParam, Ddoc and the
 * SkipLoading/start/LoadCnt guards are shared by every path. Ddoc is rebuilt on each list
 * DocumentComplete, so events must be rewired after every load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;
using mshtml;
using System.Diagnostics;
using System.IO;
using IEExample;
using System.Reflection;
using System.Web;
using System.Data;
using IXUTIL;

namespace EvtaTo
{
	public class JobsView : MdiChildBase
	{
        /// <summary>
        /// List browser; its DocumentComplete rebuilds Ddoc, rewires the page's click handler and
        /// sets the title.
        /// </summary>
        public BrowserLsr axWBJobList;
        private AxSHDocVw.AxWebBrowser axWBDetail;
        private EvtaTo.Windows.Forms.CollapsibleSplitter splitter1;
        /// <summary>
        /// Temp file path for the list page, created on the first LoadPage, overwritten on every
        /// later load and deleted when the window closes.
        /// </summary>
        private string HTMLFileName = null;
		private string HTMLDetailsFileName = null;
		/// <summary>
		/// Static, so it is shared by all JobsView windows; the PageSize action writes it back, and
		/// windows created later start with the last size chosen.
		/// </summary>
		public  static int PageSizeDef=20;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Wrapper over the list document; it is null until the first list DocumentComplete, and
        /// GetValue, CallJS and SetDocEvents read through it.
        /// </summary>
        IEExample.DHTMLDoc Ddoc = null;

        double HeightRatio= 2;
        public IXUTIL.JobsViewParams ViewParam = null;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ComboBox cbxSubsets;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolBarButton tbbtnPrev;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBarButton tbbtnNext;
        private System.Windows.Forms.ToolBarButton tbbtnSepar1;
        private System.Windows.Forms.ToolBarButton tbbtnHideShowDetail;
        private System.Windows.Forms.ToolBarButton tbbtnSep2;
        private System.Windows.Forms.ToolBarButton tbbtnRefresh;
        private System.Windows.Forms.ToolBarButton tbbtnCloseWnd;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItemNextJob;
        private System.Windows.Forms.MenuItem menuItemPrevJob;
        private System.Windows.Forms.MenuItem menuItemShowDetail;
        private System.Windows.Forms.MenuItem menuItemRefresh;
        string JobIdLast = "0";
        /// <summary>
        /// Construction time; LoadPage and a subset change ignore most calls made in the first 6
        /// seconds after it.
        /// </summary>
        private DateTime start = DateTime.Now;
        /// <summary>
        /// Kept true while the subset combo is being bound, so the selection changes that binding
        /// causes do not start page loads.
        /// </summary>
        public bool SkipLoading = true;
        /// <summary>
        /// Counts loads that passed the guards; only the first load may run inside the 6-second
        /// window after construction.
        /// </summary>
        int LoadCnt = 0;
    
		/// <summary>
		/// The page is not loaded here; OnHandleCreated queues LoadPage once the window handle
		/// exists.
		/// </summary>
		public JobsView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            SetResource();

            // The detail pane starts at a third of the form height; JobsView_Resize later sets it to
            // half on every resize.
            axWBDetail.Height = Height / 3;

            Init();

		}

        /// <summary>
        /// Resets the view to page size PageSizeDef, subset 1 and the company and location filter
        /// fields, then binds the combo and selects subset 1 by value.
        /// </summary>
        public void Init()
        {
            ViewParam = new IXUTIL.JobsViewParams();
            ViewParam.PageSize = PageSizeDef;
            ViewParam.SubsetID = 1;
            ViewParam.Filter2Fld = "company";
            ViewParam.Filter3Fld = "location";
            LoadSubsets();
            SelectSubset();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			ut.Trace("JobsView:Dispose:Start", ut.l.Mid);
			// Only the designer container, which owns imageList1, is disposed here; child
			// controls, both browsers included, are disposed by base.Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			ut.Trace("JobsView:base.Dispose:Start", ut.l.Mid);
			base.Dispose( disposing );
			ut.Trace("JobsView:Dispose:End", ut.l.Mid);
		}
#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(JobsView));
			this.axWBJobList = new EvtaTo.BrowserLsr();
			this.axWBDetail = new AxSHDocVw.AxWebBrowser();
			this.splitter1 = new EvtaTo.Windows.Forms.CollapsibleSplitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbbtnPrev = new System.Windows.Forms.ToolBarButton();
			this.tbbtnNext = new System.Windows.Forms.ToolBarButton();
			this.tbbtnSepar1 = new System.Windows.Forms.ToolBarButton();
			this.tbbtnHideShowDetail = new System.Windows.Forms.ToolBarButton();
			this.tbbtnRefresh = new System.Windows.Forms.ToolBarButton();
			this.tbbtnSep2 = new System.Windows.Forms.ToolBarButton();
			this.tbbtnCloseWnd = new System.Windows.Forms.ToolBarButton();
			this.cbxSubsets = new System.Windows.Forms.ComboBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemNextJob = new System.Windows.Forms.MenuItem();
			this.menuItemPrevJob = new System.Windows.Forms.MenuItem();
			this.menuItemShowDetail = new System.Windows.Forms.MenuItem();
			this.menuItemRefresh = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.axWBJobList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWBDetail)).BeginInit();
			this.panel1.SuspendLayout();
			this.toolBar1.SuspendLayout();
			this.SuspendLayout();
			// 
			// axWBJobList
			// 
			this.axWBJobList.ContainingControl = this;
			this.axWBJobList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWBJobList.Enabled = true;
			this.axWBJobList.Location = new System.Drawing.Point(0, 20);
			this.axWBJobList.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWBJobList.OcxState")));
			this.axWBJobList.Size = new System.Drawing.Size(500, 322);
			this.axWBJobList.TabIndex = 0;
			this.axWBJobList.DocumentCompleteExt += new DocumentCompleteEventHandler(this.axWBJobList_DocumentComplete);
			this.axWBJobList.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWBJobList_DocumentComplete);
			// 
			// axWBDetail
			// 
			this.axWBDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.axWBDetail.Enabled = true;
			this.axWBDetail.Location = new System.Drawing.Point(0, 350);
			this.axWBDetail.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWBDetail.OcxState")));
			this.axWBDetail.Size = new System.Drawing.Size(500, 150);
			this.axWBDetail.TabIndex = 1;
			this.axWBDetail.Resize += new System.EventHandler(this.axWBDetail_Resize);
			this.axWBDetail.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWBDetail_DocumentComplete);
			// 
			// splitter1
			// 
			this.splitter1.ControlToHide = this.axWBDetail;
			this.splitter1.ControlToShow = this.panel1;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.ExpandParentForm = false;
			this.splitter1.Location = new System.Drawing.Point(0, 342);
			this.splitter1.MinExtra = 50;
			this.splitter1.MinSize = 60;
			this.splitter1.Name = "splitter1";
			this.splitter1.ParentForm = this;
			this.splitter1.Size = new System.Drawing.Size(500, 8);
			this.splitter1.TabIndex = 17;
			this.splitter1.TabStop = false;
			this.splitter1.VisualStyle = EvtaTo.Windows.Forms.CollapsibleSplitter.VisualStyles.XP;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Lavender;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.axWBJobList,
																				 this.toolBar1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(500, 342);
			this.panel1.TabIndex = 2;
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.AutoSize = false;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbtnPrev,
																						this.tbbtnNext,
																						this.tbbtnSepar1,
																						this.tbbtnHideShowDetail,
																						this.tbbtnRefresh,
																						this.tbbtnSep2,
																						this.tbbtnCloseWnd});
			this.toolBar1.ButtonSize = new System.Drawing.Size(10, 10);
			this.toolBar1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.cbxSubsets});
			this.toolBar1.Divider = false;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(500, 20);
			this.toolBar1.TabIndex = 18;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbbtnPrev
			// 
			this.tbbtnPrev.ImageIndex = 0;
			this.tbbtnPrev.ToolTipText = "Previous Job  F2";
			// 
			// tbbtnNext
			// 
			this.tbbtnNext.ImageIndex = 1;
			this.tbbtnNext.ToolTipText = "Next Job F3";
			// 
			// tbbtnSepar1
			// 
			this.tbbtnSepar1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbtnHideShowDetail
			// 
			this.tbbtnHideShowDetail.ImageIndex = 4;
			this.tbbtnHideShowDetail.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbbtnHideShowDetail.ToolTipText = "Show/Hide Details  F4";
			// 
			// tbbtnRefresh
			// 
			this.tbbtnRefresh.ImageIndex = 6;
			this.tbbtnRefresh.ToolTipText = "Refresh  F5";
			// 
			// tbbtnSep2
			// 
			this.tbbtnSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbtnCloseWnd
			// 
			this.tbbtnCloseWnd.ImageIndex = 5;
			this.tbbtnCloseWnd.ToolTipText = "Close Window";
			// 
			// cbxSubsets
			// 
			this.cbxSubsets.Location = new System.Drawing.Point(140, 0);
			this.cbxSubsets.Name = "cbxSubsets";
			this.cbxSubsets.Size = new System.Drawing.Size(250, 21);
			this.cbxSubsets.TabIndex = 19;
			this.cbxSubsets.Text = "Subsets";
			this.cbxSubsets.SelectedIndexChanged += new System.EventHandler(this.cbxSubsets_SelectedIndexChanged);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.menuItemNextJob,
					this.menuItemPrevJob,
					this.menuItemShowDetail,
					this.menuItemRefresh});
			// 
			// menuItemNextJob
			// 
			this.menuItemNextJob.Index = 0;
			this.menuItemNextJob.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuItemNextJob.Text = "Next Job";
			this.menuItemNextJob.Click += new System.EventHandler(this.menuItemNextJob_Click);
			// 
			// menuItemPrevJob
			// 
			this.menuItemPrevJob.Index = 1;
			this.menuItemPrevJob.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemPrevJob.Text = "Previouse Job ";
			this.menuItemPrevJob.Click += new System.EventHandler(this.menuItemPrevJob_Click);
			// 
			// menuItemShowDetail
			// 
			this.menuItemShowDetail.Index = 2;
			this.menuItemShowDetail.Shortcut = System.Windows.Forms.Shortcut.F4;
			this.menuItemShowDetail.Text = "Show Details ";
			this.menuItemShowDetail.Click += new System.EventHandler(this.menuItemShowDetail_Click);
			// 
			// menuItemRefresh
			// 
			this.menuItemRefresh.Index = 3;
			this.menuItemRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItemRefresh.Text = "Refresh";
			this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
			// 
			// JobsView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 500);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1,
																		  this.splitter1,
																		  this.axWBDetail});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "JobsView";
			this.Text = "Jobs View";
			this.Resize += new System.EventHandler(this.JobsView_Resize);
			this.MdiChildActivate += new System.EventHandler(this.JobsView_MdiChildActivate);
			this.Load += new System.EventHandler(this.JobsView_Load);
			this.Closed += new System.EventHandler(this.JobsView_Closed);
			this.Activated += new System.EventHandler(this.JobsView_Activated);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.JobsView_Layout);
			((System.ComponentModel.ISupportInitialize)(this.axWBJobList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWBDetail)).EndInit();
			this.panel1.ResumeLayout(false);
			this.toolBar1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
#endregion
#region  Events Handling


        /// <summary>
        /// Ddoc is still null at load time, so this focuses the list browser control itself.
        /// </summary>
        private void JobsView_Load(object sender, System.EventArgs e)
        {
            SetFocusIE();
        }

        /// <summary>
        /// BeginInvoke queues LoadPage to run after the current message, once the handle exists;
        /// because LoadCnt is still 0, this first load passes the 6-second guard.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated (e);
            this.BeginInvoke( new MethodInvoker(this.LoadPage) );
        }

		/// <summary>
		/// Removes both temp HTML files; a failed delete is swallowed so closing always completes.
		/// </summary>
		private void JobsView_Closed(object sender, System.EventArgs e)
		{
			try
			{
				if(ut.IsStrSet(HTMLFileName))
				{
					File.Delete(HTMLFileName);
				}
				if(ut.IsStrSet(HTMLDetailsFileName))
				{
					File.Delete(HTMLDetailsFileName);
				}
			}
			catch (Exception )
			{
			}
		}

		private void JobsView_Activated(object sender, System.EventArgs e)
		{
		    axWBJobList.Select();
			ut.Trace("JobsView_Activated");
		}

		private void JobsView_MdiChildActivate(object sender, System.EventArgs e)
		{
			ut.Trace("JobsView_MdiChildActivate");
		}
        private void CalcRatio()
        {
            HeightRatio = this.Height/axWBDetail.Height;
        }

        private void axWBDetail_Resize(object sender, System.EventArgs e)
        {
        }
		/// <summary>
		/// Example: resizing the form to 600 pixels high sets the detail pane to 300, replacing any
		/// height set with the splitter.
		/// </summary>
		private void JobsView_Resize(object sender, System.EventArgs e)
		{
			axWBDetail.Height = this.Height/2;
		}

		private void JobsView_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
		}



		#endregion

#region  Navigation Methods
    
        /// <summary>
        /// Skips the load when there is no ViewParam, while subsets are binding, or inside the
        /// first 6 seconds for any call after the first. Example: a call at 0.2 s passes and sets
        /// LoadCnt to 1, a call at 3 s returns, and a call at 7 s passes.
        /// </summary>
        public void LoadPage()
        {
            if(ViewParam == null)
                return;
            if( SkipLoading )
                return;
            TimeSpan ts = DateTime.Now.Subtract(start);
            ut.Trace("LoadPage:",ts.TotalMilliseconds.ToString(),IXUTIL.ut.l.Mid);
            if( ts.TotalSeconds < 6 && LoadCnt > 0 )
                return;
            LoadCnt++;
            ut.Trace("LoadPage:",ts.TotalSeconds.ToString(),IXUTIL.ut.l.Mid);

            if( !ut.IsStrSet(HTMLFileName) )
            {
                HTMLFileName = ut.TmpFileName("files","jv.html");
            }

            TStr str1 = TStr.New;

            // ViewParam is passed by ref, so after this call the field may refer to an object that
            // HTMLLib supplied.
            HTMLLib hth = new HTMLLib(HTMLFileName);
    		hth.LoadJobsViewPage(str1,ref ViewParam);
            ut.FileWrite(str1.ToString(),HTMLFileName);
            // Navigation is asynchronous; axWBJobList_DocumentComplete finishes the work once the
            // page has loaded.
            Navigate(HTMLFileName,this.axWBJobList);
        }
		    
		/// <summary>
		/// An empty id is ignored; otherwise the details page is written to its own temp file and
		/// shown in the bottom browser.
		/// </summary>
		private void LoadDetails(string id)
		{
			if(!ut.IsStrSet(id))
				return;
            JobIdLast = id;
            if( !ut.IsStrSet(HTMLDetailsFileName) )
            {
                HTMLDetailsFileName = ut.TmpFileName("files","jd.html");
            }
            TStr str1 = TStr.New;
            HTMLLib hth = new HTMLLib(HTMLDetailsFileName);
            hth.LoadDetailsPage(id,str1);
            ut.FileWrite(str1.ToString(),HTMLDetailsFileName);
            Navigate(HTMLDetailsFileName,this.axWBDetail);
        }




        /// <summary>
        /// Shortcut for the params overload with the file path as URL and no target, headers or
        /// post data.
        /// </summary>
        public void Navigate( String fileName , AxWebBrowser WebBrowser )
        {
            Navigate(WebBrowser,fileName);
            return;
        }

        /// <summary>
        /// data is positional: URL, target frame, header string, post data, then the value for the
        /// second Navigate argument; a URL that is not a string becomes about:blank.
        /// </summary>
        public void Navigate( AxWebBrowser WebBrowser, params object[] data )
        {
            string url = data.Length > 0 && data[0] is string ? (string)data[0] : "about:blank";
            object target = data.Length > 1 && data[1] is string ? data[1] : "";
            object flags = data.Length > 2 && data[2] is string ? data[2] : "";
            object post=new string(' ', 0);
            // A string post body gets a form Content-Type header added if none is present, and
            // each character is stored as one byte, so "a=1&b=2" becomes 7 bytes.
            if (data.Length > 3)
            {
                post = data[3];
                if (post is string)
                {
                    if (((string)flags).IndexOf("Content-Type:") < 0)
                    {
                        flags = (string)flags + "Content-Type: application/x-www-form-urlencoded\r\n";
                    }
                    //hack to workaround the bug that passing a string doesn't work
                    string poststr = (string)data[3];
                    post = new byte[poststr.Length];
                    for (int i=0;i<poststr.Length;i++)
                    {
                        ((byte[])post)[i] = (byte)poststr[i];
                    }
                }
            }
            // In the ActiveX Navigate order (URL, Flags, TargetFrameName, PostData, Headers),
            // header goes in the second slot, defaulting to 0, and the header string built in
            // flags goes last.
            object header = data.Length > 4 ? data[4] : 0;
            WebBrowser.Navigate(url, ref header, ref target, ref post, ref flags);
            // The browser's DocumentComplete puts the cursor back to default.
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// A new DHTMLDoc is made for every completed document, and the hdnAction click handler is
        /// attached again because each load replaces the page's elements.
        /// </summary>
        private void axWBJobList_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            Ddoc = new DHTMLDoc( axWBJobList.Document );
           
            this.Cursor = Cursors.Default;
            SetDocEvents();
            toolBar1.Cursor = Cursors.Default;


            SetFocusIE();
            SetTitle();

        }

        /// <summary>
        /// Once a page is loaded, focus goes to its window so keystrokes reach the page; before
        /// that, the control itself gets focus.
        /// </summary>
        public void SetFocusIE()
        {
            if( Ddoc != null )
            {
                if( Ddoc.doc2 != null && Ddoc.doc2.parentWindow != null )
                {
                    Ddoc.doc2.parentWindow.focus();
                }
            }
            else
            {
                ActiveControl = axWBJobList;
                axWBJobList.Focus();
            }
        }


        private void axWBDetail_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            this.Cursor = Cursors.Default;
        }


        /// <summary>
        /// Only INPUT elements whose id is hdnAction get the click handler; an element that throws
        /// is traced and skipped.
        /// </summary>
        private void SetDocEvents()
        {
            if( Ddoc == null )
                return;
            
            IHTMLElementCollection	els = Ddoc.doc3.getElementsByTagName("INPUT");
            
            foreach (IHTMLElement el in els)
            {
                try
                {
                    if( el.id != "hdnAction" )
                        continue;
                    DHTMLElement hp = new DHTMLElement(Ddoc, el);
                    hp.onClick +=  new DHTMLEvent(DHTMLEvtClick);
                }
                catch(Exception ex)
                {
                    ut.Trace("Error:",el.tagName+" "+ex.ToString());
                }
            }
            
        }

        /// <summary>
        /// Returns the value attribute of the first element with this name, or "" when no element
        /// has it; an element whose value cannot be read as a string is traced and the next one is
        /// tried.
        /// </summary>
        private string GetValue(string name)
        {
            string rc = "";
            IHTMLElementCollection	els = Ddoc.doc3.getElementsByName(name);
            foreach (IHTMLElement el in els)
            {
                try
                {
                    return (string)el.getAttribute("value",0);
                }
                catch(Exception ex)
                {
                    ut.Trace("Error:",el.tagName+" "+ex.ToString());
                }
            }
            return rc;
        }

        /// <summary>
        /// The page fills the hidden fields before the click, so they are read only now;
        /// cancelBubble stops the click from reaching outer page handlers.
        /// </summary>
        private void DHTMLEvtClick(IHTMLEventObj e, DHTMLDoc src_doc)
        {
            string action = GetValue("hdnAction");
            string val1 = GetValue("hdnVal1");
            string val2 = GetValue("hdnVal2");

            ProcessEvent(action,val1,val2);

            e.cancelBubble = true;
        }

        private void DHTMLEvtChange(IHTMLEventObj e, DHTMLDoc src_doc)
        {
            MessageBox.Show("DHTMLEvtChange");
            string rc = "DHTMLEvtClick:";
            rc += e.srcElement.tagName + " ";
            rc += e.srcElement.id + " ";
            ut.Trc(rc);
            e.cancelBubble = true;
        }

        /// <summary>
        /// The MDI container holds a single popup. If there is none or it is hidden, a new one is
        /// created at the old popup's size and position, or at 344x517 at 10,10 for the first one.
        /// A visible popup instead reloads with this id and is activated.
        /// </summary>
        private void ShowPopUp(string id)
        {
            JobIdLast = id;
            MdiContainer mdic = this.MdiParent as MdiContainer;
            if( mdic == null )
                return;
            if( mdic.PopUpWin == null || !mdic.PopUpWin.Visible )
            {
                Size sz;
                int pop_up_top = 10;
                int pop_up_left = 10;
                if( mdic.PopUpWin != null )
                {
                    sz = mdic.PopUpWin.ClientSize;
                    pop_up_top = mdic.PopUpWin.Top;
                    pop_up_left = mdic.PopUpWin.Left;
                }
                else
                {
                    sz = new Size(344,517);
                }
                mdic.PopUpWin = new PopupView(this,id);
                mdic.PopUpWin.ClientSize = sz;
                mdic.PopUpWin.Top = pop_up_top;
                mdic.PopUpWin.Left = pop_up_left;
                mdic.PopUpWin.Show();
            }
            else
            {
                mdic.PopUpWin.LoadDetails(this,id);
                mdic.PopUpWin.Activate();
            }
        }

        /// <summary>
        /// Runs the list page's PopUpNext script function.
        /// </summary>
        public void PopUpNextJob()
        {
            CallJS("PopUpNext");
        }

        public void PopUpPrevJob()
        {
            CallJS("PopUpPrev");
        }

        /// <summary>
        /// Example Sort: with SortDesc false, the first "date" only sets SortFld, and a second
        /// "date" flips SortDesc to true; picking another field keeps the current direction.
        /// PageSize also resets to page 1. An unknown action shows its three values in a message
        /// box.
        /// </summary>
        private void ProcessEvent(string action, string val1, string val2)
        {
            switch (action)
            {
                case "Reload":
                    LoadSubsets();
                    SelectSubset();
                    LoadPage();
                    break;
                case "Page":
                    ViewParam.CurPage = ut.GetInt(val1);
                    LoadPage();
                    break;
                case "NextPage":
                    ViewParam.CurPage++;
                    LoadPage();
                    break;
                case "PrevPage":
                    ViewParam.CurPage--;
                    LoadPage();
                    break;
                case "PageSize":
                    ViewParam.CurPage=1;
                    ViewParam.PageSize=ut.GetInt(val1);
                    PageSizeDef = ViewParam.PageSize;
                    LoadPage();
                    break;
                case "DblClick":
                    ShowPopUp(val1);
                    break;
                case "DocSubmit":
                    DocSubmit();
                    break;
                case "Sort":
                    string fld_name = val1;
                    if(ViewParam.SortFld == fld_name)
                        ViewParam.SortDesc = !ViewParam.SortDesc;
                    else
                        ViewParam.SortFld = fld_name;
                    LoadPage();
                    break;
                case "Detail":
                    LoadDetails(val1);
                    break;
                case "HideShowDetail":
                    splitter1.ToggleState();
                    break;
                case "SaveSearch":
                    SaveSearch();
                    break;
                default:
                    MessageBox.Show(action+" "+val1+" "+val2,"UnHandled action");
                    break;
            }
        }

        /// <summary>
        /// Late-bound call through the document's script object by name, so it needs a completed
        /// list document whose script defines func_name; before the first list page has loaded it
        /// does nothing.
        /// </summary>
        private void CallJS(string func_name)
        {
            if (this.Ddoc == null)
                return;
            object script = this.Ddoc.Script;
            script.GetType().InvokeMember(func_name, BindingFlags.InvokeMethod, null, script, null);
        }

        private void DocSubmit()
        {
            LoadFilterFlds();
            LoadPage();
        }
        /// <summary>
        /// Filters are read from the page first, so the saved subset matches what is typed there
        /// even if it was never submitted.
        /// </summary>
        private void SaveSearch()
        {
            LoadFilterFlds();
            DialogCopySubset.SaveSearchToSubset(ViewParam,this);
        }

        /// <summary>
        /// Copies the page's filter list boxes and text inputs, matched by element name, into
        /// ViewParam.
        /// </summary>
        private void LoadFilterFlds()
        {
            ViewParam.Filter1Fld = GetValue("lsbFltr1");
            ViewParam.Filter1Val = GetValue("Filter1Val");
            ViewParam.Filter2Fld = GetValue("lsbFltr2");
            ViewParam.Filter2Val = GetValue("Filter2Val");
            ViewParam.Filter3Fld = GetValue("lsbFltr3");
            ViewParam.Filter3Val = GetValue("Filter3Val");
            ViewParam.FilterDateFld = GetValue("lsbFilterDateFld");
            ViewParam.FilterDateVal = GetValue("lsbFilterDateVal");

        }

        #endregion
        #region  Utilities


        /// <summary>
        /// Selects by value, which raises SelectedIndexChanged when the selection actually changes.
        /// </summary>
        public void SelectSubset()
        {
            cbxSubsets.SelectedValue = ViewParam.SubsetID;
        }

        /// <summary>
        /// Takes the title from the subset combo, then calls the container's activation handler
        /// directly so the container sees the new title.
        /// </summary>
        private void SetTitle()
        {
            this.Text = cbxSubsets.Text.Trim();
            Title = this.Text;
            MDIContainer.MdiContainer_MdiChildActivate(null,null);
        }

        /// <summary>
        /// SelectedValue is unboxed to int, so the ID column must hold int values. The title is set
        /// and the page reloads even when the subset has not changed.
        /// </summary>
        private void cbxSubsets_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(ViewParam == null)
                return;
            if( SkipLoading )
                return;
            if(cbxSubsets.SelectedValue==null)
                return;

            TimeSpan ts = DateTime.Now.Subtract(start);
            if( ts.TotalSeconds < 6 )
                return;

            object obj =cbxSubsets.SelectedValue;
            if(obj==null)
                return;
            int val = (int) obj;

            if(val != ViewParam.SubsetID)
            {
                ViewParam.SubsetID = val;
            }
            SetTitle();
            LoadPage();
        }

        /// <summary>
        /// DropDownList stops typed text, and SkipLoading brackets the DataSource assignment. Each
        /// row's Name is trimmed in the bound data itself.
        /// </summary>
        private void LoadSubsets()
        {
            cbxSubsets.DropDownStyle = ComboBoxStyle.DropDownList;
            HTDB  htdb = new HTDB();

            SkipLoading = true;
            cbxSubsets.BeginUpdate();
            cbxSubsets.DataSource = htdb.SubsetList();
            cbxSubsets.DisplayMember = "Name";
            cbxSubsets.ValueMember = "ID";
            for (int i=0;i < cbxSubsets.Items.Count;i++)
            {
                DataRowView drv = cbxSubsets.Items[i] as DataRowView;
                
                drv["Name"] = ((string)drv["Name"]).Trim();
            }
            cbxSubsets.EndUpdate();
            SkipLoading = false;
        }

        /// <summary>
        /// Selects the subset whose ID is one greater than the current one, after writing the
        /// current ID and name to the status bar.
        /// </summary>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
             object item = cbxSubsets.SelectedItem;
            if(item == null)
                return;
            DataRowView drv = item as DataRowView;
            if(drv==null)
                return;
            int id = (int)drv["ID"];
            string nm = (string)drv["Name"];
            PrintStatusBar(id+" , "+nm);
            id++;
            cbxSubsets.SelectedValue=id;
        }

        /// <summary>
        /// Attaching the context menu makes its F2 to F5 shortcuts work on the form; the toggle
        /// button is synced to the splitter's starting state.
        /// </summary>
        private void SetResource()
        {
            ContextMenu = this.contextMenu1;
            tbbtnHideShowDetail.Pushed = !splitter1.IsCollapsed;
        }

        #endregion

        /// <summary>
        /// Indexes follow the Buttons array order, with separators at 2 and 5; any exception from
        /// closing is ignored.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            int bi = toolBar1.Buttons.IndexOf(e.Button);
            switch (bi)
            {
                case 0:
                    menuItemPrevJob_Click(null,null);
                    break;
                case 1:
                    menuItemNextJob_Click(null,null);
                    break;
                case 2: //separator;
                    break;
                case 3:
                    menuItemShowDetail_Click(null,null);
                    break;
                case 4:
                    menuItemRefresh_Click(null,null);
                    break;
                case 5: //separator
                    break;
                case 6:
                    try
                    {
                        this.Close();
                    }
                    catch
                    {
                    }
                    break;
            }
        }

        private void tbbtnNext_Click()
        {
        }

        /// <summary>
        /// Moves the page selection through the SelNext script function.
        /// </summary>
        private void menuItemNextJob_Click(object sender, System.EventArgs e)
        {
            CallJS("SelNext");
        }

        private void menuItemPrevJob_Click(object sender, System.EventArgs e)
        {
            CallJS("SelPrev");
        }

        /// <summary>
        /// Toggles the detail pane and keeps the toolbar button's pushed state matching it.
        /// </summary>
        private void menuItemShowDetail_Click(object sender, System.EventArgs e)
        {
            splitter1.ToggleState();
            tbbtnHideShowDetail.Pushed=!splitter1.IsCollapsed;
        }

        /// <summary>
        /// Rebinds the subsets, selects the current subset again and reloads; the reload is still
        /// subject to LoadPage's guards.
        /// </summary>
        private void menuItemRefresh_Click(object sender, System.EventArgs e)
        {
            LoadSubsets();
            SelectSubset();
            LoadPage();
        }

	}
}
