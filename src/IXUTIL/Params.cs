// IXUTIL parameter classes: the Jobs View's state (JobsViewParams), one job's details
// (JDATA_DETAIL), the upload settings stored as XML (JobsUploadParams), the settings file's
// encoding (CoCrypto) and the start-up self-test (ixparams2).
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace IXUTIL
{
	/// <summary>Folder, paging, sort and filter state of one Jobs View page.</summary>
	public class JobsViewParams
	{
		public int SubsetID = 1;
		public int CurPage = 1;
		public int PageSize = 20;
		public int TotalRecords;
		public int TotalPages;
		public string SortFld = "insert_date";
		public bool SortDesc = true;
		public string Filter1Fld = "jtitle", Filter1Val = "";
		public string Filter2Fld = "company", Filter2Val = "";
		public string Filter3Fld = "location", Filter3Val = "";
		/// <summary>postid or insert_date; FilterDateVal "0" is any time, "N" the last N days.</summary>
		public string FilterDateFld = "insert_date";
		public string FilterDateVal = "0";
	}

	public class JDATA_DETAIL
	{
		public int id;
		public string jtitle, contemail, memo;
		public bool saved;
	}

	/// <summary>Every option of the upload view, stored as XML in etc\UploadParams.</summary>
	public class JobsUploadParams
	{
		public string KeyWord = "NET";
		public string LocationState = "";
		public string LocationCity = "";
		public string[] JobSources = new string[0];
		public bool UploadMax;
		public int UploadedJobsMax;
		public bool DeleteOldJobs;
		public bool DeleteInclSaved;
		public bool IEVisible;
		public bool SaveToSubset;
		public string SubsetName = "Search1";
		public bool CleanSubset;
		/// <summary>0: upload from the job sites; else the folder the upload reads from.</summary>
		public int UploadSrcSubsetID;

		static string DefPath()
		{
			return ut.FileNameFull(@"etc\UploadParams");
		}

		public static JobsUploadParams Load()
		{
			return Load(DefPath());
		}

		/// <summary>The settings in the file; defaults when it is missing or unreadable.</summary>
		public static JobsUploadParams Load(string path)
		{
			try
			{
				if (File.Exists(ut.np(path)))
					return FromXml(File.ReadAllText(ut.np(path)));
			}
			catch (Exception ex)
			{
				ut.Trace("JobsUploadParams.Load:", ex.Message, ut.l.e);
			}
			return new JobsUploadParams();
		}

		public void Save()
		{
			Save(DefPath());
		}

		public void Save(string path)
		{
			ut.FileWrite(ToXml(), path);
		}

		internal string ToXml()
		{
			StringWriter w = new StringWriter();
			new XmlSerializer(typeof(JobsUploadParams)).Serialize(w, this);
			return w.ToString();
		}

		internal static JobsUploadParams FromXml(string xml)
		{
			return (JobsUploadParams)new XmlSerializer(typeof(JobsUploadParams)).Deserialize(new StringReader(xml));
		}
	}

	/// <summary>
	/// The settings file's encoding: UTF-8 bytes XOR-ed with a fixed key stream, then Base64.
	/// Do(Do(text, true), false) gives the text back.
	/// </summary>
	public class CoCrypto
	{
		static readonly byte[] key = Encoding.ASCII.GetBytes("EvtaTo.IXUTIL.CoCrypto");

		static byte[] Xor(byte[] b)
		{
			for (int i = 0; i < b.Length; i++)
				b[i] ^= (byte)(key[i % key.Length] + i);
			return b;
		}

		public string Do(string text, bool encrypt)
		{
			if (encrypt)
				return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text.Trim())));
		}
	}

	public class ixparams2
	{
		/// <summary>
		/// Start-up self-test: an upload settings XML round trip and a CoCrypto round trip; the
		/// result is traced, nothing is thrown.
		/// </summary>
		public static void Test()
		{
			try
			{
				JobsUploadParams p = new JobsUploadParams();
				p.KeyWord = "C# .NET <&>";
				p.JobSources = new string[] { "a", "b" };
				p.UploadSrcSubsetID = 100;
				JobsUploadParams q = JobsUploadParams.FromXml(p.ToXml());
				CoCrypto c = new CoCrypto();
				string x = q.ToXml();
				bool ok = q.KeyWord == p.KeyWord && q.JobSources.Length == 2 && q.UploadSrcSubsetID == 100
					&& c.Do(c.Do(x, true), false) == x;
				ut.Trace("ixparams2.Test:", ok ? "OK" : "FAILED", ok ? ut.l.i : ut.l.Error);
			}
			catch (Exception ex)
			{
				ut.Trace("ixparams2.Test: FAILED", ex.ToString(), ut.l.Error);
			}
		}
	}
}
