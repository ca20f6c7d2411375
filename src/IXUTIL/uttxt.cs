// IXUTIL.uttxt and TStr: text helpers (line breaks, the US states list) and the string buffer
// the HTML pages are built in.
using System;
using System.Text;

namespace IXUTIL
{
	public class uttxt
	{
		static string[] states = ("AL Alabama|AK Alaska|AZ Arizona|AR Arkansas|CA California|CO Colorado|CT Connecticut|"
			+ "DE Delaware|DC District of Columbia|FL Florida|GA Georgia|HI Hawaii|ID Idaho|IL Illinois|IN Indiana|IA Iowa|"
			+ "KS Kansas|KY Kentucky|LA Louisiana|ME Maine|MD Maryland|MA Massachusetts|MI Michigan|MN Minnesota|"
			+ "MS Mississippi|MO Missouri|MT Montana|NE Nebraska|NV Nevada|NH New Hampshire|NJ New Jersey|NM New Mexico|"
			+ "NY New York|NC North Carolina|ND North Dakota|OH Ohio|OK Oklahoma|OR Oregon|PA Pennsylvania|RI Rhode Island|"
			+ "SC South Carolina|SD South Dakota|TN Tennessee|TX Texas|UT Utah|VT Vermont|VA Virginia|WA Washington|"
			+ "WV West Virginia|WI Wisconsin|WY Wyoming").Split('|');

		/// <summary>Every line break (\r\n, \n or \r) becomes &lt;BR&gt;.</summary>
		public static string CleanNewLineBR(string s)
		{
			if (s == null)
				return "";
			return s.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "<BR>");
		}

		/// <summary>The list items the upload view shows: "VA - Virginia".</summary>
		public static string[] AllUSStates()
		{
			return Array.ConvertAll(states, st => st.Substring(0, 2) + " - " + st.Substring(3));
		}

		/// <summary>The entry ("VA Virginia") for a list item, an abbreviation or a full name; null if none.</summary>
		static string Find(string item)
		{
			string s = (item ?? "").Trim();
			if (s.Length > 5 && s.Substring(2, 3) == " - ")
				s = s.Substring(0, 2);
			foreach (string st in states)
				if (string.Equals(st.Substring(0, 2), s, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(st.Substring(3), s, StringComparison.OrdinalIgnoreCase))
					return st;
			return null;
		}

		/// <summary>"VA - Virginia" gives "VA"; "" for an empty or unknown item.</summary>
		public static string GetAbrevStatesName(string item)
		{
			string st = Find(item);
			return st == null ? "" : st.Substring(0, 2);
		}

		/// <summary>"VA - Virginia" gives "Virginia"; "" for an empty or unknown item.</summary>
		public static string GetFullStatesName(string item)
		{
			string st = Find(item);
			return st == null ? "" : st.Substring(3);
		}
	}

	/// <summary>A string buffer: add appends the texts, addnl appends them and a line break.</summary>
	public class TStr
	{
		StringBuilder sb = new StringBuilder();

		public static TStr New
		{
			get { return new TStr(); }
		}

		public void add(params string[] s)
		{
			foreach (string x in s)
				sb.Append(x);
		}

		public void addnl(params string[] s)
		{
			add(s);
			sb.Append("\r\n");
		}

		public static explicit operator string(TStr t)
		{
			return t.ToString();
		}

		public override string ToString()
		{
			return sb.ToString();
		}
	}
}
