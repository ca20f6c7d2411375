/*
 * Runs each checked job site's script in a browser host, one site after another, on a thread-pool
 * thread, and reports progress in the status label. Start reads the chosen state, city and
 * keyword, optionally deletes old rows, then for each checked source loads
 * files\scripts\<source>.js into a new WebBrowsHostPl. It plays the script, polls it every second
 * until PlayEnd, then waits for the browser to close. Stop shares two flags with that loop:
 * StopUpload ends the loop over sources, and the player's PlayEnd ends the current script's
 * polling. The location list is kept to exactly one checked state, so the loop always has a state
 * to read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using IXUTIL;

namespace EvtaTo
{
	/// <summary>
	/// Form that holds the search options and the Start and Stop controls, and drives the upload
	/// loop.
	/// </summary>
	public class ConfigView : EvtaTo.MdiChildBase
	{
		private System.Windows.Forms.Button btnStartUpload;
		private System.Windows.Forms.TextBox txtKeyword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chbxSaveToSubset;
		private System.Windows.Forms.TextBox txtSubsetName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckedListBox chbxListJobSource;
		private System.Windows.Forms.CheckedListBox chbxListJobLocation;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtCity;
		private System.Windows.Forms.Button btnStopUpload;
		private System.Windows.Forms.CheckBox chbxShowIE;
		private System.Windows.Forms.CheckBox chbxUpLoadMax;
		private System.Windows.Forms.TextBox txtMaxJobsNumber;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblStatusBar;
		private System.Windows.Forms.CheckBox chbxDeleteEvtaTo;
		private System.Windows.Forms.CheckBox chbxDeleteEvtaToInclSaved;
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary>
		/// Player for the source now running; the worker loop sets it, the Stop and Show IE
		/// handlers read it, and it is null between sources.
		/// </summary>
		IXHT.WebBrowsHostPl CurrentPlayer = null;
		private System.Windows.Forms.GroupBox grpSubset;
		private System.Windows.Forms.GroupBox grpScriptFilter;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Button btnEditScr;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnDelScr;
		private System.Windows.Forms.Button btnCreateLike;
		private System.Windows.Forms.CheckBox chbxCleanSubset;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox checkBox2;
private System.Windows.Forms.GroupBox groupBox2;
private System.Windows.Forms.GroupBox grpSearchParam;
/// <summary>
/// Reset before each run is queued and set by Stop; the loop checks it before starting each source,
/// so a source already playing ends through PlayEnd rather than through this flag.
/// </summary>
bool StopUpload = false;
		/// <summary>
		/// The upload settings: AppCont loads them at start and saves them at exit, LoadData shows
		/// them and SaveData takes the controls' values back when an upload starts.
		/// </summary>
		public static JobsUploadParams JobsParams = new JobsUploadParams();
		/// <summary>
		/// Run on the view's thread when an upload ends; the command line starts its next set there.
		/// </summary>
		public MethodInvoker OnUploadEndMethod = null;
		/// <summary>
		/// True from Start until the run's end; RunJobs collects the ids of the jobs its players saved.
		/// </summary>
		bool UploadRun = false;
		System.Collections.ArrayList RunJobs = new System.Collections.ArrayList();
		HTDB dbobj = new HTDB();

		/// <summary>
		/// True while a player runs.
		/// </summary>
		public bool CP_EXIST
		{
			get { return CurrentPlayer != null || UploadRun; }
		}

		public ConfigView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			LoadChBxLists();
			LoadData();
		}

		/// <summary>
		/// JobsParams into the controls. A state not in the list leaves the checked one as it is;
		/// UploadSrcSubsetID has no control.
		/// </summary>
		public void LoadData()
		{
			txtKeyword.Text = JobsParams.KeyWord;
			int i = chbxListJobLocation.Items.IndexOf(JobsParams.LocationState);
			if (i >= 0)
				chbxListJobLocation.SetItemChecked(i, true);
			txtCity.Text = JobsParams.LocationCity;
			for (i = 0; i < chbxListJobSource.Items.Count; i++)
				chbxListJobSource.SetItemChecked(i, Array.IndexOf(JobsParams.JobSources, chbxListJobSource.Items[i]) >= 0);
			chbxUpLoadMax.Checked = JobsParams.UploadMax;
			if (JobsParams.UploadedJobsMax > 0)
				txtMaxJobsNumber.Text = JobsParams.UploadedJobsMax.ToString();
			chbxDeleteEvtaTo.Checked = JobsParams.DeleteOldJobs;
			chbxDeleteEvtaToInclSaved.Checked = JobsParams.DeleteInclSaved;
			chbxShowIE.Checked = JobsParams.IEVisible;
			chbxSaveToSubset.Checked = JobsParams.SaveToSubset;
			txtSubsetName.Text = JobsParams.SubsetName;
			chbxCleanSubset.Checked = JobsParams.CleanSubset;
		}

		/// <summary>
		/// The controls' values into JobsParams, so the saved settings are the last ones used.
		/// </summary>
		public void SaveData()
		{
			JobsParams.KeyWord = txtKeyword.Text;
			JobsParams.LocationState = (chbxListJobLocation.CheckedItems.Count != 0)?(string)chbxListJobLocation.CheckedItems[0]:"";
			JobsParams.LocationCity = txtCity.Text;
			JobsParams.JobSources = new string[chbxListJobSource.CheckedItems.Count];
			chbxListJobSource.CheckedItems.CopyTo(JobsParams.JobSources, 0);
			JobsParams.UploadMax = chbxUpLoadMax.Checked;
			JobsParams.UploadedJobsMax = ut.GetInt(txtMaxJobsNumber.Text);
			JobsParams.DeleteOldJobs = chbxDeleteEvtaTo.Checked;
			JobsParams.DeleteInclSaved = chbxDeleteEvtaToInclSaved.Checked;
			JobsParams.IEVisible = chbxShowIE.Checked;
			JobsParams.SaveToSubset = chbxSaveToSubset.Checked;
			JobsParams.SubsetName = txtSubsetName.Text;
			JobsParams.CleanSubset = chbxCleanSubset.Checked;
		}

		/// <summary>
		/// Loads the settings set saved under that name (DialogAllSettings) and shows it.
		/// </summary>
		public void AllSettingsLoad(string name)
		{
			JobsParams = JobsUploadParams.Load(DialogAllSettings.FileName(name));
			LoadData();
		}

		/// <summary>
		/// CheckOnClick lets one click toggle an item rather than needing a select click followed
		/// by a check click.
		/// </summary>
		void LoadChBxLists()
		{
			chbxListJobSource.CheckOnClick = true;
			chbxListJobLocation.CheckOnClick = true;

            chbxListJobSource.Items.Add("WashingtonPost");
            chbxListJobSource.Items.Add("Monster");
            chbxListJobSource.Items.Add("FlipDog");
            chbxListJobSource.Items.Add("HotJobs");
            chbxListJobSource.Items.Add("Zz");
            chbxListJobSource.Items.Add("Zz2");

			chbxListJobLocation.Items.AddRange(uttxt.AllUSStates());
            // Item 0 starts checked so a run always has a state even if the user never touches the
            // list.
            chbxListJobLocation.SetItemCheckState(0, CheckState.Checked);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnStartUpload = new System.Windows.Forms.Button();
			this.chbxListJobSource = new System.Windows.Forms.CheckedListBox();
			this.txtKeyword = new System.Windows.Forms.TextBox();
			this.chbxListJobLocation = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chbxSaveToSubset = new System.Windows.Forms.CheckBox();
			this.txtSubsetName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.grpSearchParam = new System.Windows.Forms.GroupBox();
			this.txtCity = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtMaxJobsNumber = new System.Windows.Forms.TextBox();
			this.chbxUpLoadMax = new System.Windows.Forms.CheckBox();
			this.chbxDeleteEvtaToInclSaved = new System.Windows.Forms.CheckBox();
			this.chbxDeleteEvtaTo = new System.Windows.Forms.CheckBox();
			this.grpSubset = new System.Windows.Forms.GroupBox();
			this.chbxCleanSubset = new System.Windows.Forms.CheckBox();
			this.grpScriptFilter = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCreateLike = new System.Windows.Forms.Button();
			this.btnDelScr = new System.Windows.Forms.Button();
			this.btnEditScr = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblStatusBar = new System.Windows.Forms.Label();
			this.chbxShowIE = new System.Windows.Forms.CheckBox();
			this.btnStopUpload = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.grpSearchParam.SuspendLayout();
			this.grpSubset.SuspendLayout();
			this.grpScriptFilter.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStartUpload
			// 
			this.btnStartUpload.Location = new System.Drawing.Point(320, 400);
			this.btnStartUpload.Name = "btnStartUpload";
			this.btnStartUpload.TabIndex = 0;
			this.btnStartUpload.Text = "Start Upload";
			this.btnStartUpload.Click += new System.EventHandler(this.btnStartUpload_Click);
			// 
			// chbxListJobSource
			// 
			this.chbxListJobSource.Location = new System.Drawing.Point(152, 64);
			this.chbxListJobSource.Name = "chbxListJobSource";
			this.chbxListJobSource.Size = new System.Drawing.Size(120, 124);
			this.chbxListJobSource.TabIndex = 1;
			this.chbxListJobSource.SelectedIndexChanged += new System.EventHandler(this.chbxListJobSource_SelectedIndexChanged);
			// 
			// txtKeyword
			// 
			this.txtKeyword.Location = new System.Drawing.Point(80, 24);
			this.txtKeyword.Name = "txtKeyword";
			this.txtKeyword.Size = new System.Drawing.Size(192, 20);
			this.txtKeyword.TabIndex = 2;
			this.txtKeyword.Text = "NET";
			this.txtKeyword.TextChanged += new System.EventHandler(this.txtKeyword_TextChanged);
			// 
			// chbxListJobLocation
			// 
			this.chbxListJobLocation.CheckOnClick = true;
			this.chbxListJobLocation.Location = new System.Drawing.Point(16, 64);
			this.chbxListJobLocation.Name = "chbxListJobLocation";
			this.chbxListJobLocation.Size = new System.Drawing.Size(128, 124);
			this.chbxListJobLocation.TabIndex = 3;
			this.chbxListJobLocation.SelectedIndexChanged += new System.EventHandler(this.chbxListJobLocation_SelectedIndexChanged);
			this.chbxListJobLocation.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chbxListJobLocation_ItemCheck);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Keyword(s): ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Job Location:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(152, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Job Source:";
			// 
			// chbxSaveToSubset
			// 
			this.chbxSaveToSubset.Location = new System.Drawing.Point(304, 16);
			this.chbxSaveToSubset.Name = "chbxSaveToSubset";
			this.chbxSaveToSubset.Size = new System.Drawing.Size(136, 24);
			this.chbxSaveToSubset.TabIndex = 7;
			this.chbxSaveToSubset.Text = "Save Result to Subset";
			this.chbxSaveToSubset.CheckedChanged += new System.EventHandler(this.chbxSaveToSubset_CheckedChanged);
			// 
			// txtSubsetName
			// 
			this.txtSubsetName.Location = new System.Drawing.Point(88, 36);
			this.txtSubsetName.Name = "txtSubsetName";
			this.txtSubsetName.Size = new System.Drawing.Size(168, 20);
			this.txtSubsetName.TabIndex = 8;
			this.txtSubsetName.Text = "Search1";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.TabIndex = 9;
			this.label4.Text = "Subset Name:";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.grpSearchParam,
																				 this.grpSubset,
																				 this.pictureBox1,
																				 this.lblStatusBar,
																				 this.chbxShowIE,
																				 this.btnStopUpload,
																				 this.btnStartUpload,
																				 this.chbxSaveToSubset});
			this.panel1.Location = new System.Drawing.Point(8, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(656, 456);
			this.panel1.TabIndex = 10;
			// 
			// grpSearchParam
			// 
			this.grpSearchParam.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.txtCity,
																						 this.label5,
																						 this.chbxListJobSource,
																						 this.label1,
																						 this.label2,
																						 this.label3,
																						 this.txtKeyword,
																						 this.chbxListJobLocation,
																						 this.txtMaxJobsNumber,
																						 this.chbxUpLoadMax,
																						 this.chbxDeleteEvtaToInclSaved,
																						 this.chbxDeleteEvtaTo});
			this.grpSearchParam.Location = new System.Drawing.Point(8, 8);
			this.grpSearchParam.Name = "grpSearchParam";
			this.grpSearchParam.Size = new System.Drawing.Size(288, 320);
			this.grpSearchParam.TabIndex = 21;
			this.grpSearchParam.TabStop = false;
			// 
			// txtCity
			// 
			this.txtCity.Location = new System.Drawing.Point(104, 192);
			this.txtCity.Name = "txtCity";
			this.txtCity.Size = new System.Drawing.Size(168, 20);
			this.txtCity.TabIndex = 11;
			this.txtCity.Text = "";
			this.txtCity.TextChanged += new System.EventHandler(this.txtCity_TextChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 192);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "City(optional):";
			// 
			// txtMaxJobsNumber
			// 
			this.txtMaxJobsNumber.Enabled = false;
			this.txtMaxJobsNumber.Location = new System.Drawing.Point(128, 240);
			this.txtMaxJobsNumber.MaxLength = 6;
			this.txtMaxJobsNumber.Name = "txtMaxJobsNumber";
			this.txtMaxJobsNumber.Size = new System.Drawing.Size(32, 20);
			this.txtMaxJobsNumber.TabIndex = 15;
			this.txtMaxJobsNumber.Text = "500";
			this.txtMaxJobsNumber.TextChanged += new System.EventHandler(this.txtMaxJobsNumber_TextChanged);
			// 
			// chbxUpLoadMax
			// 
			this.chbxUpLoadMax.Location = new System.Drawing.Point(16, 240);
			this.chbxUpLoadMax.Name = "chbxUpLoadMax";
			this.chbxUpLoadMax.Size = new System.Drawing.Size(120, 24);
			this.chbxUpLoadMax.TabIndex = 14;
			this.chbxUpLoadMax.Text = "UpLoad Max Jobs";
			this.chbxUpLoadMax.CheckedChanged += new System.EventHandler(this.chbxUpLoadMax_CheckedChanged);
			// 
			// chbxDeleteEvtaToInclSaved
			// 
			this.chbxDeleteEvtaToInclSaved.Enabled = false;
			this.chbxDeleteEvtaToInclSaved.Location = new System.Drawing.Point(144, 280);
			this.chbxDeleteEvtaToInclSaved.Name = "chbxDeleteEvtaToInclSaved";
			this.chbxDeleteEvtaToInclSaved.Size = new System.Drawing.Size(120, 24);
			this.chbxDeleteEvtaToInclSaved.TabIndex = 18;
			this.chbxDeleteEvtaToInclSaved.Text = "Include Saved";
			this.chbxDeleteEvtaToInclSaved.CheckedChanged += new System.EventHandler(this.chbxDeleteEvtaToInclSaved_CheckedChanged);
			// 
			// chbxDeleteEvtaTo
			// 
			this.chbxDeleteEvtaTo.Location = new System.Drawing.Point(16, 280);
			this.chbxDeleteEvtaTo.Name = "chbxDeleteEvtaTo";
			this.chbxDeleteEvtaTo.Size = new System.Drawing.Size(120, 24);
			this.chbxDeleteEvtaTo.TabIndex = 17;
			this.chbxDeleteEvtaTo.Text = "Delete All Old Jobs";
			this.chbxDeleteEvtaTo.CheckedChanged += new System.EventHandler(this.chbxDeleteEvtaTo_CheckedChanged);
			// 
			// grpSubset
			// 
			this.grpSubset.Controls.AddRange(new System.Windows.Forms.Control[] {
																					chbxCleanSubset,
																					this.txtSubsetName,
																					this.label4,
																					this.grpScriptFilter,
																					this.groupBox2,
																					this.checkBox2,
																					this.checkBox1});
			this.grpSubset.Location = new System.Drawing.Point(304, 40);
			this.grpSubset.Name = "grpSubset";
			this.grpSubset.Size = new System.Drawing.Size(344, 296);
			this.grpSubset.TabIndex = 20;
			this.grpSubset.TabStop = false;
			this.grpSubset.Text = "Subset’s options";
			// 
			// chbxCleanSubset
			// 
			this.chbxCleanSubset.Location = new System.Drawing.Point(272, 32);
			this.chbxCleanSubset.Name = "chbxCleanSubset";
			this.chbxCleanSubset.Size = new System.Drawing.Size(56, 24);
			this.chbxCleanSubset.TabIndex = 10;
			this.chbxCleanSubset.Text = "Clean";
			this.toolTip1.SetToolTip(this.chbxCleanSubset, "Clean Subset Before Insert Jobs");
			this.chbxCleanSubset.CheckedChanged += new System.EventHandler(this.chbxCleanSubset_CheckedChanged);
			// 
			// grpScriptFilter
			// 
			this.grpScriptFilter.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.groupBox1,
																						  this.btnCreateLike,
																						  this.btnDelScr,
																						  this.btnEditScr,
																						  this.comboBox1});
			this.grpScriptFilter.Location = new System.Drawing.Point(16, 104);
			this.grpScriptFilter.Name = "grpScriptFilter";
			this.grpScriptFilter.Size = new System.Drawing.Size(312, 48);
			this.grpScriptFilter.TabIndex = 21;
			this.grpScriptFilter.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 80);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 72);
			this.groupBox1.TabIndex = 22;
			this.groupBox1.TabStop = false;
			this.toolTip1.SetToolTip(this.groupBox1, "ggggg");
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// btnCreateLike
			// 
			this.btnCreateLike.Location = new System.Drawing.Point(272, 16);
			this.btnCreateLike.Name = "btnCreateLike";
			this.btnCreateLike.Size = new System.Drawing.Size(24, 23);
			this.btnCreateLike.TabIndex = 4;
			this.btnCreateLike.Text = "c";
			this.toolTip1.SetToolTip(this.btnCreateLike, "Create Like");
			// 
			// btnDelScr
			// 
			this.btnDelScr.Location = new System.Drawing.Point(240, 16);
			this.btnDelScr.Name = "btnDelScr";
			this.btnDelScr.Size = new System.Drawing.Size(24, 23);
			this.btnDelScr.TabIndex = 3;
			this.btnDelScr.Text = "d";
			this.toolTip1.SetToolTip(this.btnDelScr, "Delete Script");
			// 
			// btnEditScr
			// 
			this.btnEditScr.Location = new System.Drawing.Point(208, 16);
			this.btnEditScr.Name = "btnEditScr";
			this.btnEditScr.Size = new System.Drawing.Size(24, 23);
			this.btnEditScr.TabIndex = 2;
			this.btnEditScr.Text = "e";
			this.toolTip1.SetToolTip(this.btnEditScr, "Edit Script");
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(8, 16);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(184, 21);
			this.comboBox1.TabIndex = 1;
			this.comboBox1.Text = "comboBox1";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.button1,
																					this.button2,
																					this.button3,
																					this.comboBox2});
			this.groupBox2.Location = new System.Drawing.Point(16, 208);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(312, 56);
			this.groupBox2.TabIndex = 24;
			this.groupBox2.TabStop = false;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(208, 16);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(24, 23);
			this.button1.TabIndex = 23;
			this.button1.Text = "e";
			this.toolTip1.SetToolTip(this.button1, "Edit Script");
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(240, 16);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(24, 23);
			this.button2.TabIndex = 23;
			this.button2.Text = "d";
			this.toolTip1.SetToolTip(this.button2, "Delete Script");
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(272, 16);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(24, 23);
			this.button3.TabIndex = 23;
			this.button3.Text = "c";
			this.toolTip1.SetToolTip(this.button3, "Create Like");
			// 
			// comboBox2
			// 
			this.comboBox2.Location = new System.Drawing.Point(8, 16);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(184, 21);
			this.comboBox2.TabIndex = 23;
			this.comboBox2.Text = "comboBox2";
			// 
			// checkBox2
			// 
			this.checkBox2.Location = new System.Drawing.Point(16, 184);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(176, 24);
			this.checkBox2.TabIndex = 23;
			this.checkBox2.Text = "Apply script after upload.";
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(16, 80);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(152, 24);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Text = "Apply script for filtering.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(8, 392);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(232, 40);
			this.pictureBox1.TabIndex = 19;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// lblStatusBar
			// 
			this.lblStatusBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblStatusBar.Location = new System.Drawing.Point(0, 432);
			this.lblStatusBar.Name = "lblStatusBar";
			this.lblStatusBar.Size = new System.Drawing.Size(416, 16);
			this.lblStatusBar.TabIndex = 16;
			// 
			// chbxShowIE
			// 
			this.chbxShowIE.Location = new System.Drawing.Point(24, 336);
			this.chbxShowIE.Name = "chbxShowIE";
			this.chbxShowIE.Size = new System.Drawing.Size(72, 24);
			this.chbxShowIE.TabIndex = 13;
			this.chbxShowIE.Text = "Show IE";
			this.chbxShowIE.CheckedChanged += new System.EventHandler(this.chbxShowIE_CheckedChanged);
			// 
			// btnStopUpload
			// 
			this.btnStopUpload.Enabled = false;
			this.btnStopUpload.Location = new System.Drawing.Point(240, 400);
			this.btnStopUpload.Name = "btnStopUpload";
			this.btnStopUpload.TabIndex = 12;
			this.btnStopUpload.Text = "Stop Upload";
			this.btnStopUpload.Click += new System.EventHandler(this.btnStopUpload_Click);
			// 
			// UpLoadView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 469);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1});
			this.Name = "UpLoadView";
			this.Text = "UpLoadView";
			this.Resize += new System.EventHandler(this.UpLoadView_Resize);
			this.panel1.ResumeLayout(false);
			this.grpSearchParam.ResumeLayout(false);
			this.grpSubset.ResumeLayout(false);
			this.grpScriptFilter.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion



		private void btnStartUpload_Click(object sender, System.EventArgs e)
		{
			this.btnStopUpload.Enabled=true;
   			this.btnStartUpload.Enabled = false;
			UpLoadStart();
		}

		private void chbxSaveToSubset_CheckedChanged(object sender, System.EventArgs e)
		{
			grpSubset.Enabled = chbxSaveToSubset.Checked ;
		}

		private void chbxListJobSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// When a click leaves no state checked, item 0 is checked again, so CheckedItems[0] in the
		/// worker always has a value.
		/// </summary>
		private void chbxListJobLocation_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CheckedListBox lb = (CheckedListBox) sender;
			if (lb.CheckedIndices.Count == 0)
			{
				chbxListJobLocation.BeginUpdate();
				chbxListJobLocation.SetItemCheckState(0,CheckState.Checked);
				chbxListJobLocation.EndUpdate();
			}

		}

		/// <summary>
		/// ItemCheck fires before the new value applies, so clearing every checked item here gives
		/// one-at-a-time behaviour. Example: item 0 is checked and the user clicks item 5; item 0
		/// is cleared, then item 5 becomes checked. The nested ItemCheck events carry Unchecked, so
		/// they don't reenter this branch.
		/// </summary>
		private void chbxListJobLocation_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if (e.NewValue == CheckState.Checked) 
			{
				chbxListJobLocation.BeginUpdate();
				foreach (int i in new System.Collections.ArrayList(chbxListJobLocation.CheckedIndices))
				{
					chbxListJobLocation.SetItemChecked( i, false);
				}
				chbxListJobLocation.EndUpdate();
			}
		}

		/// <summary>
		/// Example: a client of 672x469 with a 656x456 panel gives Left = 336 - 328 = 8 and top =
		/// 234 - 228 = 6. The top is only moved when positive, so a short window never pushes the
		/// panel above the client area.
		/// </summary>
		private void UpLoadView_Resize(object sender, System.EventArgs e)
		{
			panel1.Left = this.ClientSize.Width/2 - panel1.ClientSize.Width/2;
			int top = this.ClientSize.Height/2 - panel1.ClientSize.Height/2;
			if (top > 0) 
			{
				panel1.Top = top;
			}
		}

		/// <summary>
		/// Acts only on a running, still-open player; the new visibility is the inverse of the
		/// player's JobsParams.IEVisible rather than the checkbox value.
		/// </summary>
		private void chbxShowIE_CheckedChanged(object sender, System.EventArgs e)
		{
			// Kept in JobsParams too, where the upload loop reads it for its next source.
			JobsParams.IEVisible = chbxShowIE.Checked;
			// A local copy, as the upload loop may clear CurrentPlayer at any moment.
			IXHT.WebBrowsHostPl player = CurrentPlayer;
			if (player != null)
			{
				if (!player.IsClosed())
				{
					player.Show(!player.JobsParams.IEVisible);
				}
			}
		}

		private void chbxUpLoadMax_CheckedChanged(object sender, System.EventArgs e)
		{
			txtMaxJobsNumber.Enabled = chbxUpLoadMax.Checked;
		}

		/// <summary>
		/// Callable from the upload's pool thread: the text is then queued to the view's thread.
		/// </summary>
		public void StatusText(string str)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<string>(StatusText), str);
				return;
			}
			lblStatusBar.Text=str;
		}

		private void chbxDeleteEvtaTo_CheckedChanged(object sender, System.EventArgs e)
		{
			chbxDeleteEvtaToInclSaved.Enabled = chbxDeleteEvtaTo.Checked;
		}

		private void chbxDeleteEvtaToInclSaved_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Runs before any source plays. It deletes the data table's rows through the player's
		/// static DBExec: all of them with Include Saved, else those not saved.
		/// </summary>
		void CheckDeleteAllOldJobs()
		{
			if (!JobsParams.DeleteOldJobs)
				return;

			string sqlSaved= "delete from data";
			if (!JobsParams.DeleteInclSaved)
				sqlSaved += " where ifnull(saved, 0) = 0";

			IXHT.WebBrowsHostPl.DBExec(sqlSaved);
		}

		/// <summary>
		/// Sets both stop flags, then blocks the UI thread for one second before forcing a
		/// collection and waiting for finalizers of unreachable objects. Start stays off while the
		/// run's loop is still ending (the loop turns it on), so no new run starts beside it.
		/// </summary>
		private void btnStopUpload_Click(object sender, System.EventArgs e)
		{
			StopUpload = true;
			// A local copy, as the upload loop may clear CurrentPlayer at any moment.
			IXHT.WebBrowsHostPl player = CurrentPlayer;
			if (player != null) 
			{
				 player.PlayEnd = true;
			}
			System.Threading.Thread.Sleep(1000);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			this.btnStopUpload.Enabled=false;
			this.btnStartUpload.Enabled = !UploadRun;
			StatusText("Stop:");
			this.pictureBox1.Visible = false;
		}

		/// <summary>
		/// The work runs on the thread pool so this click handler returns at once. StopUpload is
		/// cleared before queuing, so an earlier Stop doesn't end the new run immediately.
		/// </summary>
		public void UpLoadStart()
		{
			SaveData();
			UploadRun = true;
			RunJobs.Clear();
			StatusText("Upload started:");
			this.pictureBox1.Visible = true;
			System.Threading.WaitCallback waitCallback = new System.Threading.WaitCallback(this.UpLoadStartCallBack);
			StopUpload = false;

			System.Threading.ThreadPool.QueueUserWorkItem(waitCallback);
			System.Threading.Thread.Sleep(1);

			
		}

		/// <summary>
		/// Runs on a pool thread, so it reads the controls' values from JobsParams, where SaveData
		/// put them when the upload started, and writes the controls through the view's thread.
		/// </summary>
		private void UpLoadStartCallBack(object obj)
		{
			// The first checked state, or an empty string if none is checked.
			string locState = JobsParams.LocationState;
			string locCity  = JobsParams.LocationCity;
			string keyword = JobsParams.KeyWord;
			string[] chkedLst = JobsParams.JobSources;
			// The static total counts across all sources in this run; each player's current count
			// is shown beside it.
			IXHT.WebBrowsHostPl.UploadedJobsTotal = 0;

			CheckDeleteAllOldJobs();


			for (int i = 0; i < chkedLst.Length; i++)
			{
				if (StopUpload)
				{
					break;
				}

				string srcName = chkedLst[i] ;
				ut.Trc(srcName + " " + keyword + " " + locState + " " + locCity);

				// A relative path, so it resolves against the process's current directory. For
				// example, "Monster" gives files\scripts\Monster.js.
				string fileName =  "files\\scripts\\" + srcName + ".js";
				string fileContent = ut.ReadFile(fileName);

				CurrentPlayer = new IXHT.WebBrowsHostPl();
				CurrentPlayer.JobLocationState = uttxt.GetAbrevStatesName(locState);
				CurrentPlayer.JobLocationStateFull = uttxt.GetFullStatesName(locState);
				CurrentPlayer.JobLocationCity =locCity;
				CurrentPlayer.JobKeyWord = keyword;
				CurrentPlayer.JobWebSite = srcName;

				CurrentPlayer.Show(JobsParams.IEVisible);
	
				if (JobsParams.UploadMax)
				{
					// SaveData read the number from the max field; text that is not a number, for
					// example "abc", gave 0, which sets no limit.
					CurrentPlayer.JobsParams.UploadedJobsMax = JobsParams.UploadedJobsMax;
				}
				StatusText("Start: " + srcName);
				CurrentPlayer.Play(fileContent);
				// Polls once a second until PlayEnd is set, either by the player or by Stop, and
				// refreshes the current and total counts each time.
				while (!CurrentPlayer.PlayEnd ) 
				{
					System.Threading.Thread.Sleep(1000);
					StatusText("Uploading: " + srcName + " current:"  + CurrentPlayer.UploadedJobsCurrent + " total:" + IXHT.WebBrowsHostPl.UploadedJobsTotal);
				}
				int runningTime = CurrentPlayer.RunningTime();
				// Divides by 1000 with integer division; for example, 65400 becomes 65.
				runningTime = runningTime/1000;
				StatusText("End: " + srcName + " total:" + IXHT.WebBrowsHostPl.UploadedJobsTotal + " time:" + runningTime );

				// Gives the browser ten seconds to close by itself. From the eleventh second on,
				// Close is called on every pass until IsClosed reports true.
				int counter = 0;
				while (!CurrentPlayer.IsClosed())
				{
					System.Threading.Thread.Sleep(1000);
					counter++;
					if (counter > 10)
					{
						CurrentPlayer.Close();
					}
				}
				ut.Trace("UpLoadStart" , "loop end i=" + i.ToString(), ut.l.page);
				// Clearing the reference makes Stop and Show IE ignore the finished player, and
				// the forced collection finalizes it before the next source starts.
				RunJobs.AddRange(CurrentPlayer.SavedIDs);
				CurrentPlayer = null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			// Restores the buttons whether the loop ran through every source or was broken by
			// StopUpload; queued to the view's thread.
			BeginInvoke(new MethodInvoker(delegate
			{
				this.btnStopUpload.Enabled=false;
				this.btnStartUpload.Enabled = true;
				this.pictureBox1.Visible = false;
			}));

			if (JobsParams.SaveToSubset)
			{
				int sid = ResultSubset();
				foreach (int did in RunJobs)
					dbobj.SubsetAddJob(sid, did);
			}
			UploadEnd();
		}

		/// <summary>
		/// The upload from folder UploadSrcSubsetID instead of the job sites: files its jobs that
		/// match the keyword (and the state and city when set) into the Subset Name folder, which is
		/// the destination whether Save to Subset is checked or not.
		/// </summary>
		public void UploadFromSubset()
		{
			SaveData();
			int n = dbobj.SubsetAddMatching(JobsParams.UploadSrcSubsetID, ResultSubset(), JobsParams.KeyWord, JobsParams.LocationState, JobsParams.LocationCity);
			StatusText("Upload from subset: " + n + " jobs");
			UploadEnd();
		}

		/// <summary>
		/// The Subset Name folder, created when new and emptied first when Clean is checked.
		/// </summary>
		int ResultSubset()
		{
			int sid = 0;
			dbobj.SubsetID(JobsParams.SubsetName, ref sid);
			if (JobsParams.CleanSubset)
				dbobj.SubsetClean(sid);
			return sid;
		}

		/// <summary>
		/// Ends a run: OnUploadEndMethod is queued to the view's thread, as the run may end on a pool thread.
		/// </summary>
		void UploadEnd()
		{
			UploadRun = false;
			if (OnUploadEndMethod != null)
				BeginInvoke(OnUploadEndMethod);
		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void txtMaxJobsNumber_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void txtCity_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void txtKeyword_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void chbxCleanSubset_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}


	}
}
