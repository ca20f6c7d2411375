// Tests of IXUTIL's rules: the Jobs View query (filters, date range, sort, paging, total), the
// folder rules, the settings file's encoding and the state names. Each test starts from a new
// database (out/tests/etc/evtato.db).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvtaTo;
using IXUTIL;
using NUnit.Framework;

namespace EvtaToTests
{
	[TestFixture]
	public class UtilTests
	{
		/// <summary>
		/// Reopened in each SetUp on a database file deleted just before.
		/// </summary>
		HTDB db;

		[SetUp]
		public void SetUp()
		{
			File.Delete(HTDB.DbFile());
			db = new HTDB();
		}

		[TearDown]
		public void TearDown()
		{
			// Closes the connection so the next SetUp can delete the file.
			db.CloseConnection();
		}

		int Job(string title, string company, string location, int postedDaysAgo)
		{
			Hashtable h = new Hashtable();
			h["jtitle"] = title;
			h["company"] = company;
			h["location"] = location;
			// The URL comes from the title, so two jobs with the same title share one URL.
			h["jurl"] = "http://127.0.0.1/" + title;
			// postid holds the posting date; 1 gives yesterday.
			h["postid"] = DateTime.Today.AddDays(-postedDaysAgo);
			return db.JobSave(h);
		}

		List<string> Titles(JobsViewParams vp)
		{
			List<string> r = new List<string>();
			// GetAllDATA takes vp by ref and fills in TotalRecords, TotalPages and a corrected
			// CurPage, as the paging test checks.
			IDataReader dr = db.GetAllDATA(ref vp);
			while (dr.Read())
				r.Add(db.dbv(dr["jtitle"]));
			// Closes the connection after reading, before the next query.
			db.CloseConnection();
			return r;
		}

		[Test]
		public void JobsViewPage_ShowsFilteredJobsAndTotal()
		{
			Job("C# Developer", "Acme", "Richmond, VA", 0);
			Job("Java Developer", "Acme", "Reno, NV", 1);
			Job("C# Tester", "Beta", "Richmond, VA", 2);
			JobsViewParams vp = new JobsViewParams();
			// Filters match case-insensitively inside the text: c# matches both C# titles and
			// richmond their location, so Total is 2 and Java Developer is left out.
			vp.Filter1Val = "c#";
			vp.Filter3Val = "richmond";
			TStr buf = TStr.New;
			// The page is written into buf, with dates as MM/dd/yyyy.
			new HTMLLib(ut.TmpFileName("files", "jv.html")).LoadJobsViewPage(buf, ref vp);
			string page = (string)buf;
			StringAssert.Contains("Total:2<", page);
			StringAssert.Contains("C# Developer", page);
			StringAssert.Contains("C# Tester", page);
			StringAssert.DoesNotContain("Java Developer", page);
			StringAssert.Contains(DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), page);
		}

		[Test]
		public void Filters_EmptyValueOrUnknownFieldIsIgnored()
		{
			Job("A", "Acme", "x", 0);
			Job("B", "Beta", "x", 0);
			JobsViewParams vp = new JobsViewParams();
			// An empty value adds no condition, while ACM matches Acme only.
			vp.Filter1Val = "";
			vp.Filter2Val = "ACM";
			CollectionAssert.AreEquivalent(new[] { "A" }, Titles(vp));
			// A field name that is not a column drops that filter, so both jobs show.
			vp.Filter2Fld = "company' OR 1=1 --";
			CollectionAssert.AreEquivalent(new[] { "A", "B" }, Titles(vp));
			vp.Filter2Fld = "company";
			// The value is matched as text, quotes included, and no company contains it.
			vp.Filter2Val = "%' OR '1'='1";
			Assert.AreEqual(0, Titles(vp).Count);
		}

		[Test]
		public void DateFilter_LastNDaysOfChosenField()
		{
			Job("today", "c", "x", 0);
			Job("yesterday", "c", "x", 1);
			Job("lastweek", "c", "x", 6);
			Job("old", "c", "x", 40);
			JobsViewParams vp = new JobsViewParams();
			vp.FilterDateFld = "postid";
			// 1 keeps only today's job; 7 also keeps the jobs from 1 and 6 days ago but not the
			// one from 40; 0 sets no date limit.
			vp.FilterDateVal = "1";
			CollectionAssert.AreEquivalent(new[] { "today" }, Titles(vp));
			vp.FilterDateVal = "7";
			CollectionAssert.AreEquivalent(new[] { "today", "yesterday", "lastweek" }, Titles(vp));
			vp.FilterDateVal = "0";
			Assert.AreEqual(4, Titles(vp).Count);
			// insert_date is when the job was saved, today for all four.
			vp.FilterDateFld = "insert_date";
			vp.FilterDateVal = "1";
			Assert.AreEqual(4, Titles(vp).Count);
		}

		[Test]
		public void Sort_ByFieldAndDirection()
		{
			Job("b", "c", "x", 2);
			Job("c", "c", "x", 0);
			Job("a", "c", "x", 1);
			JobsViewParams vp = new JobsViewParams();
			vp.SortFld = "jtitle";
			vp.SortDesc = false;
			CollectionAssert.AreEqual(new[] { "a", "b", "c" }, Titles(vp));
			vp.SortFld = "postid";
			vp.SortDesc = true;
			// Newest postid first: c (today), a (1 day ago), b (2 days ago).
			CollectionAssert.AreEqual(new[] { "c", "a", "b" }, Titles(vp));
			// An unknown sort field still gives all three jobs.
			vp.SortFld = "jtitle; DROP TABLE data";
			Assert.AreEqual(3, Titles(vp).Count);
		}

		[Test]
		public void Paging_PageOfJobs_TotalAndClampedCurPage()
		{
			for (int i = 0; i < 7; i++)
				Job("j" + i, "c", "x", i);
			JobsViewParams vp = new JobsViewParams();
			vp.PageSize = 3;
			vp.SortFld = "jtitle";
			vp.SortDesc = false;
			// Pages count from 1: with 3 jobs a page, page 2 of j0 to j6 is j3 to j5, and 7 jobs
			// make 3 pages.
			vp.CurPage = 2;
			CollectionAssert.AreEqual(new[] { "j3", "j4", "j5" }, Titles(vp));
			Assert.AreEqual(7, vp.TotalRecords);
			Assert.AreEqual(3, vp.TotalPages);
			// Page 4 is past the end, so CurPage becomes 3 with only j6; page 0 becomes 1.
			vp.CurPage = 4;
			CollectionAssert.AreEqual(new[] { "j6" }, Titles(vp));
			Assert.AreEqual(3, vp.CurPage);
			vp.CurPage = 0;
			Titles(vp);
			Assert.AreEqual(1, vp.CurPage);
		}

		[Test]
		public void Folders_InboxShowsEveryJob_FolderShowsFiledJobs()
		{
			Job("a", "c", "x", 0);
			int b = Job("b", "c", "x", 0);
			int id = 0;
			Assert.IsTrue(db.SubsetID("Search1", ref id));
			// New folders get IDs from 100 up; adding b twice leaves one entry.
			Assert.AreEqual(100, id);
			db.SubsetAddJob(id, b);
			db.SubsetAddJob(id, b);
			JobsViewParams vp = new JobsViewParams();
			Assert.AreEqual(2, Titles(vp).Count);
			vp.SubsetID = id;
			CollectionAssert.AreEqual(new[] { "b" }, Titles(vp));
			// With the Inbox, ID 1, holding a and b and the folder already holding b, the copy
			// reports 1.
			Assert.AreEqual(1, db.SubsetCopy(1, id));
			int id2 = 0;
			db.SubsetID("Search2", ref id2);
			vp.PageSize = 1;
			// The search is the folder's two jobs, and both are added though PageSize is 1.
			Assert.AreEqual(2, db.SubsetAddSearch(vp, id2));
			db.SubsetClean(id);
			vp.SubsetID = id;
			Assert.AreEqual(0, Titles(vp).Count);
			// SubsetDeleteJobs deletes the folder's jobs from the data table, and both jobs are in
			// Search2, so none are left.
			db.SubsetDeleteJobs(id2);
			Assert.AreEqual(0, db.NrRec());
		}

		[Test]
		public void Folders_DuplicateNamesRefused_NewIdsFrom100()
		{
			int id = 0, id2 = 0, other = 0;
			db.SubsetID("Search1", ref id);
			// Names match after trimming and regardless of case: SubsetID returns false and sets
			// the existing folder's ID.
			Assert.IsFalse(db.SubsetID(" search1 ", ref other));
			Assert.AreEqual(id, other);
			Assert.IsTrue(db.SubsetID("Search2", ref id2));
			Assert.AreEqual(101, id2);
			// Renaming to a name in use returns a negative number; a rename that works returns the
			// ID.
			Assert.Less(db.SubsetEdit(id2, "Inbox"), 0);
			Assert.AreEqual(id2, db.SubsetEdit(id2, "Renamed"));
			DataView dv = db.SubsetList();
			// Inbox plus the two folders, with the Inbox first at ID 1.
			Assert.AreEqual(3, dv.Count);
			Assert.AreEqual(1, (int)dv[0]["ID"]);
			db.SubsetDelete(id);
			Assert.AreEqual(2, db.SubsetList().Count);
		}

		[Test]
		public void SubsetDlgSql_CountsJobsPerFolder()
		{
			int id = 0;
			db.SubsetID("F", ref id);
			db.SubsetAddJob(id, Job("a", "c", "x", 0));
			Job("b", "c", "x", 0);
			// Counts the entries of each folder of Type 1; a folder without entries gets a NULL Nr
			// from the outer join.
			DataView dv = db.getDataView("SELECT     a.ID, a.Name, a.moddate, b.Nr FROM       SUBSETS a LEFT OUTER JOIN"
				+ " (SELECT     sid AS sid, COUNT(*) AS Nr FROM       SUBSETREF GROUP BY  sid) b ON a.ID = b.sid"
				+ " WHERE (a.Type = 1) ORDER BY a.moddate");
			Assert.AreEqual(2, dv.Table.Rows.Count);
			// Picks the row of folder F, whichever position it has.
			DataRow f = dv.Table.Rows[(int)dv.Table.Rows[0][0] == id ? 0 : 1];
			Assert.AreEqual(1, Convert.ToInt32(f["Nr"]));
			Assert.IsInstanceOf<DateTime>(f["moddate"]);
		}

		[Test]
		public void JobSave_SameUrlIsNotSavedTwice()
		{
			// JobSave returns the new ID, 1, and 0 for a URL already saved, however the other
			// fields differ.
			Assert.AreEqual(1, Job("a", "c", "x", 0));
			Assert.AreEqual(0, Job("a", "d", "y", 0));
			Assert.AreEqual(1, db.NrRec());
		}

		[Test]
		public void Settings_EncodedFileRoundTrip()
		{
			AppParams p = new AppParams();
			// Non-ASCII and XML special characters must survive the encoded file, which does not
			// hold the text as written.
			p.r2 = "Ünïcode <&> text";
			p.ConfigSave();
			// ConfigFileName uses backslashes, which become slashes so the path opens on Mono.
			string raw = File.ReadAllText(AppParams.ConfigFileName().Replace('\\', '/'));
			StringAssert.DoesNotContain("Ünïcode", raw);
			Assert.AreEqual(p.r2, AppParams.ConfigLoad().r2);
			File.Delete(AppParams.ConfigFileName().Replace('\\', '/'));
		}

		[Test]
		public void UploadParams_SaveLoadAndDefaults()
		{
			string f = Path.Combine(ut.AppPath(), "etc", "up_test.xml");
			JobsUploadParams p = new JobsUploadParams();
			p.JobSources = new[] { "Site1", "Site2" };
			p.UploadSrcSubsetID = 100;
			p.Save(f);
			JobsUploadParams q = JobsUploadParams.Load(f);
			CollectionAssert.AreEqual(p.JobSources, q.JobSources);
			Assert.AreEqual(100, q.UploadSrcSubsetID);
			File.Delete(f);
			// Loading a missing file gives the defaults, keyword NET.
			Assert.AreEqual("NET", JobsUploadParams.Load(f).KeyWord);
		}

		[Test]
		public void StateNames_FromListItem()
		{
			// The West Virginia item also contains Virginia, hence the exclusion.
			string item = Array.Find(uttxt.AllUSStates(), s => s.Contains("Virginia") && !s.Contains("West"));
			Assert.AreEqual("VA", uttxt.GetAbrevStatesName(item));
			Assert.AreEqual("Virginia", uttxt.GetFullStatesName(item));
			Assert.AreEqual("", uttxt.GetAbrevStatesName(""));
		}

		[Test]
		public void CleanFiles_RemovesOnlyGeneratedPages()
		{
			string page = ut.TmpFileName("files", "jv.html");
			// Each call gives a new file name.
			Assert.AreNotEqual(page, ut.TmpFileName("files", "jv.html"));
			string keep = Path.Combine(ut.AppPath(), "files", "keep.html");
			File.WriteAllText(keep, "");
			// The generated page is removed and keep.html stays.
			ut.CleanFiles();
			Assert.IsFalse(File.Exists(page));
			Assert.IsTrue(File.Exists(keep));
			File.Delete(keep);
		}
	}
}
