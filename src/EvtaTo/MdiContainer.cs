/*
 * The main window that AppCont shows: an MDI container with a status bar (the children's
 * PrintStatusBar) and a menu that opens the Folders window, a Jobs View of the Inbox, the upload
 * view (kept in ConfView), the upload-settings dialog, the help window and the update check, plus
 * the Window list and Exit. It holds the single job popup (PopUpWin) and shows the active child's
 * Title in its caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvtaTo
{
	public class MdiContainer : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFolders;
		private System.Windows.Forms.MenuItem menuJobsView;
		private System.Windows.Forms.MenuItem menuUpload;
		private System.Windows.Forms.MenuItem menuUploadSettings;
		private System.Windows.Forms.MenuItem menuSep1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuWindow;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpView;
		private System.Windows.Forms.MenuItem menuCheckUpdate;
		/// <summary>
		/// The upload view; made once by StartConfigView and made again after it was closed.
		/// </summary>
		public ConfigView ConfView;
		/// <summary>
		/// The job popup that JobsView.ShowPopUp makes and reuses.
		/// </summary>
		public PopupView PopUpWin;

		public MdiContainer()
		{
			InitializeComponent();
			this.Text = AppCont.AppPar.AppName;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFolders = new System.Windows.Forms.MenuItem();
			this.menuJobsView = new System.Windows.Forms.MenuItem();
			this.menuUpload = new System.Windows.Forms.MenuItem();
			this.menuUploadSettings = new System.Windows.Forms.MenuItem();
			this.menuSep1 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuWindow = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpView = new System.Windows.Forms.MenuItem();
			this.menuCheckUpdate = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 431);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 1;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuWindow,
																					  this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFolders,
																					 this.menuJobsView,
																					 this.menuUpload,
																					 this.menuUploadSettings,
																					 this.menuSep1,
																					 this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuFolders
			// 
			this.menuFolders.Index = 0;
			this.menuFolders.Text = "&Folders";
			this.menuFolders.Click += new System.EventHandler(this.menuFolders_Click);
			// 
			// menuJobsView
			// 
			this.menuJobsView.Index = 1;
			this.menuJobsView.Text = "&Jobs View (Inbox)";
			this.menuJobsView.Click += new System.EventHandler(this.menuJobsView_Click);
			// 
			// menuUpload
			// 
			this.menuUpload.Index = 2;
			this.menuUpload.Text = "&Upload";
			this.menuUpload.Click += new System.EventHandler(this.menuUpload_Click);
			// 
			// menuUploadSettings
			// 
			this.menuUploadSettings.Index = 3;
			this.menuUploadSettings.Text = "Upload &Settings...";
			this.menuUploadSettings.Click += new System.EventHandler(this.menuUploadSettings_Click);
			// 
			// menuSep1
			// 
			this.menuSep1.Index = 4;
			this.menuSep1.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 5;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuWindow
			// 
			this.menuWindow.Index = 1;
			this.menuWindow.MdiList = true;
			this.menuWindow.Text = "&Window";
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuHelpView,
																					 this.menuCheckUpdate});
			this.menuHelp.Text = "&Help";
			// 
			// menuHelpView
			// 
			this.menuHelpView.Index = 0;
			this.menuHelpView.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuHelpView.Text = "&Help";
			this.menuHelpView.Click += new System.EventHandler(this.menuHelpView_Click);
			// 
			// menuCheckUpdate
			// 
			this.menuCheckUpdate.Index = 1;
			this.menuCheckUpdate.Text = "Check for &Update";
			this.menuCheckUpdate.Click += new System.EventHandler(this.menuCheckUpdate_Click);
			// 
			// MdiContainer
			// 
			this.ClientSize = new System.Drawing.Size(792, 453);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.statusBar1});
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.Name = "MdiContainer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "EvtaTo";
			this.MdiChildActivate += new System.EventHandler(this.MdiContainer_MdiChildActivate);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// AppCont assigns the saved bounds before Show; with no saved place they are an empty
		/// rectangle, which keeps the designer size and leaves the placement to Windows Forms.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (width == 0 && height == 0 && !IsHandleCreated)
			{
				StartPosition = FormStartPosition.WindowsDefaultLocation;
				return;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// Opens a Jobs View of folder id. The folder is selected before the window is shown, so
		/// the first page, loaded once the handle exists, is that folder's.
		/// </summary>
		public void StartJobsView(int id)
		{
			JobsView jv = new JobsView();
			jv.MdiParent = this;
			jv.ViewParam.SubsetID = id;
			jv.SelectSubset();
			jv.Show();
		}

		/// <summary>
		/// Shows the upload view, making it first when there is none yet or it was closed.
		/// </summary>
		public void StartConfigView()
		{
			if (ConfView == null || ConfView.IsDisposed)
			{
				ConfView = new ConfigView();
				ConfView.MdiParent = this;
			}
			ConfView.Show();
			ConfView.Activate();
		}

		/// <summary>
		/// Puts the application name and the active child's Title into the caption; JobsView also
		/// calls it when its title changes.
		/// </summary>
		public void MdiContainer_MdiChildActivate(object sender, EventArgs e)
		{
			MdiChildBase child = this.ActiveMdiChild as MdiChildBase;
			if (child == null)
				this.Text = AppCont.AppPar.AppName;
			else
				this.Text = AppCont.AppPar.AppName + " - " + child.Title;
		}

		/// <summary>
		/// Asks the update service at url whether a version newer than version exists and returns
		/// the answer as text; a service error becomes the text of the error.
		/// </summary>
		public static string CheckForUpdateText(string url, string version)
		{
			try
			{
				localhost.UpdateSrv srv = new localhost.UpdateSrv();
				srv.Url = url;
				string updateUrl;
				if (srv.CheckForUpdate(version, out updateUrl))
					return "A newer version is available. Download it from:\n" + updateUrl;
				return "You have the latest version (" + version + ").";
			}
			catch (Exception ex)
			{
				return "The update check failed: " + ex.Message;
			}
		}

		private void menuFolders_Click(object sender, System.EventArgs e)
		{
			SubsetDlg dlg = new SubsetDlg();
			dlg.MdiParent = this;
			dlg.Show();
		}

		private void menuJobsView_Click(object sender, System.EventArgs e)
		{
			StartJobsView(1);
		}

		private void menuUpload_Click(object sender, System.EventArgs e)
		{
			StartConfigView();
		}

		private void menuUploadSettings_Click(object sender, System.EventArgs e)
		{
			DialogAllSettings.ShowDlg(this);
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuHelpView_Click(object sender, System.EventArgs e)
		{
			SingleView sv = new SingleView();
			sv.Owner = this;
			sv.Text = "Help";
			sv.Show();
		}

		private void menuCheckUpdate_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			string txt = CheckForUpdateText(AppCont.AppPar.r1, AppCont.AppPar.AppVersionFull);
			this.Cursor = Cursors.Default;
			MessageBox.Show(this, txt, "Check for Update");
		}
	}
}
