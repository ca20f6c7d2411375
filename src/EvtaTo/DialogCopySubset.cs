/*
 * Files jobs into a folder that the user picks from the existing folders or names anew: the jobs
 * of a folder (the Folders window's Copy To) or every job matching the Jobs View's search, all
 * pages (Save Search).
 */
using System;
using System.Data;
using System.Windows.Forms;
using IXUTIL;

namespace EvtaTo
{
	/// <summary>
	/// An editable combo of the folders, OK and Cancel.
	/// </summary>
	public class DialogCopySubset : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbSubset;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public DialogCopySubset()
		{
			InitializeComponent();

			foreach (DataRowView r in new HTDB().SubsetList())
			{
				cmbSubset.Items.Add(r["Name"]);
			}
		}

		/// <summary>
		/// The ID of the folder picked or named (created when new); 0 on Cancel.
		/// </summary>
		static int GetSubset(string title, IWin32Window owner)
		{
			using (DialogCopySubset dlg = new DialogCopySubset())
			{
				dlg.Text = title;
				if (dlg.ShowDialog(owner) != DialogResult.OK || !ut.IsStrSet(dlg.cmbSubset.Text))
					return 0;
				int id = 0;
				new HTDB().SubsetID(dlg.cmbSubset.Text, ref id);
				return id;
			}
		}

		/// <summary>
		/// Files the jobs of folder id into the folder the user picks; false on Cancel.
		/// </summary>
		public static bool CopyToSubset(int id, string name, IWin32Window owner)
		{
			int dest = GetSubset("Copy '" + name + "' To", owner);
			if (dest == 0)
				return false;
			new HTDB().SubsetCopy(id, dest);
			return true;
		}

		/// <summary>
		/// Files every job matching vp, all pages, into the folder the user picks; false on Cancel.
		/// </summary>
		public static bool SaveSearchToSubset(JobsViewParams vp, IWin32Window owner)
		{
			int dest = GetSubset("Save Search To", owner);
			if (dest == 0)
				return false;
			new HTDB().SubsetAddSearch(vp, dest);
			return true;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cmbSubset = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Folder:";
			// 
			// cmbSubset
			// 
			this.cmbSubset.Location = new System.Drawing.Point(56, 8);
			this.cmbSubset.Name = "cmbSubset";
			this.cmbSubset.Size = new System.Drawing.Size(200, 21);
			this.cmbSubset.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(100, 40);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(182, 40);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// DialogCopySubset
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(266, 73);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.cmbSubset,
																		  this.btnOK,
																		  this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogCopySubset";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
