/*
 * Tests of the browser jobs through the program's own code over the IE stand-in: BrowserListener
 * prints a navigation's events from the connection point, BrowserLsr completes each download once,
 * and a Jobs View page's Sort action (what the page's sbm script does) reloads the list sorted.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using EvtaTo;
using IXUTIL;
using mshtml;

[TestFixture, Apartment(ApartmentState.STA)]
public class BrowserTests
{
	/// <summary>Runs the thread's messages (the stand-in loads pages from them) until done or 10 s.</summary>
	static void Pump(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(5);
		}
	}

	[Test]
	public void BrowserListenerPrintsNavigationEvents()
	{
		StringWriter sw = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(sw);
		try
		{
			new BrowserListener().InitICP();
			Pump(() => sw.ToString().Contains("DocumentComplete:"));
		}
		finally
		{
			Console.SetOut(old);
		}
		string s = sw.ToString();
		int at = -1;
		foreach (string ev in new string[] { "BeforeNavigate2: about:blank", "DownloadBegin", "NavigateComplete2: about:blank",
			"TitleChange: ", "DownloadComplete", "DocumentComplete: about:blank" })
		{
			int i = s.IndexOf(ev, at + 1);
			Assert.That(i, Is.GreaterThan(at), ev + " in order in:\n" + s);
			at = i;
		}
	}

	/// <summary>
	/// JobsView hangs its list handler on both DocumentComplete and DocumentCompleteExt: a loaded
	/// page must reach it once, and so must a page that fails (through DocumentCompleteExt).
	/// </summary>
	[Test]
	public void BrowserLsrCompletesEachDownloadOnce()
	{
		string page = Path.Combine(Path.GetTempPath(), "ie_lsr_test.html");
		File.WriteAllText(page, "<html><body>x</body></html>");
		BrowserLsr b = new BrowserLsr();
		int done = 0, ext = 0;
		b.DocumentComplete += (s, e) => done++;
		b.DocumentCompleteExt += (s, e) => ext++;
		try
		{
			b.Navigate(page);
			Pump(() => done + ext == 1);
			b.Navigate(page + ".missing");
			Pump(() => done + ext == 2);
		}
		finally
		{
			b.Dispose();
			File.Delete(page);
		}
		Assert.That(new int[] { done, ext }, Is.EqualTo(new int[] { 1, 1 }));
	}

	[Test]
	public void JobsViewSortActionReloadsSortedByCompany()
	{
		string tag = "IEsort" + DateTime.Now.Ticks;
		HTDB db = new HTDB();
		foreach (string c in new string[] { "Alpha", "Charlie", "Bravo" })
		{
			Hashtable f = new Hashtable();
			f["jtitle"] = "Developer";
			f["company"] = tag + c;
			db.JobSave(f);
		}
		if (AppCont.AppPar == null)
			AppCont.AppPar = AppParams.ConfigLoad();
		MdiContainer mdic = new MdiContainer();
		try
		{
			mdic.Show();
			JobsView jv = new JobsView();
			jv.MdiParent = mdic;
			jv.ViewParam.Filter2Val = tag;
			int loads = 0;
			jv.axWBJobList.DocumentComplete += (s, e) => loads++;
			jv.Show();
			Pump(() => loads == 1);
			// the page's sbm('Sort','company'), done through the document; past LoadPage's 6-second guard
			typeof(JobsView).GetField("start", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(jv, DateTime.Now.AddSeconds(-10));
			IHTMLDocument3 d = (IHTMLDocument3)jv.axWBJobList.Document;
			d.getElementById("hdnVal1").setAttribute("value", "company", 0);
			IHTMLElement act = d.getElementById("hdnAction");
			act.setAttribute("value", "Sort", 0);
			act.click();
			Pump(() => loads == 2);
			string text = ((IHTMLDocument2)jv.axWBJobList.Document).body.innerText;
			int c1 = text.IndexOf(tag + "Charlie"), c2 = text.IndexOf(tag + "Bravo"), c3 = text.IndexOf(tag + "Alpha");
			Assert.That(loads == 2 && c1 >= 0 && c1 < c2 && c2 < c3, text);
		}
		finally
		{
			mdic.Close();
			db.ExecSql("DELETE FROM data WHERE company LIKE @p0", tag + "%");
		}
	}
}
