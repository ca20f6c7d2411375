// Tests of the main window and the forms it opens, driven as the program drives them (under Xvfb,
// through the stand-in browser): a Jobs View of a folder, its details splitter, its page used as its
// user uses it (clicks in the stand-in's view: sort, details, popup and its Next, F3/F2, a typed
// filter and Search, the page size and a page link), the Folders window, the help window, the
// window's saved place and the update check.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EvtaTo;
using IXUTIL;
using mshtml;
using NUnit.Framework;

namespace EvtaToTests
{
	/// <summary>
	/// Each test starts from a freshly opened database and a new main window, builds its jobs and
	/// folders through HTDB, opens windows through the main window, and then runs the message loop
	/// with Pump until the browser's page text shows the expected state. User input is simulated by
	/// finding the TextBox inside a browser control and invoking Control's protected mouse handlers
	/// through reflection at the place of some text. Dialogs are answered by a timer that finds the
	/// open form and presses its accept button while the action waits on it. A reload is detected
	/// by the list's document object changing. TearDown closes the connection, any popup and the
	/// main window.
	/// </summary>
	[TestFixture]
	public class FormsTests
	{
		HTDB db;
		MdiContainer m;

		[SetUp]
		public void SetUp()
		{
			// Removes the previous test's database file before the HTDB is opened on it.
			File.Delete(HTDB.DbFile());
			db = new HTDB();
			AppCont.AppPar = new AppParams();
			m = new MdiContainer();
		}

		[TearDown]
		public void TearDown()
		{
			db.CloseConnection();
			// PopUpWin is only set once a job popup has been opened, as in the double-click test,
			// so it is closed here before its owner window.
			if (m.PopUpWin != null)
				m.PopUpWin.Close();
			m.Close();
			m.Dispose();
		}

		/// <summary>
		/// Polls done first, then lets pending messages run and sleeps 20 ms; after 10 s it returns
		/// without failing, so each caller asserts on its own afterwards.
		/// </summary>
		static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>
		/// A folder of 0 saves the job without adding it to any folder; company and location may
		/// stay null, and the job's URL is built from its title.
		/// </summary>
		int Job(string title, int folder, string company = null, string location = null)
		{
			Hashtable h = new Hashtable();
			h["jtitle"] = title;
			h["company"] = company;
			h["location"] = location;
			h["jurl"] = "http://127.0.0.1/" + title;
			int id = db.JobSave(h);
			if (folder != 0)
				db.SubsetAddJob(folder, id);
			return id;
		}

		/// <summary>
		/// Depth-first: a child is tested before its own descendants and in Controls order, so the
		/// first match wins; null when none is found.
		/// </summary>
		static T Find<T>(Control c) where T : Control
		{
			foreach (Control k in c.Controls)
			{
				T r = k as T ?? Find<T>(k);
				if (r != null)
					return r;
			}
			return null;
		}

		/// <summary>
		/// Gives "" while the control has no HTML document yet, so Pump predicates can call it
		/// before the first page has loaded.
		/// </summary>
		static string PageText(AxSHDocVw.AxWebBrowser wb)
		{
			IHTMLDocument2 d = wb.Document as IHTMLDocument2;
			return d == null ? "" : d.body.innerText;
		}

		/// <summary>
		/// Returns whatever id SubsetID leaves in the ref argument, which starts at 0.
		/// </summary>
		int Folder(string name)
		{
			int id = 0;
			db.SubsetID(name, ref id);
			return id;
		}

		/// <summary>Opens a Jobs View of the folder, past the view's 6-second guard against reloads.</summary>
		JobsView Open(int folder)
		{
			m.Show();
			m.StartJobsView(folder);
			JobsView jv = (JobsView)m.MdiChildren[0];
			// Waits for a row titled "Job in folder", so every folder opened here must hold such a
			// job, or this waits out the full 10 s.
			Pump(() => PageText(jv.axWBJobList).Contains("Job in folder"));
			// Moves the view's private start field 10 s into the past so the guard no longer
			// blocks the reloads the tests trigger; this depends on the field name "start".
			typeof(JobsView).GetField("start", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(jv, DateTime.Now.AddSeconds(-10));
			return jv;
		}

		[Test]
		public void StartJobsView_ShowsThatFoldersJobsAndTitle()
		{
			int id = 0;
			db.SubsetID("Test Folder", ref id);
			Job("Other job", 0);
			Job("Job in folder", id);
			JobsView jv = Open(id);
			string page = PageText(jv.axWBJobList);
			StringAssert.Contains("Job in folder", page);
			StringAssert.DoesNotContain("Other job", page);
			Pump(() => m.Text.EndsWith("Test Folder"));
			// The caption joins the program's name and the folder name with " - ".
			Assert.AreEqual("All American Jobs - Test Folder", m.Text);
		}

		[Test]
		public void ShowDetailsKey_HidesAndShowsTheDetails()
		{
			m.Show();
			// The page is not waited for here; the details pane is the bottom-docked browser and
			// the third context-menu item toggles it, so the first click hides it and the second
			// shows it again.
			m.StartJobsView(1);
			JobsView jv = (JobsView)m.MdiChildren[0];
			Control details = null;
			foreach (Control c in jv.Controls)
				if (c is AxSHDocVw.AxWebBrowser && c.Dock == DockStyle.Bottom)
					details = c;
			MenuItem showDetails = jv.ContextMenu.MenuItems[2];
			showDetails.PerformClick();
			Assert.IsFalse(details.Visible);
			showDetails.PerformClick();
			Assert.IsTrue(details.Visible);
		}

		/// <summary>
		/// The user's click (or double-click: a click, then the double-click) on the first place of
		/// text after "after" in the browser's view.
		/// </summary>
		static void UserClick(AxSHDocVw.AxWebBrowser wb, string after, string text, bool dbl)
		{
			TextBox view = Find<TextBox>(wb);
			// The search for text starts just past the first occurrence of after, so after picks
			// which of several equal texts is clicked.
			int i = view.Text.IndexOf(text, view.Text.IndexOf(after) + after.Length);
			Assert.GreaterOrEqual(i, 0, text + " in:\n" + view.Text);
			// The click lands 2 pixels inside the character's top-left corner so it falls on that
			// character.
			Point p = view.GetPositionFromCharIndex(i);
			foreach (string ev in dbl ? new string[] { "OnMouseClick", "OnMouseDoubleClick" } : new string[] { "OnMouseClick" })
				typeof(Control).GetMethod(ev, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X + 2, p.Y + 2, 0) });
		}

		/// <summary>Runs act, answering the dialog it shows (the stand-in's prompt unless told) with this text or option.</summary>
		static void Answer(string value, Action act, Predicate<Form> which = null)
		{
			// The timer runs on this thread, so its ticks fire from inside the modal loop of the
			// dialog that act shows; each 50 ms it looks for the wanted form.
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (which == null ? f.Name == "IEStubPrompt" : which(f))
					{
						// Stopping first means only one dialog is answered per call.
						t.Stop();
						ComboBox c = Find<ComboBox>(f);
						// A combo box gets the option whose item equals value; without one, a null
						// value leaves the text box alone and only the accept button is pressed,
						// which is how the message box is answered.
						if (c != null)
							c.SelectedIndex = c.Items.IndexOf(value);
						else if (value != null)
							Find<TextBox>(f).Text = value;
						f.AcceptButton.PerformClick();
						return;
					}
			};
			t.Start();
			try
			{
				act();
			}
			finally
			{
				// Disposed even when act throws, so no timer outlives the call.
				t.Dispose();
			}
		}

		static AxSHDocVw.AxWebBrowser Details(JobsView jv)
		{
			foreach (Control c in jv.Controls)
				if (c is AxSHDocVw.AxWebBrowser && c.Dock == DockStyle.Bottom)
					return (AxSHDocVw.AxWebBrowser)c;
			return null;
		}

		/// <summary>Waits for the list page to load again after a user action.</summary>
		static void Reloaded(JobsView jv, Action act)
		{
			// The old document reference is kept and compared by identity, because a reload
			// replaces the document object.
			object doc = jv.axWBJobList.Document;
			act();
			Pump(() => jv.axWBJobList.Document != doc);
			Assert.AreNotSame(doc, jv.axWBJobList.Document, "the page was not reloaded");
		}

		[Test]
		public void ColumnHeadClick_SortsByIt()
		{
			int f = Folder("Sort");
			Job("Job in folder", f, "Alpha");
			Job("Second job", f, "Charlie");
			Job("Third job", f, "Bravo");
			JobsView jv = Open(f);
			// The "Company" clicked is the first one after "Total:", the column head; either sort
			// direction is accepted because only the ordering of Alpha, Bravo and Charlie is
			// checked.
			Reloaded(jv, () => UserClick(jv.axWBJobList, "Total:", "Company", false));
			string page = PageText(jv.axWBJobList);
			int a = page.IndexOf("Alpha"), b = page.IndexOf("Bravo"), c = page.IndexOf("Charlie");
			Assert.That(a < b && b < c || c < b && b < a, page);
		}

		/// <summary>A Jobs View of a new folder with two jobs; rows gets their titles in the page's order.</summary>
		JobsView TwoJobs(out string[] rows)
		{
			int f = Folder("Two");
			Job("Job in folder", f, "Alpha");
			Job("Second job", f, "Bravo");
			JobsView jv = Open(f);
			string page = PageText(jv.axWBJobList);
			// Rows follow the page's order by company: if Bravo is shown before Alpha, rows
			// becomes { "Second job", "Job in folder" }.
			rows = page.IndexOf("Alpha") < page.IndexOf("Bravo") ? new string[] { "Job in folder", "Second job" } : new string[] { "Second job", "Job in folder" };
			return jv;
		}

		[Test]
		public void JobRowClick_ShowsItsDetailsBelow()
		{
			string[] rows;
			JobsView jv = TwoJobs(out rows);
			UserClick(jv.axWBJobList, "", "Bravo", false);
			Pump(() => PageText(Details(jv)).Contains("Bravo"));
			StringAssert.Contains("Job Title: Second job", PageText(Details(jv)));
		}

		static MenuItem KeyItem(JobsView jv, Shortcut key)
		{
			// Returns the first item with that shortcut, or null.
			foreach (MenuItem mi in jv.ContextMenu.MenuItems)
				if (mi.Shortcut == key)
					return mi;
			return null;
		}

		[Test]
		public void NextAndPreviousJobKeys_MoveThroughTheRows()
		{
			// pressed before the first page has loaded: nothing happens
			m.Show();
			// F3 is pressed before the list has loaded and must not throw; the view is then closed
			// so that Open inside TwoJobs finds the new view at MdiChildren[0].
			m.StartJobsView(1);
			KeyItem((JobsView)m.MdiChildren[0], Shortcut.F3).PerformClick();
			((Form)m.MdiChildren[0]).Close();

			string[] rows;
			JobsView jv = TwoJobs(out rows);
			MenuItem next = KeyItem(jv, Shortcut.F3), prev = KeyItem(jv, Shortcut.F2);
			// F3 with nothing selected shows rows[0], F3 again shows rows[1], and F2 goes back to
			// rows[0].
			foreach (string[] step in new string[][] { new string[] { "F3", rows[0] }, new string[] { "F3", rows[1] }, new string[] { "F2", rows[0] } })
			{
				(step[0] == "F3" ? next : prev).PerformClick();
				Pump(() => PageText(Details(jv)).Contains("Job Title: " + step[1]));
				StringAssert.Contains("Job Title: " + step[1], PageText(Details(jv)), step[0]);
			}
		}

		[Test]
		public void DoubleClickOnJob_OpensThePopupWhoseNextShowsTheNextJob()
		{
			string[] rows;
			JobsView jv = TwoJobs(out rows);
			// A double-click on the first row's title opens the popup, whose caption is that job's
			// title; Next must reuse the same popup and show rows[1].
			UserClick(jv.axWBJobList, "", rows[0], true);
			Assert.IsNotNull(m.PopUpWin);
			PopupView popup = m.PopUpWin;
			Assert.AreEqual(rows[0], popup.Text);
			((Button)popup.Controls.Find("btnNext", true)[0]).PerformClick();
			Assert.AreSame(popup, m.PopUpWin);
			Assert.AreEqual(rows[1], popup.Text);
		}

		[Test]
		public void FilterTypedAndSearch_NarrowsTheList()
		{
			int f = Folder("Filter");
			Job("Job in folder", f, "Alpha", "Reston, VA");
			Job("Second job", f, "Bravo", "Austin, TX");
			JobsView jv = Open(f);
			// The first "[" after "[Location v]" is the location filter box; its prompt is
			// answered "Reston", and Search then reloads the list so that only the Reston, VA job
			// (Alpha) remains.
			Answer("Reston", () => UserClick(jv.axWBJobList, "[Location v]", "[", false));
			Reloaded(jv, () => UserClick(jv.axWBJobList, "", "[Search]", false));
			string page = PageText(jv.axWBJobList);
			StringAssert.Contains("Alpha", page);
			StringAssert.DoesNotContain("Bravo", page);
			StringAssert.Contains("[Reston", Find<TextBox>(jv.axWBJobList).Text);
		}

		[Test]
		public void PageSizeChosenAndPageLink_ShowTheSecondPage()
		{
			int f = Folder("Pages");
			// With 12 jobs and a page size of 10, page 1 holds 10 rows and page 2 holds 2, which
			// is the count asserted after the "2 Next" link.
			for (int i = 1; i <= 12; i++)
				Job("Job in folder " + i, f);
			JobsView jv = Open(f);
			Reloaded(jv, () => Answer("10", () => UserClick(jv.axWBJobList, "Page size:", "[", false)));
			StringAssert.Contains("Total:12", PageText(jv.axWBJobList));
			Assert.AreEqual(10, jv.ViewParam.PageSize);
			Reloaded(jv, () => UserClick(jv.axWBJobList, "", "2 Next", false));
			Assert.AreEqual(2, jv.ViewParam.CurPage);
			Assert.AreEqual(2, Regex.Matches(PageText(jv.axWBJobList), "Job in folder").Count);
		}

		[Test]
		public void FoldersWindow_ListsInboxCountAndMakesNewFolder()
		{
			Job("A", 0);
			Job("B", 0);
			m.Show();
			SubsetDlg dlg = new SubsetDlg();
			dlg.MdiParent = m;
			dlg.Show();
			DataGrid grid = Find<DataGrid>(dlg);
			Pump(() => grid.DataSource != null);
			System.Data.DataView dv = (System.Data.DataView)grid.DataSource;
			// The two jobs saved with folder 0 are counted in the row with ID 1.
			Assert.AreEqual(2, Convert.ToInt32(dv.Table.Select("ID = 1")[0]["Nr"]));
			ImageList icons = (ImageList)typeof(SubsetDlg).GetField("imageList1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
			Assert.AreEqual(6, icons.Images.Count);

			// New Folder: the name dialog is filled in and confirmed while it is shown
			Answer("My Folder", () => grid.ContextMenu.MenuItems[7].PerformClick(), f => f is InputDialog);
			dv = (System.Data.DataView)grid.DataSource;
			Assert.AreEqual(1, dv.Table.Select("Name = 'My Folder'").Length);

			// Edit (rename) acts on the current row, moved to by keys after a click on a column head
			Answer("Second", () => grid.ContextMenu.MenuItems[7].PerformClick(), f => f is InputDialog);
			// Scans down at x = 30 until HitTest reports the column-head row, then sends a
			// mouse-down there with the cursor placed on that point.
			Point head = Point.Empty;
			for (int y = 0; y < grid.Height && head.IsEmpty; y++)
				if (grid.HitTest(30, y).Type == DataGrid.HitTestType.ColumnHeader)
					head = new Point(30, y);
			Cursor.Position = grid.PointToScreen(head);
			MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			mouseDown.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, head.X, head.Y, 0) });
			dv = (System.Data.DataView)grid.DataSource;
			for (int i = 0; i < dv.Count; i++)
				if ((string)dv[i]["Name"] == "My Folder")
					grid.CurrentRowIndex = i;
			// Item 1 renames the current row, which was just moved to the "My Folder" row; the
			// check expects the two new folders to carry IDs 100 and 101.
			Answer("Renamed", () => grid.ContextMenu.MenuItems[1].PerformClick(), f => f is InputDialog);
			dv = (System.Data.DataView)grid.DataSource;
			Assert.AreEqual(new object[] { "Renamed", "Second" }, new object[] { dv.Table.Select("ID = 100")[0]["Name"], dv.Table.Select("ID = 101")[0]["Name"] });

			// Delete Folder on the last row (answered Yes), then a right-click on the first row
			grid.CurrentRowIndex = dv.Count - 1;
			object last = dv[dv.Count - 1]["ID"];
			Answer(null, () => grid.ContextMenu.MenuItems[3].PerformClick(), f => f.GetType().Name == "MessageBoxForm");
			dv = (System.Data.DataView)grid.DataSource;
			Assert.AreEqual(0, dv.Table.Select("ID = " + last).Length);
			Rectangle cell = grid.GetCellBounds(0, 1);
			mouseDown.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
			dlg.Close();
		}

		[Test]
		public void HelpWindow_ShowsTheHelpPage()
		{
			// The help window loads its page on its own; the wait ends once the page has any text.
			SingleView sv = new SingleView();
			sv.Show();
			AxSHDocVw.AxWebBrowser wb = Find<AxSHDocVw.AxWebBrowser>(sv);
			Pump(() => PageText(wb) != "");
			StringAssert.Contains("Folders", PageText(wb));
			sv.Close();
		}

		[Test]
		public void SavedPlace_IsKeptWhenShown()
		{
			// Bounds given before Show must come through Show unchanged.
			Rectangle r = new Rectangle(130, 140, 700, 500);
			m.Bounds = r;
			m.Show();
			Application.DoEvents();
			Assert.AreEqual(r, m.Bounds);
		}

		[Test]
		public void NoSavedPlace_KeepsTheDefaultSize()
		{
			// Only the size is checked, since the default bounds give no fixed place.
			m.Bounds = new WindParams().FormBounds;
			m.Show();
			Application.DoEvents();
			Assert.Greater(m.Width, 300);
			Assert.Greater(m.Height, 200);
		}

		[Test]
		public void CheckForUpdate_ShowsNewVersionAddressOrError()
		{
			HttpListener l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:18931/");
			l.Start();
			// BeginGetContext is called once, so the listener answers only the first request with
			// a SOAP reply announcing an update and its URL.
			l.BeginGetContext(delegate(IAsyncResult ar)
			{
				HttpListenerContext c = l.EndGetContext(ar);
				byte[] b = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='utf-8'?><soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>" +
					"<CheckForUpdateResponse xmlns='http://tempuri.org/'><updateAvailable>true</updateAvailable><updateUrl>http://127.0.0.1/aaj3.exe</updateUrl></CheckForUpdateResponse></soap:Body></soap:Envelope>");
				c.Response.ContentType = "text/xml; charset=utf-8";
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			}, null);
			string ok = MdiContainer.CheckForUpdateText("http://127.0.0.1:18931/UpdateSrv.asmx", "2.0.0.0");
			l.Close();
			StringAssert.Contains("http://127.0.0.1/aaj3.exe", ok);
			// The listener is closed by now, so this second call gets no answer and its text must
			// contain "failed".
			StringAssert.Contains("failed", MdiContainer.CheckForUpdateText("http://127.0.0.1:18931/UpdateSrv.asmx", "2.0.0.0"));
		}
	}
}
