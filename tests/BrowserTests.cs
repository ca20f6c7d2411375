/*
 * Tests of the browser jobs through the program's own code over the IE stand-in: BrowserListener
 * prints a navigation's events from the connection point, and BrowserLsr completes each download
 * once. The Jobs View's page actions are tested in FormsTests.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using EvtaTo;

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
}
