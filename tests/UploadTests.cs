// Tests of the upload from the job sites: the upload view's Start plays each checked source's
// files\scripts\<source>.js in IXHT.WebBrowsHostPl against the stand-in job site
// (stubs/JobSite/jobsite.py on a free loopback port, named in files\scripts\JobSite.txt).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using EvtaTo;
using IXUTIL;
using NUnit.Framework;

/// <summary>
/// The view and the script player are Windows Forms and need an STA thread.
/// </summary>
[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
public class UploadTests
{
	/// <summary>
	/// site is the job-site process, setting is files\scripts\JobSite.txt, oldSetting its content
	/// restored in StopSite, baseUrl the prefix of every job URL the site serves, and cwd the
	/// working directory to restore.
	/// </summary>
	Process site;
	string setting, oldSetting, baseUrl, cwd;
	/// <summary>
	/// One HTDB for the fixture, used to clear and query the data table.
	/// </summary>
	HTDB db = new HTDB();

	[OneTimeSetUp]
	public void StartSite()
	{
		string dir = TestContext.CurrentContext.TestDirectory;
		string stub = Path.GetFullPath(Path.Combine(dir, "..", "..", "stubs", "JobSite"));
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		// jobsite.py gets the jobs file and the port as arguments.
		ProcessStartInfo si = new ProcessStartInfo("/usr/bin/python3", Path.Combine(stub, "jobsite.py") + " " + Path.Combine(stub, "jobs.json") + " " + port);
		si.UseShellExecute = false;
		si.RedirectStandardOutput = true;
		site = Process.Start(si);
		// Blocks until the site writes its first line of output, so the tests do not start before
		// it has printed.
		site.StandardOutput.ReadLine();
		baseUrl = "http://127.0.0.1:" + port + "/";
		setting = Path.Combine(dir, "files", "scripts", "JobSite.txt");
		oldSetting = File.ReadAllText(setting);
		// The scripts read the site's address from this file, so this run's port replaces its
		// content until StopSite writes it back.
		File.WriteAllText(setting, baseUrl);
		cwd = Directory.GetCurrentDirectory();
		// Scripts are looked up under files\scripts of the current directory, so the test
		// directory becomes current.
		Directory.SetCurrentDirectory(dir);
	}

	[OneTimeTearDown]
	public void StopSite()
	{
		Directory.SetCurrentDirectory(cwd);
		File.WriteAllText(setting, oldSetting);
		site.Kill();
		site.Dispose();
	}

	[SetUp]
	public void SetUp()
	{
		// Removes only jobs whose URL starts with this site's address, so each test starts without
		// the site's jobs and other rows stay.
		db.ExecSql("DELETE FROM data WHERE jurl LIKE @p0", baseUrl + "%");
		// JobsParams is static and shared by every ConfigView, so each test starts from the
		// defaults.
		ConfigView.JobsParams = new JobsUploadParams();
	}

	static T Ctl<T>(Control f, string name) where T : Control
	{
		// Find with true also searches nested controls, and [0] throws if no control has that
		// name.
		return (T)f.Controls.Find(name, true)[0];
	}

	/// <summary>A view searching VA for "NET" on the given sources.</summary>
	static ConfigView View(params string[] sources)
	{
		ConfigView v = new ConfigView();
		v.Show();
		CheckedListBox loc = Ctl<CheckedListBox>(v, "chbxListJobLocation");
		// IndexOf gives -1 for a text that is not in the list, and SetItemChecked then throws, so
		// a renamed item fails here.
		loc.SetItemChecked(loc.Items.IndexOf("VA - Virginia"), true);
		Ctl<TextBox>(v, "txtKeyword").Text = "NET";
		CheckedListBox src = Ctl<CheckedListBox>(v, "chbxListJobSource");
		foreach (string s in sources)
			src.SetItemChecked(src.Items.IndexOf(s), true);
		return v;
	}

	/// <summary>Starts the upload and pumps the view's messages until it ends (false after 30 s).</summary>
	static bool Run(ConfigView v, Action whileRunning)
	{
		bool ended = false;
		// The view calls OnUploadEndMethod when the run ends, which is what stops the loop below.
		v.OnUploadEndMethod = delegate { ended = true; };
		Ctl<Button>(v, "btnStartUpload").PerformClick();
		if (whileRunning != null)
			whileRunning();
		// 300 rounds of 100 ms give the 30 s; DoEvents lets the view's thread handle what the run
		// posts to it, including the end call.
		for (int i = 0; i < 300 && !ended; i++)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(100);
		}
		return ended;
	}

	string Jobs(string website)
	{
		// group_concat joins the titles with '|' in id order, which is save order;
		// Convert.ToString turns the NULL of an empty result into "".
		return Convert.ToString(db.ExecScalar("SELECT group_concat(jtitle, '|') FROM (SELECT jtitle FROM data WHERE website=@p0 AND jurl LIKE @p1 ORDER BY id)",
			website, baseUrl + "%"));
	}

	/// <summary>
	/// The five VA jobs with NET in the title, in the order the site lists them.
	/// </summary>
	const string VaNetJobs = "C# .NET Developer|Senior .NET Engineer|ASP.NET Web Developer|Database Analyst (.NET)|VB.NET Programmer";

	[Test]
	public void Start_TwoSources_SavesMatchingJobsOncePerSource()
	{
		using (ConfigView v = View("Monster", "FlipDog"))
		{
			// the run's pool thread leaves the status and the buttons to the view's thread
			bool offThread = false;
			// InvokeRequired is true when the event fires on a thread other than the view's.
			Ctl<Label>(v, "lblStatusBar").TextChanged += delegate { offThread |= v.InvokeRequired; };
			Ctl<Button>(v, "btnStartUpload").EnabledChanged += delegate { offThread |= v.InvokeRequired; };
			Assert.IsTrue(Run(v, null));
			Assert.IsFalse(offThread);
			Assert.AreEqual(VaNetJobs, Jobs("Monster"));
			Assert.AreEqual(VaNetJobs, Jobs("FlipDog"));
			// total:10 is five jobs from each of the two sources, all new in this run.
			StringAssert.StartsWith("End: FlipDog total:10 ", Ctl<Label>(v, "lblStatusBar").Text);

			// A second run finds the same URLs, which JobSave does not save again, so the table is
			// unchanged and the total is 0.
			Assert.IsTrue(Run(v, null));
			Assert.AreEqual(VaNetJobs, Jobs("Monster"));
			Assert.AreEqual(VaNetJobs, Jobs("FlipDog"));
			StringAssert.StartsWith("End: FlipDog total:0 ", Ctl<Label>(v, "lblStatusBar").Text);
		}
	}

	[Test]
	public void UpLoadMaxJobs_StopsTheSourceAtItsNumber()
	{
		using (ConfigView v = View("Monster", "Zz"))
		{
			// With the limit at 2, each source keeps its first two jobs in the site's order.
			Ctl<CheckBox>(v, "chbxUpLoadMax").Checked = true;
			Ctl<TextBox>(v, "txtMaxJobsNumber").Text = "2";
			Assert.IsTrue(Run(v, null));
			Assert.AreEqual("C# .NET Developer|Senior .NET Engineer", Jobs("Monster"));
			Assert.AreEqual("C# .NET Developer|Senior .NET Engineer", Jobs("Zz"));
		}
	}

	[Test]
	public void DeleteAllOldJobs_EmptiesTheDataTableFirst()
	{
		// Two rows under this site's address: a plain one that should go and one marked saved that
		// should stay.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		h["jtitle"] = "Old";
		h["jurl"] = baseUrl + "old";
		db.JobSave(h);
		h["jurl"] = baseUrl + "saved";
		h["saved"] = true;
		db.JobSave(h);
		using (ConfigView v = View("Monster"))
		{
			Ctl<CheckBox>(v, "chbxDeleteEvtaTo").Checked = true;
			Assert.IsTrue(Run(v, null));
		}
		// Include Saved is unchecked: the saved job stays
		Assert.AreEqual(6L, db.ExecScalar("SELECT count(*) FROM data"));
		// The six rows counted above are the kept saved job and the five Monster jobs; SQLite's
		// count returns a long, hence 6L and 1L.
		Assert.AreEqual(1L, db.ExecScalar("SELECT count(*) FROM data WHERE jurl=@p0", baseUrl + "saved"));
		Assert.AreEqual(VaNetJobs, Jobs("Monster"));
	}

	/// <summary>The script only ends when a page fails to load: Stop must make navigate fail
	/// and the player close its window when the script ends, 3 s later (not through the view's
	/// Close after 10 s); until the run has ended, Start stays off.</summary>
	[Test]
	public void Stop_EndsAScriptWaitingForPages()
	{
		string dir = Path.Combine(Path.GetTempPath(), "upl" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "files", "scripts"));
		// navigate keeps returning true while pages load, so the loop ends only when Stop makes it
		// fail; then the script busy-waits 3 s before ending.
		File.WriteAllText(Path.Combine(dir, "files", "scripts", "Zz2.js"), "while (pl.navigate(pl.baseUrl + 'Zz2/search?kw=x')) {}"
			+ " var t = Date.now(); while (Date.now() - t < 3000) {}");
		// The player finds Zz2.js under this folder's files\scripts; the finally block makes the
		// test directory current again.
		Directory.SetCurrentDirectory(dir);
		try
		{
			using (ConfigView v = View("Zz2"))
			{
				Stopwatch w = new Stopwatch();
				// Runs after Start is clicked: waits 1.5 s so the script is inside its loop, times
				// from the Stop click and checks that Start stays disabled.
				Assert.IsTrue(Run(v, delegate
				{
					System.Threading.Thread.Sleep(1500);
					w.Start();
					Ctl<Button>(v, "btnStopUpload").PerformClick();
					Assert.IsFalse(Ctl<Button>(v, "btnStartUpload").Enabled);
				}));
				// Under 8 s from Stop covers the script's 3 s wait and closing, below the 10 s of
				// the view's Close.
				Assert.Less(w.ElapsedMilliseconds, 8000);
				Assert.IsTrue(Ctl<Button>(v, "btnStartUpload").Enabled);
			}
		}
		finally
		{
			Directory.SetCurrentDirectory(TestContext.CurrentContext.TestDirectory);
			Directory.Delete(dir, true);
		}
	}

	[Test]
	public void Play_FailingScript_SetsPlayEndAndCloses()
	{
		IXHT.WebBrowsHostPl p = new IXHT.WebBrowsHostPl();
		p.Show(false);
		// nosuch is undefined, so the script throws after its first page, and the player must
		// still set PlayEnd and close.
		p.Play("pl.navigate(pl.baseUrl + 'Zz/search?kw=NET'); nosuch();");
		// Polls for up to 10 s, stopping early once both are true.
		for (int i = 0; i < 100 && !(p.PlayEnd && p.IsClosed()); i++)
			System.Threading.Thread.Sleep(100);
		Assert.IsTrue(p.PlayEnd);
		Assert.IsTrue(p.IsClosed());
	}
}
