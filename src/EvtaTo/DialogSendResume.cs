/*
 * The Folders window's Send Resume: asks for the sender's address, the subject, the message, the
 * resume file and the mail server, then mails the message with the resume attached to the contact
 * address of each job in the folder that has one.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;
using IXUTIL;

namespace EvtaTo
{
	/// <summary>
	/// From, Subject, Message, Resume (with Browse), SMTP host and port; Send and Cancel.
	/// </summary>
	public class DialogSendResume : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.TextBox txtSubject;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.TextBox txtResume;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Button btnSend;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		/// <summary>
		/// Folder whose jobs get the mail, set by SendRes before ShowDialog and read by
		/// btnSend_Click; 1 selects every job.
		/// </summary>
		int SubsetID = 0;

		public DialogSendResume()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the dialog for folder id; true once the mails are sent, false on Cancel.
		/// </summary>
		public static bool SendRes(int id, string name, IWin32Window owner)
		{
			using (DialogSendResume dlg = new DialogSendResume())
			{
				dlg.SubsetID = id;
				dlg.Text = "Send Resume to the jobs of '" + name + "'";
				// True only after btnSend_Click sets DialogResult to OK; Cancel or closing the
				// window gives false.
				return dlg.ShowDialog(owner) == DialogResult.OK;
			}
		}

		/// <summary>
		/// Mails message from the sender, with the resume attached, through the SMTP server host:port
		/// to the contact address of each job of folder id (every job for 1) that has one. Returns
		/// null when done; the reason, with nothing sent, when the sender or the resume is missing.
		/// </summary>
		public static string Send(int id, string from, string subject, string message, string resume, string host, int port)
		{
			// Both checks run before any query or connection, so a missing field sends nothing.
			if (!ut.IsStrSet(from))
				return "Please enter your e-mail address.";
			if (!ut.IsStrSet(resume) || !File.Exists(resume))
				return "Please choose your resume file.";

			// TRIM drops addresses of spaces only, and a NULL contemail also fails the comparison,
			// so such rows are skipped.
			string sql = "SELECT contemail FROM data WHERE TRIM(contemail) <> ''";
			// For id 1 there is no folder filter; otherwise only rows whose id is listed in
			// SUBSETREF under sid = id, passed as @p0.
			DataTable jobs = id == 1 ? new HTDB().GetTable(sql)
				: new HTDB().GetTable(sql + " AND id IN (SELECT did FROM SUBSETREF WHERE sid=@p0)", id);

			using (SmtpClient smtp = new SmtpClient(host, port))
			{
				foreach (DataRow r in jobs.Rows)
				{
					// One message per job, each addressed to that job alone, with the address
					// trimmed; disposing it also releases its attachment.
					using (MailMessage mail = new MailMessage(from, r["contemail"].ToString().Trim(), subject, message))
					{
						mail.Attachments.Add(new Attachment(resume));
						// An exception here ends the loop: earlier messages stay sent and
						// btnSend_Click shows the error.
						smtp.Send(mail);
					}
				}
			}
			return null;
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Cancelling the picker keeps the current path.
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				txtResume.Text = openFileDialog1.FileName;
		}

		/// <summary>
		/// Sends and closes; a missing field or a failure is reported and the dialog stays open.
		/// </summary>
		private void btnSend_Click(object sender, System.EventArgs e)
		{
			string err;
			try
			{
				// The finally block restores the cursor even when Send throws.
				Cursor = Cursors.WaitCursor;
				err = Send(SubsetID, txtFrom.Text, txtSubject.Text, txtMessage.Text, txtResume.Text, txtHost.Text, ut.GetInt(txtPort.Text));
			}
			catch (Exception ex)
			{
				// A server or file error is shown the same way as a missing field.
				err = ex.Message;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			if (err != null)
			{
				// The dialog stays open; pressing Send again starts from the first job.
				MessageBox.Show(this, err, Text);
				return;
			}
			// Setting DialogResult closes the modal dialog, so SendRes returns true.
			DialogResult = DialogResult.OK;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.txtSubject = new System.Windows.Forms.TextBox();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.txtResume = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtHost = new System.Windows.Forms.TextBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "From:";
			// 
			// txtFrom
			// 
			this.txtFrom.Location = new System.Drawing.Point(72, 8);
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Size = new System.Drawing.Size(312, 20);
			this.txtFrom.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Subject:";
			// 
			// txtSubject
			// 
			this.txtSubject.Location = new System.Drawing.Point(72, 36);
			this.txtSubject.Name = "txtSubject";
			this.txtSubject.Size = new System.Drawing.Size(312, 20);
			this.txtSubject.TabIndex = 3;
			this.txtSubject.Text = "Resume";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Message:";
			// 
			// txtMessage
			// 
			this.txtMessage.Location = new System.Drawing.Point(72, 64);
			this.txtMessage.AcceptsReturn = true;
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMessage.Size = new System.Drawing.Size(312, 120);
			this.txtMessage.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 196);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Resume:";
			// 
			// txtResume
			// 
			this.txtResume.Location = new System.Drawing.Point(72, 192);
			this.txtResume.Name = "txtResume";
			this.txtResume.Size = new System.Drawing.Size(232, 20);
			this.txtResume.TabIndex = 7;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(309, 191);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 8;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 224);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 9;
			this.label5.Text = "SMTP host:";
			// 
			// txtHost
			// 
			this.txtHost.Location = new System.Drawing.Point(72, 220);
			this.txtHost.Name = "txtHost";
			this.txtHost.Size = new System.Drawing.Size(200, 20);
			this.txtHost.TabIndex = 10;
			this.txtHost.Text = "localhost";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(280, 224);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(32, 16);
			this.label6.TabIndex = 11;
			this.label6.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(312, 220);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(72, 20);
			this.txtPort.TabIndex = 12;
			this.txtPort.Text = "25";
			// 
			// btnSend
			// 
			this.btnSend.Location = new System.Drawing.Point(228, 252);
			this.btnSend.Name = "btnSend";
			this.btnSend.TabIndex = 13;
			this.btnSend.Text = "Send";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(309, 252);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Cancel";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Title = "Resume";
			// 
			// DialogSendResume
			// 
			this.AcceptButton = this.btnSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 285);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.txtFrom,
																		  this.label2,
																		  this.txtSubject,
																		  this.label3,
																		  this.txtMessage,
																		  this.label4,
																		  this.txtResume,
																		  this.btnBrowse,
																		  this.label5,
																		  this.txtHost,
																		  this.label6,
																		  this.txtPort,
																		  this.btnSend,
																		  this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogSendResume";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
