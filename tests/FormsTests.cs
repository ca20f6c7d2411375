// Tests of the main window and the forms it opens, driven as the program drives them (under Xvfb,
// through the stand-in browser): a Jobs View of a folder, its details splitter, the job popup, the
// Folders window, the help window, the window's saved place and the update check.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EvtaTo;
using IXUTIL;
using mshtml;
using NUnit.Framework;

namespace EvtaToTests
{
	[TestFixture]
	public class FormsTests
	{
		HTDB db;
		MdiContainer m;

		[SetUp]
		public void SetUp()
		{
			File.Delete(HTDB.DbFile());
			db = new HTDB();
			AppCont.AppPar = new AppParams();
			m = new MdiContainer();
		}

		[TearDown]
		public void TearDown()
		{
			db.CloseConnection();
			if (m.PopUpWin != null)
				m.PopUpWin.Close();
			m.Close();
			m.Dispose();
		}

		static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		int Job(string title, int folder)
		{
			Hashtable h = new Hashtable();
			h["jtitle"] = title;
			h["jurl"] = "http://127.0.0.1/" + title;
			int id = db.JobSave(h);
			if (folder != 0)
				db.SubsetAddJob(folder, id);
			return id;
		}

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

		static string PageText(AxSHDocVw.AxWebBrowser wb)
		{
			IHTMLDocument2 d = wb.Document as IHTMLDocument2;
			return d == null ? "" : d.body.innerText;
		}

		JobsView Open(int folder)
		{
			m.Show();
			m.StartJobsView(folder);
			JobsView jv = (JobsView)m.MdiChildren[0];
			Pump(() => PageText(jv.axWBJobList).Contains("Job in folder"));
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
			Assert.AreEqual("All American Jobs - Test Folder", m.Text);
		}

		[Test]
		public void ShowDetailsKey_HidesAndShowsTheDetails()
		{
			m.Show();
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

		[Test]
		public void DoubleClickOnJob_ShowsItInThePopupAndReusesIt()
		{
			int id = 0;
			db.SubsetID("Popup Folder", ref id);
			int j1 = Job("Job in folder", id), j2 = Job("Second job", id);
			JobsView jv = Open(id);
			IHTMLDocument3 doc = (IHTMLDocument3)jv.axWBJobList.Document;
			Action<int> dblClick = delegate(int job)
			{
				((IHTMLElement)doc.getElementById("hdnVal1")).setAttribute("value", job.ToString(), 0);
				IHTMLElement action = (IHTMLElement)doc.getElementById("hdnAction");
				action.setAttribute("value", "DblClick", 0);
				action.click();
			};
			dblClick(j1);
			Assert.IsNotNull(m.PopUpWin);
			Assert.AreEqual("Job in folder", m.PopUpWin.Text);
			PopupView first = m.PopUpWin;
			dblClick(j2);
			Assert.AreSame(first, m.PopUpWin);
			Assert.AreEqual("Second job", m.PopUpWin.Text);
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
			Assert.AreEqual(2, Convert.ToInt32(dv.Table.Select("ID = 1")[0]["Nr"]));
			ImageList icons = (ImageList)typeof(SubsetDlg).GetField("imageList1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
			Assert.AreEqual(6, icons.Images.Count);

			// New Folder: the name dialog is filled in and confirmed while it is shown
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is InputDialog)
					{
						t.Stop();
						Find<TextBox>(f).Text = "My Folder";
						((Button)f.AcceptButton).PerformClick();
						return;
					}
				}
			};
			t.Start();
			grid.ContextMenu.MenuItems[7].PerformClick();
			t.Dispose();
			dv = (System.Data.DataView)grid.DataSource;
			Assert.AreEqual(1, dv.Table.Select("Name = 'My Folder'").Length);
			dlg.Close();
		}

		[Test]
		public void HelpWindow_ShowsTheHelpPage()
		{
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
			Rectangle r = new Rectangle(130, 140, 700, 500);
			m.Bounds = r;
			m.Show();
			Application.DoEvents();
			Assert.AreEqual(r, m.Bounds);
		}

		[Test]
		public void NoSavedPlace_KeepsTheDefaultSize()
		{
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
			StringAssert.Contains("failed", MdiContainer.CheckForUpdateText("http://127.0.0.1:18931/UpdateSrv.asmx", "2.0.0.0"));
		}
	}
}
