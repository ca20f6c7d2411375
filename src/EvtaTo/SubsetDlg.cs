/*
 * Shows the job folders of type 1 in a read-only grid and runs folder actions from its context
 * menu against the database object. On load, SetGridStyles builds a table style named SUBSETS and
 * LoadData binds a DataView whose table is given that same name, so the style applies. A
 * mouse-down stores the cursor position. LoadSelID later hit-tests that position and copies the
 * current row's ID and name into SelID and SelName, which every menu handler then acts on before
 * reloading the grid. The Name column draws an icon chosen from the row's ID, and the grid
 * subclass can simulate a click at its top-left corner.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Data;

namespace EvtaTo
{
	public class SubsetDlg : MdiChildBase
	{

		private HTDataGrid 		dataGrid1;
		private ToolTip toolTip1;
		private ContextMenu contextMenu1;
		private MenuItem menuView;
		private MenuItem menuEdit;
		private MenuItem menuCopyTo;
		private MenuItem menuDelete;
		private MenuItem menuClean;
		private MenuItem menuRefresh;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Cursor position in screen coordinates, stored on every mouse button press and converted
        /// back to grid coordinates by LoadSelID and the double-click handler.
        /// </summary>
        System.Drawing.Point mouseDownPoint;
		IXUTIL.HTDB		dbobj =	new IXUTIL.HTDB();
		/// <summary>
		/// Shared selection state. LoadSelID writes SelID and SelName, and the menu handlers read
		/// them. When the current row's ID is 0 they keep their earlier values.
		/// </summary>
		private	int			SelID =	0;
		private string		SelName = "";
		private	MenuItem menuDeleteJobs;
		private	MenuItem menuNewSubset;
		private System.Windows.Forms.ImageList imageList1;
		private	MenuItem menuSendResume;
		private	System.Windows.Forms.ImageList	Icons;

		public SubsetDlg()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SubsetDlg));
			this.dataGrid1 = new HTDataGrid();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuCopyTo = new System.Windows.Forms.MenuItem();
			this.menuDelete = new System.Windows.Forms.MenuItem();
			this.menuClean = new System.Windows.Forms.MenuItem();
			this.menuRefresh = new System.Windows.Forms.MenuItem();
			this.menuDeleteJobs = new System.Windows.Forms.MenuItem();
			this.menuNewSubset = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.menuSendResume = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.AlternatingBackColor = System.Drawing.Color.Lavender;
			this.dataGrid1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGrid1.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.FlatMode = true;
			this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.dataGrid1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.GridLineColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid1.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.LinkColor = System.Drawing.Color.Teal;
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ParentRowsBackColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.ParentRowsForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.SelectionBackColor = System.Drawing.Color.FromArgb(((System.Byte)(217)), ((System.Byte)(196)), ((System.Byte)(222)));
			this.dataGrid1.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.Size = new System.Drawing.Size(592, 349);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseDown);
			this.dataGrid1.DoubleClick += new System.EventHandler(this.dataGrid1_DoubleClick);
			this.dataGrid1.DataSourceChanged += new System.EventHandler(this.dataGrid1_DataSourceChanged);
			this.dataGrid1.Click += new System.EventHandler(this.dataGrid1_Click);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			this.dataGrid1.Navigate += new System.Windows.Forms.NavigateEventHandler(this.dataGrid1_Navigate);
			this.dataGrid1.BackButtonClick += new System.EventHandler(this.dataGrid1_BackButtonClick);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuView,
																						 this.menuEdit,
																						 this.menuCopyTo,
																						 this.menuDelete,
																						 this.menuClean,
																						 this.menuRefresh,
																						 this.menuDeleteJobs,
																						 this.menuNewSubset,
																						 this.menuSendResume});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuView
			// 
			this.menuView.DefaultItem = true;
			this.menuView.Index = 0;
			this.menuView.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuView.Text = "&View";
			this.menuView.Click += new System.EventHandler(this.menuView_Click);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 1;
			this.menuEdit.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuEdit.Text = "&Edit";
			this.menuEdit.Click += new System.EventHandler(this.menuEdit_Click);
			// 
			// menuCopyTo
			// 
			this.menuCopyTo.Index = 2;
			this.menuCopyTo.Text = "&CopyTo ";
			this.menuCopyTo.Click += new System.EventHandler(this.menuCopyTo_Click);
			// 
			// menuDelete
			// 
			this.menuDelete.Index = 3;
			this.menuDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuDelete.Text = "&Delete Folder";
			this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
			// 
			// menuClean
			// 
			this.menuClean.Index = 4;
			this.menuClean.Text = "E&mpty";
			this.menuClean.Click += new System.EventHandler(this.menuClean_Click);
			// 
			// menuRefresh
			// 
			this.menuRefresh.Index = 5;
			this.menuRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuRefresh.Text = "Refresh";
			this.menuRefresh.Click += new System.EventHandler(this.menuRefresh_Click);
			// 
			// menuDeleteJobs
			// 
			this.menuDeleteJobs.Index = 6;
			this.menuDeleteJobs.Text = "Delete Jobs";
			this.menuDeleteJobs.Click += new System.EventHandler(this.menuDeleteJobs_Click);
			// 
			// menuNewSubset
			// 
			this.menuNewSubset.Index = 7;
			this.menuNewSubset.Text = "New Folder";
			this.menuNewSubset.Click += new System.EventHandler(this.menuNewSubset_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// menuSendResume
			// 
			this.menuSendResume.Index = 8;
			this.menuSendResume.Text = "Send Resume";
			this.menuSendResume.Click += new System.EventHandler(this.menuSendResume_Click);
			// 
			// SubsetDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(592, 349);
			this.Controls.Add(this.dataGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SubsetDlg";
			this.Text = "Folders";
			this.Load += new System.EventHandler(this.SubsetDlg_Load);
			this.Resize += new System.EventHandler(this.SubsetDlg_Resize);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void dataGrid1_BackButtonClick(object sender, EventArgs e)
		{
		}
		private void dataGrid1_Click(object sender, EventArgs e)
		{
		}
		private void dataGrid1_Navigate(object sender, NavigateEventArgs ne)
		{
		}
		private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
		{
			// Passes the grid itself as sender, so CheckData takes its grid branch and reselects
			// the current row.
			CheckData(sender,"CurrentCellChanged");
		}
		private void dataGrid1_DataSourceChanged(object sender, EventArgs e)
		{
		}


		private void SubsetDlg_Load(object sender, EventArgs e)
		{
			// Styles must be set before binding so the SUBSETS mapping matches the table name that
			// LoadData sets.
			SetGridStyles();
			LoadData();
		}

		private void SubsetDlg_Resize(object sender, EventArgs e)
		{
			// Splits the client width, minus 50 pixels, into fifths: Name gets three and Modified
			// and Jobs Found one each. For a width of 592, w is 108, giving 324/108/108. Column 0
			// (ID) keeps width 0.
			int w =this.ClientSize.Width -50;
				w = w/ 5;
			// Returns early until SetGridStyles has added the table style, because Resize can fire
			// before Load.
			if (dataGrid1.TableStyles.Count <1)
				return;
			DataGridTableStyle ts= dataGrid1.TableStyles[0];
			if (ts ==null)
				return;
			ts.GridColumnStyles[1].Width = 3*w;
			ts.GridColumnStyles[2].Width = w;
			ts.GridColumnStyles[3].Width = w;

		}

		private void LoadIcons()
		{
			// Fills a separate Icons list from embedded resources in order, so each icon's
			// position in the list is its image index.
			Icons = new System.Windows.Forms.ImageList();

			// Load the images from the resource file and add them
			// to the ImageList object's Images property.

			string r =	"EvtaTo.ICONS.b1.ico";

			System.IO.Stream				iconStream = this.GetType().Assembly.GetManifestResourceStream(r); 
			System.Drawing.Icon				ic = new System.Drawing.Icon(iconStream);

			Icons.Images.Add(ic.ToBitmap());


			r = @"EvtaTo.ICONS.f1.ico";
			 iconStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(r); 
			 ic = new System.Drawing.Icon(iconStream);

			Icons.Images.Add(ic.ToBitmap());

			r = @"EvtaTo.ICONS.173.ico";
			iconStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(r); 
			ic = new System.Drawing.Icon(iconStream);

			Icons.Images.Add(ic.ToBitmap());
		}

		/// <summary>
		/// Maps a folder ID from the ID column to an image index for the Name column. IDs 1, 2, 4,
		/// 5 and 99 get indices 0 to 4, and every other ID gets 5 (for example, ID 150 → 5).
		/// </summary>
		public int MyGetImageIndexForRow(int rowID)
		{
			switch (rowID)
			{
				case 1:
					return 0;
				case 2:
					return 1;
				case 4:
					return 2;
				case 5:
					return 3;
				case 99:
					return 4;
				default:
					return 5;
			}
		}

		private	void SetGridStyles()
		{
			dataGrid1.ReadOnly =true;
			dataGrid1.ContextMenu =contextMenu1;
			// create a new DataGridTableStyle

			DataGridTableStyle ts1 = new DataGridTableStyle();
			ts1.MappingName = "SUBSETS";

			// change some of colors 
			ts1.AlternatingBackColor= Color.Lavender;
			ts1.BackColor = Color.WhiteSmoke;
			ts1.ForeColor = Color.MidnightBlue;

			ts1.GridLineColor =Color.Gainsboro;
			ts1.GridLineStyle = DataGridLineStyle.None;
			ts1.HeaderBackColor = Color.MidnightBlue;
			ts1.HeaderFont	= new System.Drawing.Font("Tahoma",8f, System.Drawing.FontStyle.Bold);
			ts1.HeaderForeColor = Color.WhiteSmoke;
			ts1.SelectionBackColor = Color.FromArgb(217, 196, 222);
			ts1.SelectionForeColor = Color.WhiteSmoke;

			// create a new text box column
			DataGridTextBoxColumn colID = new DataGridTextBoxColumn();
			// The ID column is hidden at width 0 but stays first. Code elsewhere reads the ID as
			// column 0 of the row.
			colID.MappingName = "ID";
			colID.HeaderText = "";
			colID.ReadOnly = true;
			colID.Width = 0;
			ts1.GridColumnStyles.Add(colID);

			// The icon column calls MyGetImageIndexForRow with each row's ID and draws from
			// imageList1.
			DataGridIconTextColumn colName  = new DataGridIconTextColumn(imageList1,new delegateGetIconIndexForRow (MyGetImageIndexForRow));
			colName.MappingName = "Name";
			colName.HeaderText = "Name";
			colName.ReadOnly = true;
			colName.Width = 300;
			ts1.GridColumnStyles.Add(colName);

			DataGridTextBoxColumn colModified = new DataGridTextBoxColumn();
			colModified.MappingName = "moddate";
			colModified.HeaderText = "Modified";
			colModified.ReadOnly = true;
			colModified.Width = 120;
			ts1.GridColumnStyles.Add(colModified);

			DataGridTextBoxColumn colJobsFound = new DataGridTextBoxColumn();
			colJobsFound.MappingName = "Nr";
			colJobsFound.HeaderText = "Jobs Found";
			colJobsFound.ReadOnly = true;
			colJobsFound.Width = 90;
			colJobsFound.Alignment =HorizontalAlignment.Right;
			ts1.GridColumnStyles.Add(colJobsFound);
			// Add the tablestyle to the datagrid 
			dataGrid1.TableStyles.Clear();
			dataGrid1.TableStyles.Add(ts1);
 			// Applies the proportional widths at once instead of waiting for the first Resize.
 			SubsetDlg_Resize(null,null);
		}

		private	void LoadData()

		{
			//Load total assignm no
			int total = dbobj.NrRec();

			// The left join counts SUBSETREF rows per sid. A folder with no references gets a null
			// Nr. Only Type 1 folders are listed, oldest modification first.
			string sql  =	"SELECT     a.ID, a.Name, a.moddate, b.Nr"; 
					sql +=" FROM       SUBSETS a LEFT OUTER JOIN";
					sql +=" (SELECT     sid AS sid, COUNT(*) AS Nr";
					sql +=" FROM       SUBSETREF";
					sql +=" GROUP BY  sid) b ON a.ID = b.sid";
					sql +=" WHERE (a.Type = 1)";
					sql +=" ORDER BY a.moddate";
			
			DataView dv = dbobj.getDataView(sql);
														dv.AllowEdit=false;
														dv.AllowDelete=false;
														dv.AllowNew =false;
			//Fix Nr for Inbox
			for(int i=0;i<dv.Table.Rows.Count;i++)
			{
				// Folder ID 1 shows the total from NrRec instead of its joined count, and null
				// counts become 0. Rows are written through dv.Table, so the view's
				// AllowEdit=false does not block these writes.
				if ((int)dv.Table.Rows[i][0] == 1)
					dv.Table.Rows[i]["Nr"] =total;
				if (dv.Table.Rows[i]["Nr"] == System.DBNull.Value)
					dv.Table.Rows[i]["Nr"] =0;
			}
															// Must equal the table style MappingName, or the
															// grid falls back to default columns.
															dv.Table.TableName="SUBSETS";
			dataGrid1.DataMember="";
			dataGrid1.DataSource =dv ;


			// Rebuilds the grid's child controls so only its vertical and horizontal scroll bars
			// remain. Every other child control is removed.
			ArrayList al =new ArrayList();
			foreach (Control c in dataGrid1.Controls)
			{
				if (c.GetType()==typeof(VScrollBar) || c.GetType()==typeof(HScrollBar) )
					al.Add(c);
			}

			dataGrid1.Controls.Clear();
			dataGrid1.Controls.AddRange((System.Windows.Forms.Control[])al.ToArray(typeof( Control)));

		}
		
		/// <summary>
		/// With a grid sender it stops if the current cell's row is past the table's row count, and
		/// otherwise selects the current row. Other senders, such as menu items, only have their
		/// type traced.
		/// </summary>
		private	void CheckData(object o,string msg)
		{
		HTDataGrid dg = o as HTDataGrid;
		DataGridCell cell = new DataGridCell(0,0);
		int rn =0;
			if (dg != null)
			{
				rn = dg.CurrentRowIndex;
				cell = dg.CurrentCell;
				DataView dv = (DataView)dataGrid1.DataSource;
				if (cell.RowNumber >= dv.Table.Rows.Count)
					return;
						dataGrid1.Select(rn); // to update for click down
			}
			else
				IXUTIL.ut.Trace("Type->:" + o.GetType().ToString(), IXUTIL.ut.l.Corb);
		}



		/// <summary>
		/// The hit-test row only guards against a point past the last row; a header or empty area
		/// (row -1) still acts on the current row. The ID and name are read from the binding
		/// manager's current row, with the name trimmed.
		/// </summary>
		private	void LoadSelID()

		{
			Point	pt =	dataGrid1.PointToClient(mouseDownPoint);
			int		row = dataGrid1.HitTest(pt).Row;
			DataView	dv =	(DataView)dataGrid1.DataSource;
			if (row > dv.Table.Rows.Count) 
				return;

			BindingManagerBase bm =	this.BindingContext[dataGrid1.DataSource,dataGrid1.DataMember];
			DataRow dr =	((DataRowView)(bm.Current)).Row;
			int	id =	(int)dr[0];
			if (id !=0)
			{
				SelID =	id;
				SelName = (string)dr[1];
				SelName = SelName.Trim();
			}
			IXUTIL.ut.Trace("LoadSelID:" + SelID.ToString()+ " rown:" + row.ToString(), IXUTIL.ut.l.Corb);
		}
		private void dataGrid1_MouseDown(object sender, MouseEventArgs e)
		{
			this.mouseDownPoint = Cursor.Position;
		}


		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			CheckData(dataGrid1,"contextMenu1_Popup");
		}
		private void dataGrid1_DoubleClick(object sender, EventArgs e)
		{
			Point pt = dataGrid1.PointToClient(mouseDownPoint);
			// Only a double-click on a data cell opens a folder. Headers and empty space are
			// ignored.
			if (dataGrid1.HitTest(pt).Type != System.Windows.Forms.DataGrid.HitTestType.Cell) 
				return;
			LoadSelID();
			CheckData(sender, "DoubleClick"); 
			if (SelID != 0)
				MDIContainer.StartJobsView(SelID);
				// Runs whether or not a jobs view was started, because only the line above is
				// controlled by the if.
				PrintStatusBar(SelID.ToString() + " " + SelName);
		}

		private void menuView_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "menuView_Click");
			PrintStatusBar(SelID.ToString() + " " + SelName);
			if (SelID != 0)
				MDIContainer.StartJobsView(SelID);
		}

		private void menuClean_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(dataGrid1, "menuClean_Click");
			// IDs below 100 count as system folders and cannot be emptied. Renaming, deleting and
			// deleting jobs are guarded the same way.
			if (ChkSysSubset())
				return;
			if (MessageBox.Show("Remoove evtaTo from the '" + SelName + "' folder?",  "" , MessageBoxButtons.YesNo) == DialogResult.No)
				return;
			dbobj.SubsetClean(SelID);
			LoadData();
		}

		private void menuDelete_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(dataGrid1, "menuDelete_Click");
			if (ChkSysSubset())
				return;
			if (MessageBox.Show("Delete '" + SelName + "' folder?",  "" , MessageBoxButtons.YesNo) == DialogResult.No)
				return;
			dbobj.SubsetDelete(SelID);
			dataGrid1.UnSelect(dataGrid1.CurrentRowIndex);
			LoadData();
		}
		private void menuDeleteJobs_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(dataGrid1, "menuDeleteJobs_Click");
			if (ChkSysSubset())
				return;
			if (MessageBox.Show("Delete EvtaTo in the '" + SelName + "' folder?",  "" , MessageBoxButtons.YesNo) == DialogResult.No)
				return;
			dbobj.SubsetDeleteJobs(SelID);
			LoadData();
		}

		private void menuRefresh_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "DoubleClick"); 
			PrintStatusBar(SelID.ToString() + " " + SelName);
			LoadData();
		}

		private void menuCopyTo_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "DoubleClick");
			if (!DialogCopySubset.CopyToSubset(SelID,SelName, this))
				return;
			LoadData();
		}

		private void menuEdit_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "DoubleClick");
			if (ChkSysSubset())
				return;
			// The input dialog is pre-filled with the current name and writes the new name back
			// into SelName. A negative result from SubsetEdit is reported as a duplicate name.
			if (!InputDialog.GetData(ref SelName,"Rename Folder", this))
				return;
			int id =dbobj.SubsetEdit(SelID,SelName);
			if (id < 0)
			{
				MessageBox.Show("This name already exist!");
				return;
			}
			LoadData();
		}

		private void menuNewSubset_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "DoubleClick");
			string s="";
			if (!InputDialog.GetData(ref s, "New Folder Name" ,this))
				return;
			// A false return from SubsetID is reported as a duplicate name. The ref argument
			// overwrites SelID.
			if (!dbobj.SubsetID(s,ref  SelID))
			{
				MessageBox.Show("This name already exist!");
				return;
			}
			LoadData();
		}

		private void menuSendResume_Click(object sender, System.EventArgs e)
		{
			LoadSelID();
			CheckData(sender, "SendResume"); 
			if (!DialogSendResume.SendRes(SelID,SelName, this))
				return;
			LoadData();
		}
		/// <summary>
		/// True for any folder ID below 100, including 0 when no row has been selected yet.
		/// </summary>
		bool ChkSysSubset()
		{
			if (SelID <100)
				return true;
			else 
				return false;
		}
	}
	/// <summary>
	/// Text column that paints an icon before the text. The icon is chosen by passing the row's
	/// first-column value to the supplied delegate.
	/// </summary>
	public class DataGridIconTextColumn : DataGridTextBoxColumn
	{
		private ImageList		_icons;
		delegateGetIconIndexForRow _getIconIndex;

		public DataGridIconTextColumn(System.Windows.Forms.ImageList Icons,delegateGetIconIndexForRow getIconIndex)
		{
			_icons = Icons;
			_getIconIndex = getIconIndex;
		}
		
		/// <summary>
		/// Assumes the bound list is a DataView, which LoadData supplies. Any failure, such as a
		/// null or non-int value, is traced and yields 0.
		/// </summary>
		private int GetValue (CurrencyManager cm, int rowNum, int colNum)
		{
			try
			{
				DataRow dr = ((DataView)cm.List)[rowNum].Row;
				return (int)dr[colNum];

			}
			catch(Exception ex)
			{
				IXUTIL.ut.Trace(ex.ToString(), IXUTIL.ut.l.Error);
			}
			return 0;
		}
		protected override void Paint(System.Drawing.Graphics g, 
			System.Drawing.Rectangle bounds, 
			System.Windows.Forms.CurrencyManager source, 
			int rowNum, 
			System.Drawing.Brush backBrush, 
			System.Drawing.Brush foreBrush, 
			bool alignToRight) 
		{
			try
			{
				// Reads column 0 of the underlying DataRow, the ID from the SQL select, rather
				// than this column's own value.
				int	i = GetValue ( source, rowNum, 0); // '0' is index of the first column, whose value is used to pick the icon
				Image img =_icons.Images[_getIconIndex(i)];
				Rectangle OnlyIconBounds = new Rectangle(bounds.X, bounds.Y, img.Size.Width, bounds.Height);
				// The icon area is 2 pixels wider than the image. With a 16-pixel icon, 18 pixels
				// are filled with the back brush and the text starts 18 pixels to the right.
				Rectangle cellWithIconBounds = new Rectangle(OnlyIconBounds.X, OnlyIconBounds.Y, OnlyIconBounds.Width + 2, OnlyIconBounds.Height);
				g.FillRectangle (backBrush, cellWithIconBounds);
				g.DrawImage (img, OnlyIconBounds);
				bounds.X = bounds.X + cellWithIconBounds.Width;
				bounds.Width = bounds.Width - cellWithIconBounds.Width;
				base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
			}
			catch(Exception ex)
			{
				// Any exception, including an image index outside the list, is traced, and the
				// text is then not drawn.
				IXUTIL.ut.Trace(ex.ToString(), IXUTIL.ut.l.Error);
			}
		}
	}

	public class HTDataGrid : System.Windows.Forms.DataGrid
	{
		public const int WM_LBUTTONDOWN = 0x201;
		public const int WM_LBUTTONUP = 0x202;
		public const int WM_KEYDOWN = 0x100;
	
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

		/// <summary>
		/// Sends a left button down and up with lParam 0, which is a click at client point (0,0),
		/// the grid's top-left corner.
		/// </summary>
		public void SetNoCurrentCell() 
		{ 
			SendMessage(Handle, WM_LBUTTONDOWN, 0, 0); 
			SendMessage(Handle, WM_LBUTTONUP, 0, 0); 
		} 
	}


}
