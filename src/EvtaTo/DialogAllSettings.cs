/*
 * The upload settings sets: saves the current upload settings (ConfigView.JobsParams) under a name,
 * as AllSettingsDirs\<name><AllSettingsExt> in the program's folder, and loads a saved set back.
 * "AAJobs.exe /u name" runs such a set.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IXUTIL;

namespace EvtaTo
{
	/// <summary>
	/// The list of saved sets, a name box and Save, Load and Close.
	/// </summary>
	public class DialogAllSettings : System.Windows.Forms.Form
	{
		/// <summary>
		/// Folder of the saved sets, relative to what ut.FileNameFull resolves; FileName and
		/// LoadNames both build on it, so the name "daily" maps to etc\AllSettings\daily.xml.
		/// </summary>
		public static string AllSettingsDirs = @"etc\AllSettings";
		/// <summary>
		/// LoadNames lists only files with this extension and strips it off, so changing it hides
		/// sets already saved.
		/// </summary>
		public static string AllSettingsExt = ".xml";

		private System.Windows.Forms.ListBox lstNames;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.Button btnClose;

		public DialogAllSettings()
		{
			InitializeComponent();
			// Runs after InitializeComponent because lstNames only exists once that has built the
			// controls.
			LoadNames();
		}

		public static void ShowDlg(IWin32Window owner)
		{
			// A form shown with ShowDialog is not disposed when it closes, so the using block
			// releases it once ShowDialog returns.
			using (DialogAllSettings dlg = new DialogAllSettings())
			{
				dlg.ShowDialog(owner);
			}
		}

		/// <summary>
		/// The file of the set saved under that name.
		/// </summary>
		public static string FileName(string name)
		{
			// The name is used as given; both callers trim it before passing it in.
			return ut.FileNameFull(AllSettingsDirs + "\\" + name + AllSettingsExt);
		}

		/// <summary>
		/// The open upload view, or null.
		/// </summary>
		static ConfigView View()
		{
			// Returns the first ConfigView among the open forms.
			foreach (Form f in Application.OpenForms)
			{
				if (f is ConfigView)
					return (ConfigView)f;
			}
			return null;
		}

		void LoadNames()
		{
			// Clearing first keeps the refresh after Save from listing a name twice.
			lstNames.Items.Clear();
			string dir = ut.FileNameFull(AllSettingsDirs);
			if (!Directory.Exists(dir))
				return;
			foreach (string f in Directory.GetFiles(dir, "*" + AllSettingsExt))
			{
				// Shows only the bare name, so "daily.xml" appears as "daily", the form Save and
				// Load expect in txtName.
				lstNames.Items.Add(Path.GetFileNameWithoutExtension(f));
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lstNames = new System.Windows.Forms.ListBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstNames
			// 
			this.lstNames.Location = new System.Drawing.Point(8, 8);
			this.lstNames.Name = "lstNames";
			this.lstNames.Size = new System.Drawing.Size(184, 134);
			this.lstNames.TabIndex = 0;
			this.lstNames.SelectedIndexChanged += new System.EventHandler(this.lstNames_SelectedIndexChanged);
			this.lstNames.DoubleClick += new System.EventHandler(this.btnLoad_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 152);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(48, 150);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(144, 20);
			this.txtName.TabIndex = 2;
			this.txtName.Text = "";
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(200, 8);
			this.btnSave.Name = "btnSave";
			this.btnSave.TabIndex = 3;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new System.Drawing.Point(200, 40);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.TabIndex = 4;
			this.btnLoad.Text = "Load";
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(200, 148);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Close";
			// 
			// DialogAllSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(284, 181);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lstNames,
																		  this.label1,
																		  this.txtName,
																		  this.btnSave,
																		  this.btnLoad,
																		  this.btnClose});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogAllSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upload Settings";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the picked name into txtName, the only place Save and Load read it; a
		/// double-click also runs btnLoad_Click.
		/// </summary>
		private void lstNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstNames.SelectedItem != null)
				txtName.Text = (string)lstNames.SelectedItem;
		}

		/// <summary>
		/// Takes the open view's controls into JobsParams first, so the set is what the view shows.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if (!ut.IsStrSet(txtName.Text))
				return;
			ConfigView v = View();
			if (v != null)
				v.SaveData();
			// Trimming makes " daily " and "daily" write the same file.
			ConfigView.JobsParams.Save(FileName(txtName.Text.Trim()));
			LoadNames();
		}

		private void btnLoad_Click(object sender, System.EventArgs e)
		{
			if (!ut.IsStrSet(txtName.Text))
				return;
			ConfigView v = View();
			// With the view open, the load goes through the view so it can show the set; otherwise
			// only the static JobsParams is replaced from the file.
			if (v != null)
				v.AllSettingsLoad(txtName.Text.Trim());
			else
				ConfigView.JobsParams = JobsUploadParams.Load(FileName(txtName.Text.Trim()));
			this.Close();
		}
	}
}
