// Tests of the upload view (ConfigView): settings sets (DialogAllSettings), the upload from a
// folder, Save Result to Subset with Clean, and the command line "AAJobs.exe /u name ...".
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using EvtaTo;
using IXUTIL;
using Mono.Data.Sqlite;
using NUnit.Framework;

/// <summary>
/// The views and dialogs are Windows Forms and need an STA thread.
/// </summary>
[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
public class UploadViewTests
{
	/// <summary>
	/// Eight hex characters of a new Guid, added to folder names, set names and job URLs so runs
	/// against the same database do not collide.
	/// </summary>
	string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
	HTDB db = new HTDB();
	/// <summary>
	/// Counts the jobs made by Job, so each URL is unique; JobSave skips a URL it already has.
	/// </summary>
	int jobs = 0;

	[TearDown]
	public void Reset()
	{
		// JobsParams is static, so a test's settings would otherwise carry into the next test.
		ConfigView.JobsParams = new JobsUploadParams();
	}

	T Ctl<T>(Control f, string name) where T : Control
	{
		return (T)f.Controls.Find(name, true)[0];
	}

	int Job(string title, string location)
	{
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		h["jtitle"] = title;
		h["location"] = location;
		h["jurl"] = "http://127.0.0.1/" + tag + "/" + (++jobs);
		return db.JobSave(h);
	}

	int Folder(string name, params int[] ids)
	{
		// SubsetID makes a folder of that name and sets id to its ID.
		int id = 0;
		db.SubsetID(name, ref id);
		foreach (int j in ids)
			db.SubsetAddJob(id, j);
		return id;
	}

	/// <summary>
	/// Opens the given database file, so it can also read the copy the command-line run works on;
	/// returns the folder's titles comma-joined in title order, or "" when it is empty.
	/// </summary>
	static string JobsIn(string dbFile, string folder)
	{
		using (SqliteConnection cn = new SqliteConnection("Data Source=" + dbFile))
		{
			cn.Open();
			SqliteCommand c = new SqliteCommand("SELECT group_concat(jtitle) FROM (SELECT d.jtitle FROM data d JOIN SUBSETREF r ON r.did=d.id "
				+ "JOIN SUBSETS s ON s.ID=r.sid WHERE s.Name=@n ORDER BY d.jtitle)", cn);
			c.Parameters.Add(new SqliteParameter("@n", folder));
			return Convert.ToString(c.ExecuteScalar());
		}
	}

	string JobsIn(string folder)
	{
		// The database the program uses, etc\evtato.db in the test directory.
		return JobsIn(Path.Combine(TestContext.CurrentContext.TestDirectory, "etc", "evtato.db"), folder);
	}

	static void WaitFor(Func<bool> done)
	{
		// Pumps messages for up to 30 s and returns either way, so callers assert the condition
		// afterwards.
		for (int i = 0; i < 300 && !done(); i++)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(100);
		}
	}

	static void Script(string dir, string source, string title)
	{
		Directory.CreateDirectory(Path.Combine(dir, "files", "scripts"));
		// A one-line script that saves a single Reston, VA job titled title, with a URL built from
		// the title.
		File.WriteAllText(Path.Combine(dir, "files", "scripts", source + ".js"),
			"pl.saveJob({jtitle: '" + title + "', location: 'Reston, VA', jurl: 'http://127.0.0.1/" + title + "'});");
	}

	[Test]
	public void SettingsSet_SavedThroughDialog_LoadsBackIntoView()
	{
		ConfigView.JobsParams = new JobsUploadParams();
		using (ConfigView v = new ConfigView())
		using (DialogAllSettings dlg = new DialogAllSettings())
		{
			v.Show();
			Ctl<TextBox>(v, "txtKeyword").Text = "Java";
			CheckedListBox loc = Ctl<CheckedListBox>(v, "chbxListJobLocation");
			loc.SetItemChecked(loc.Items.IndexOf("VA - Virginia"), true);
			// Item 1 of the source list is Monster, as the load check below expects.
			Ctl<CheckedListBox>(v, "chbxListJobSource").SetItemChecked(1, true);
			Ctl<CheckBox>(v, "chbxSaveToSubset").Checked = true;
			Ctl<TextBox>(v, "txtSubsetName").Text = "Res" + tag;
			dlg.Show();
			Ctl<TextBox>(dlg, "txtName").Text = "uv" + tag;
			// Save stores the view's current settings as a set under the typed name.
			Ctl<Button>(dlg, "btnSave").PerformClick();

			// Fresh params with only the state set: after LoadData the view shows the default
			// keyword NET and Texas, so the earlier form input is gone before the set is loaded
			// back.
			ConfigView.JobsParams = new JobsUploadParams();
			ConfigView.JobsParams.LocationState = "TX - Texas";
			v.LoadData();
			Assert.AreEqual("NET", Ctl<TextBox>(v, "txtKeyword").Text);
			Assert.AreEqual("TX - Texas", (string)loc.CheckedItems[0]);
			v.AllSettingsLoad("uv" + tag);
			Assert.AreEqual("Java", Ctl<TextBox>(v, "txtKeyword").Text);
			Assert.AreEqual(new object[] { "VA - Virginia" }, new System.Collections.ArrayList(loc.CheckedItems).ToArray());
			Assert.AreEqual(new object[] { "Monster" }, new System.Collections.ArrayList(Ctl<CheckedListBox>(v, "chbxListJobSource").CheckedItems).ToArray());
			Assert.IsTrue(Ctl<CheckBox>(v, "chbxSaveToSubset").Checked);
			Assert.AreEqual("Res" + tag, ConfigView.JobsParams.SubsetName);
		}
	}

	[Test]
	public void UploadFromSubset_FilesMatchingJobsAndEnds()
	{
		// Of the source folder's jobs only Java Dev matches java in VA; Java Other matches but is
		// not in that folder, and Clean removes Old from the result folder.
		int src = Folder("Src" + tag, Job("Java Dev", "Arlington, VA"), Job("Java Lead", "Austin, TX"), Job("Cook", "Richmond, VA"));
		Job("Java Other", "Reston, VA");
		Folder("Res" + tag, Job("Old", "Reston, VA"));
		JobsUploadParams p = new JobsUploadParams();
		p.KeyWord = "java";
		p.LocationState = "VA - Virginia";
		p.SubsetName = "Res" + tag;
		p.CleanSubset = true;
		p.UploadSrcSubsetID = src;
		// FileName gives the file of a named set, which AllSettingsLoad then reads by the same
		// name.
		p.Save(DialogAllSettings.FileName("uvB" + tag));
		using (ConfigView v = new ConfigView())
		{
			v.Show();
			bool ended = false;
			v.OnUploadEndMethod = delegate { ended = true; };
			v.AllSettingsLoad("uvB" + tag);
			v.UploadFromSubset();
			WaitFor(() => ended);
			Assert.IsTrue(ended);
			Assert.AreEqual("Java Dev", JobsIn("Res" + tag));
		}
	}

	[Test]
	public void SaveResultToSubset_WithClean_HoldsOnlyTheRunsJobs()
	{
		Folder("Run" + tag, Job("Old", "Reston, VA"));
		string dir = Path.Combine(Path.GetTempPath(), "uv" + tag);
		// The run plays files\scripts\Zz2.js under dir, which becomes the current directory below.
		Script(dir, "Zz2", "New" + tag);
		string cwd = Directory.GetCurrentDirectory();
		ConfigView.JobsParams = new JobsUploadParams();
		ConfigView.JobsParams.JobSources = new string[] { "Zz2" };
		ConfigView.JobsParams.SaveToSubset = true;
		ConfigView.JobsParams.SubsetName = "Run" + tag;
		ConfigView.JobsParams.CleanSubset = true;
		try
		{
			Directory.SetCurrentDirectory(dir);
			using (ConfigView v = new ConfigView())
			{
				v.Show();
				bool ended = false;
				v.OnUploadEndMethod = delegate { ended = true; };
				v.UpLoadStart();
				// CP_EXIST is true right after UpLoadStart and false once the run has ended.
				Assert.IsTrue(v.CP_EXIST);
				WaitFor(() => ended);
				Assert.IsTrue(ended);
				Assert.IsFalse(v.CP_EXIST);
			}
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
		// With Clean set, Old is removed and the folder holds only the job the script saved.
		Assert.AreEqual("New" + tag, JobsIn("Run" + tag));
	}

	[Test]
	public void CopyToSubset_IntoANewlyNamedFolder()
	{
		int src = Folder("CpSrc" + tag, Job("Java Dev", "Arlington, VA"));
		// A Windows Forms Timer ticks on this thread while CopyToSubset waits on its dialog; the
		// tick types a new folder name and clicks OK, stopping itself so it acts once.
		Timer t = new Timer();
		t.Tick += delegate
		{
			foreach (Form f in Application.OpenForms)
				if (f is DialogCopySubset)
				{
					t.Stop();
					Ctl<ComboBox>(f, "cmbSubset").Text = "CpDst" + tag;
					Ctl<Button>(f, "btnOK").PerformClick();
					return;
				}
		};
		t.Start();
		// True when the copy went through.
		Assert.IsTrue(DialogCopySubset.CopyToSubset(src, "CpSrc" + tag, null));
		Assert.AreEqual("Java Dev", JobsIn("CpDst" + tag));
	}

	[Test]
	public void CommandLine_RunsEachSetInTurnAndExits()
	{
		int src = Folder("CSrc" + tag, Job("Java Dev", "Arlington, VA"), Job("Cook", "Richmond, VA"));
		string dir = Path.Combine(Path.GetTempPath(), "uvc" + tag);
		// The command-line run works on its own copy of the program files, the database and the
		// sets under dir.
		Directory.CreateDirectory(Path.Combine(dir, "etc", "AllSettings"));
		foreach (string f in Directory.GetFiles(TestContext.CurrentContext.TestDirectory))
			if (f.EndsWith(".exe") || f.EndsWith(".dll") || f.EndsWith(".config"))
				File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		// The copied database already holds the CSrc folder made above.
		File.Copy(HTDB.DbFile(), Path.Combine(dir, "etc", "evtato.db"));
		Script(dir, "Zz", "Site" + tag);
		JobsUploadParams p = new JobsUploadParams();
		// Set site plays the Zz script and saves its job to CSite; set sub files the Java VA jobs
		// of CSrc into CRes.
		p.JobSources = new string[] { "Zz" };
		p.SaveToSubset = true;
		p.SubsetName = "CSite";
		p.Save(Path.Combine(dir, "etc", "AllSettings", "site.xml"));
		p = new JobsUploadParams();
		p.KeyWord = "Java";
		p.LocationState = "VA - Virginia";
		p.SubsetName = "CRes";
		p.UploadSrcSubsetID = src;
		p.Save(Path.Combine(dir, "etc", "AllSettings", "sub.xml"));

		// "/u site sub" runs both sets in turn and exits; MONO_IOMAP=all lets Mono match paths
		// regardless of case and of backslashes.
		ProcessStartInfo si = new ProcessStartInfo("mono", "AAJobs.exe /u site sub");
		si.WorkingDirectory = dir;
		si.UseShellExecute = false;
		si.EnvironmentVariables["MONO_IOMAP"] = "all";
		using (Process pr = Process.Start(si))
		{
			// A program still running after 60 s is killed and the test fails.
			bool exited = pr.WaitForExit(60000);
			if (!exited)
				pr.Kill();
			Assert.IsTrue(exited, "the program did not exit");
		}
		string dbFile = Path.Combine(dir, "etc", "evtato.db");
		Assert.AreEqual("Site" + tag, JobsIn(dbFile, "CSite"));
		Assert.AreEqual("Java Dev", JobsIn(dbFile, "CRes"));
		// The copy is deleted only after the checks pass.
		Directory.Delete(dir, true);
	}
}
