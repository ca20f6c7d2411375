// IXUTIL.HTDB: the program's job database, SQLite (Mono.Data.Sqlite) in etc\evtato.db, created on
// first use from the embedded schema.sql. Tables: data (the jobs), SUBSETS (the folders; folder 1,
// the Inbox, shows every job; new folders get IDs from 100 up) and SUBSETREF (sid, did: the jobs
// filed in a folder). Values go in as parameters @p0, @p1, ...; a column name goes into SQL text
// only when it is one of the names the Jobs View page offers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace IXUTIL
{
	public class HTDB
	{
		const string DtFmt = "yyyy-MM-dd HH:mm:ss";
		static readonly string[] FltFlds = { "jtitle", "company", "location", "website", "description", "contemail" };
		static readonly string[] SortFlds = { "jtitle", "company", "location", "website", "postid", "insert_date" };
		static readonly string[] DateFlds = { "postid", "insert_date" };
		static readonly string[] DataFlds = { "jtitle", "company", "location", "website", "postid", "insert_date",
			"jobid", "status", "industry", "refcode", "salary", "qualifications", "education", "contactinfo",
			"contemail", "contemail2", "jurl", "description", "memo", "saved" };

		SqliteConnection cn = null;

		public static string DbFile()
		{
			return ut.np(ut.FileNameFull(@"etc\evtato.db"));
		}

		/// <summary>The open connection; creates the database from schema.sql when the file is missing.</summary>
		SqliteConnection Conn()
		{
			if (cn != null)
				return cn;
			string f = DbFile();
			bool isNew = !File.Exists(f) || new FileInfo(f).Length == 0;
			Directory.CreateDirectory(Path.GetDirectoryName(f));
			cn = new SqliteConnection("Data Source=" + f);
			cn.Open();
			if (isNew)
			{
				using (StreamReader r = new StreamReader(typeof(HTDB).Assembly.GetManifestResourceStream("IXUTIL.schema.sql")))
				using (SqliteCommand c = new SqliteCommand(r.ReadToEnd(), cn))
					c.ExecuteNonQuery();
			}
			return cn;
		}

		SqliteCommand Cmd(string sql, object[] args)
		{
			SqliteCommand c = new SqliteCommand(sql, Conn());
			for (int i = 0; i < args.Length; i++)
				c.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
			return c;
		}

		/// <summary>Runs f on the connection; closes it afterwards unless it was already open.</summary>
		T Run<T>(Func<T> f)
		{
			bool own = cn == null;
			try { return f(); }
			finally { if (own) CloseConnection(); }
		}

		public int ExecSql(string sql, params object[] args)
		{
			return Run(() => { using (SqliteCommand c = Cmd(sql, args)) return c.ExecuteNonQuery(); });
		}

		public object ExecScalar(string sql, params object[] args)
		{
			return Run(() => { using (SqliteCommand c = Cmd(sql, args)) return c.ExecuteScalar(); });
		}

		public DataTable GetTable(string sql, params object[] args)
		{
			return Run(() =>
			{
				DataTable t = new DataTable();
				using (SqliteCommand c = Cmd(sql, args))
				using (SqliteDataAdapter da = new SqliteDataAdapter(c))
					da.Fill(t);
				return t;
			});
		}

		public DataView getDataView(string sql)
		{
			return new DataView(GetTable(sql));
		}

		/// <summary>Closes the connection and with it a reader that GetAllDATA or GetDetails returned.</summary>
		public void CloseConnection()
		{
			if (cn != null)
				cn.Dispose();
			cn = null;
		}

		static string P(List<object> a, object v)
		{
			a.Add(v);
			return "@p" + (a.Count - 1);
		}

		static string Now()
		{
			return DateTime.Now.ToString(DtFmt, CultureInfo.InvariantCulture);
		}

		/// <summary>A search of every job in folder id: no filter, any time.</summary>
		static JobsViewParams Folder(int id)
		{
			JobsViewParams vp = new JobsViewParams();
			vp.SubsetID = id;
			return vp;
		}

		/// <summary>The WHERE clause for vp's folder, field filters and date range (every page).</summary>
		static string Where(JobsViewParams vp, List<object> a)
		{
			string w = " WHERE 1=1";
			if (vp.SubsetID != 1)
				w += " AND id IN (SELECT did FROM SUBSETREF WHERE sid=" + P(a, vp.SubsetID) + ")";
			string[] f = { vp.Filter1Fld, vp.Filter1Val, vp.Filter2Fld, vp.Filter2Val, vp.Filter3Fld, vp.Filter3Val };
			for (int i = 0; i < f.Length; i += 2)
				if (ut.IsStrSet(f[i + 1]) && Array.IndexOf(FltFlds, f[i]) >= 0)
					w += " AND " + f[i] + " LIKE '%' || " + P(a, f[i + 1]) + " || '%'";
			int days = ut.GetInt(vp.FilterDateVal);
			if (days > 0 && Array.IndexOf(DateFlds, vp.FilterDateFld) >= 0)
				w += " AND " + vp.FilterDateFld + " >= "
					+ P(a, DateTime.Today.AddDays(1 - days).ToString(DtFmt, CultureInfo.InvariantCulture));
			return w;
		}

		/// <summary>
		/// The current page of the folder's jobs after the filters and the sort. Sets TotalRecords
		/// and TotalPages and clamps CurPage into 1..TotalPages. The reader stays open until
		/// CloseConnection.
		/// </summary>
		public IDataReader GetAllDATA(ref JobsViewParams vp)
		{
			List<object> a = new List<object>();
			string w = Where(vp, a);
			vp.TotalRecords = Convert.ToInt32(ExecScalar("SELECT COUNT(*) FROM data" + w, a.ToArray()));
			vp.TotalPages = (vp.TotalRecords + vp.PageSize - 1) / vp.PageSize;
			vp.CurPage = Math.Max(1, Math.Min(vp.CurPage, vp.TotalPages));
			string ord = Array.IndexOf(SortFlds, vp.SortFld) >= 0 ? vp.SortFld : "insert_date";
			string dir = vp.SortDesc ? " DESC" : "";
			string sql = "SELECT * FROM data" + w + " ORDER BY " + ord + dir + ", id" + dir
				+ " LIMIT " + P(a, vp.PageSize) + " OFFSET " + P(a, (vp.CurPage - 1) * vp.PageSize);
			return Cmd(sql, a.ToArray()).ExecuteReader();
		}

		public IDataReader GetDetails(string id)
		{
			return Cmd("SELECT * FROM data WHERE id=@p0", new object[] { ut.GetInt(id) }).ExecuteReader();
		}

		/// <summary>The value as text; "" for null.</summary>
		public string dbv(object o)
		{
			return o == null || o == DBNull.Value ? "" : Convert.ToString(o, CultureInfo.InvariantCulture);
		}

		public int dbvInt(IDataReader dr, string f)
		{
			object o = dr[f];
			return o == DBNull.Value ? 0 : Convert.ToInt32(o);
		}

		public bool dbvBool(IDataReader dr, string f)
		{
			return dbvInt(dr, f) != 0;
		}

		/// <summary>The date as MM/dd/yyyy; "" for null.</summary>
		public string dbvDateFrmt(IDataReader dr, string f)
		{
			object o = dr[f];
			if (o == DBNull.Value)
				return "";
			return Convert.ToDateTime(o, CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>The folders (ID, Name) of type 1, the Inbox first.</summary>
		public DataView SubsetList()
		{
			return getDataView("SELECT ID, Name FROM SUBSETS WHERE Type = 1 ORDER BY ID");
		}

		/// <summary>The number of jobs.</summary>
		public int NrRec()
		{
			return Convert.ToInt32(ExecScalar("SELECT COUNT(*) FROM data"));
		}

		void Touch(int id)
		{
			ExecSql("UPDATE SUBSETS SET moddate=@p0 WHERE ID=@p1", Now(), id);
		}

		/// <summary>Empties the folder (its jobs stay in the Inbox).</summary>
		public void SubsetClean(int id)
		{
			ExecSql("DELETE FROM SUBSETREF WHERE sid=@p0", id);
			Touch(id);
		}

		public void SubsetDelete(int id)
		{
			ExecSql("DELETE FROM SUBSETREF WHERE sid=@p0; DELETE FROM SUBSETS WHERE ID=@p0", id);
		}

		/// <summary>Deletes the folder's jobs (every job for the Inbox) from every folder.</summary>
		public void SubsetDeleteJobs(int id)
		{
			List<object> a = new List<object>();
			ExecSql("DELETE FROM data" + Where(Folder(id), a) + "; DELETE FROM SUBSETREF WHERE did NOT IN (SELECT id FROM data)", a.ToArray());
			Touch(id);
		}

		int NameID(string name)
		{
			object o = ExecScalar("SELECT ID FROM SUBSETS WHERE lower(trim(Name))=lower(trim(@p0))", name);
			return o == null ? 0 : Convert.ToInt32(o);
		}

		/// <summary>Renames the folder; returns its id, or -1 when another folder has that name.</summary>
		public int SubsetEdit(int id, string name)
		{
			int other = NameID(name);
			if (other != 0 && other != id)
				return -1;
			ExecSql("UPDATE SUBSETS SET Name=@p0, moddate=@p1 WHERE ID=@p2", name.Trim(), Now(), id);
			return id;
		}

		/// <summary>
		/// Creates a folder (type 1, IDs from 100 up) and sets id to it; false, with id set to the
		/// existing folder, when the name is taken.
		/// </summary>
		public bool SubsetID(string name, ref int id)
		{
			int old = NameID(name);
			if (old != 0)
			{
				id = old;
				return false;
			}
			id = Convert.ToInt32(ExecScalar("SELECT MAX(MAX(ID), 99) + 1 FROM SUBSETS"));
			ExecSql("INSERT INTO SUBSETS (ID, Name, Type, moddate) VALUES (@p0, @p1, 1, @p2)", id, name.Trim(), Now());
			return true;
		}

		/// <summary>Files the jobs the select (column id) returns into folder toId; the count added.</summary>
		int AddRefs(int toId, string select, List<object> a)
		{
			int n = ExecSql("INSERT OR IGNORE INTO SUBSETREF (sid, did) SELECT " + P(a, toId) + ", id FROM (" + select + ")", a.ToArray());
			Touch(toId);
			return n;
		}

		public int SubsetCopy(int fromId, int toId)
		{
			List<object> a = new List<object>();
			return AddRefs(toId, "SELECT id FROM data" + Where(Folder(fromId), a), a);
		}

		public int SubsetAddSearch(JobsViewParams vp, int toId)
		{
			List<object> a = new List<object>();
			return AddRefs(toId, "SELECT id FROM data" + Where(vp, a), a);
		}

		/// <summary>
		/// Files into toId the jobs of fromId (every job for 1) whose title or description holds
		/// keyword and whose location holds the state (its name or abbreviation) and the city.
		/// </summary>
		public int SubsetAddMatching(int fromId, int toId, string keyword, string state, string city)
		{
			JobsViewParams vp = Folder(fromId);
			vp.Filter1Fld = "location";
			vp.Filter1Val = city;
			List<object> a = new List<object>();
			string w = Where(vp, a);
			if (ut.IsStrSet(keyword))
			{
				string p = P(a, keyword);
				w += " AND (jtitle LIKE '%' || " + p + " || '%' OR description LIKE '%' || " + p + " || '%')";
			}
			if (ut.IsStrSet(state))
				w += " AND (location LIKE '%' || " + P(a, uttxt.GetFullStatesName(state)) + " || '%' OR location GLOB '*' || "
					+ P(a, uttxt.GetAbrevStatesName(state)) + " || '*')";
			return AddRefs(toId, "SELECT id FROM data" + w, a);
		}

		/// <summary>
		/// Inserts a job from its data columns by name (others are ignored; insert_date = now);
		/// returns its id, or 0 when a job with the same jurl exists.
		/// </summary>
		public int JobSave(IDictionary fields)
		{
			return Run(() =>
			{
				Conn();
				List<object> a = new List<object>();
				string cols = "id", vals = "@p0";
				a.Add(0);
				foreach (DictionaryEntry e in fields)
				{
					string k = Array.Find(DataFlds, x => string.Equals(x, Convert.ToString(e.Key), StringComparison.OrdinalIgnoreCase));
					if (k == null || k == "insert_date")
						continue;
					object v = e.Value;
					if (k == "jurl" && ut.IsStrSet(v as string) && ExecScalar("SELECT id FROM data WHERE jurl=@p0", v) != null)
						return 0;
					if (k == "postid")
					{
						DateTime d;
						v = v is DateTime ? (DateTime)v : DateTime.TryParse(Convert.ToString(v), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (object)null;
						v = v == null ? null : ((DateTime)v).ToString(DtFmt, CultureInfo.InvariantCulture);
					}
					if (v is bool)
						v = (bool)v ? 1 : 0;
					cols += ", " + k;
					vals += ", " + P(a, v);
				}
				a[0] = Convert.ToInt32(ExecScalar("SELECT IFNULL(MAX(id), 0) + 1 FROM data"));
				ExecSql("INSERT INTO data (" + cols + ", insert_date) VALUES (" + vals + ", " + P(a, Now()) + ")", a.ToArray());
				return (int)a[0];
			});
		}

		/// <summary>Files job did into folder sid (once) and updates the folder's moddate.</summary>
		public void SubsetAddJob(int sid, int did)
		{
			ExecSql("INSERT OR IGNORE INTO SUBSETREF (sid, did) VALUES (@p0, @p1)", sid, did);
			Touch(sid);
		}
	}
}
