/*
 * The popup window: one job's details page (HTMLLib.LoadDetailsPage) in its own browser, the job's
 * title in the caption, and Previous/Next buttons that move through the jobs of the Jobs View that
 * opened it (its PopUpPrevJob and PopUpNextJob). The MDI container keeps a single popup and reuses
 * it through LoadDetails; the generated page is deleted when the popup closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using IXUTIL;

namespace EvtaTo
{
	public class PopupView : System.Windows.Forms.Form
	{
		private AxSHDocVw.AxWebBrowser axWBDetail;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnNext;
		/// <summary>
		/// The Jobs View whose page the Previous/Next buttons move through; replaced on every
		/// LoadDetails.
		/// </summary>
		private JobsView JobsV;
		/// <summary>
		/// Temp file of the details page, made on the first load and deleted on close.
		/// </summary>
		private string HTMLFileName = null;

		public PopupView(JobsView jv, string id)
		{
			InitializeComponent();
			this.Owner = jv.MdiParent;
			LoadDetails(jv, id);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.axWBDetail = new AxSHDocVw.AxWebBrowser();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnPrev = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.axWBDetail)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// axWBDetail
			// 
			this.axWBDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWBDetail.Enabled = true;
			this.axWBDetail.Location = new System.Drawing.Point(0, 28);
			this.axWBDetail.Size = new System.Drawing.Size(344, 489);
			this.axWBDetail.TabIndex = 0;
			this.axWBDetail.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWBDetail_DocumentComplete);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Lavender;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.btnPrev,
																				 this.btnNext});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(344, 28);
			this.panel1.TabIndex = 1;
			// 
			// btnPrev
			// 
			this.btnPrev.Location = new System.Drawing.Point(4, 3);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(90, 22);
			this.btnPrev.TabIndex = 0;
			this.btnPrev.Text = "< Previous Job";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(98, 3);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(90, 22);
			this.btnNext.TabIndex = 1;
			this.btnNext.Text = "Next Job >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// PopupView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 517);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.axWBDetail,
																		  this.panel1});
			this.Name = "PopupView";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Job";
			this.Closed += new System.EventHandler(this.PopupView_Closed);
			((System.ComponentModel.ISupportInitialize)(this.axWBDetail)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes job id's details page into the popup's temp file, shows it, and puts the job's
		/// title into the caption.
		/// </summary>
		public void LoadDetails(JobsView jv, string id)
		{
			JobsV = jv;
			if (!ut.IsStrSet(HTMLFileName))
				HTMLFileName = ut.TmpFileName("files", "jp.html");
			TStr buf = TStr.New;
			JDATA_DETAIL jdet = new JDATA_DETAIL();
			HTMLLib hth = new HTMLLib(HTMLFileName);
			hth.LoadDetailsPage(id, buf, ref jdet);
			ut.FileWrite(buf.ToString(), HTMLFileName);
			object flags = 0, target = "", post = "", headers = "";
			axWBDetail.Navigate(HTMLFileName, ref flags, ref target, ref post, ref headers);
			this.Cursor = Cursors.WaitCursor;
			this.Text = jdet.jtitle;
		}

		private void axWBDetail_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			this.Cursor = Cursors.Default;
		}

		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			JobsV.PopUpPrevJob();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			JobsV.PopUpNextJob();
		}

		private void PopupView_Closed(object sender, System.EventArgs e)
		{
			try
			{
				if (ut.IsStrSet(HTMLFileName))
					File.Delete(HTMLFileName);
			}
			catch (Exception)
			{
			}
		}
	}
}
