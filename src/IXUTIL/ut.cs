// IXUTIL.ut: the maker's utility library - program paths, files, generated pages, the trace log
// and small string helpers that every part of the program uses.
using System;
using System.IO;
using System.Windows.Forms;

namespace IXUTIL
{
	public class ut
	{
		/// <summary>Trace levels: debug, browser (UI) events, info, error, middle, Error, Corb, page.</summary>
		public enum l { d, u, i, e, Mid, Error, Corb, page }

		static object lk = new object();
		static int tmpCnt = 0;

		/// <summary>The program's folder, without a trailing separator.</summary>
		public static string AppPath()
		{
			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
		}

		public static string FileNameFull(string rel)
		{
			return AppPath() + "\\" + rel;
		}

		/// <summary>A path with the code's backslashes turned into this system's separator.</summary>
		internal static string np(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}

		/// <summary>Reads a file relative to the current directory; "" (traced) when it cannot.</summary>
		public static string ReadFile(string rel)
		{
			return ReadFileFullPath(Path.Combine(Directory.GetCurrentDirectory(), np(rel)));
		}

		public static string ReadFileFullPath(string path)
		{
			try
			{
				return File.ReadAllText(np(path));
			}
			catch (Exception ex)
			{
				Trace("ReadFile:", ex.Message, l.e);
				return "";
			}
		}

		/// <summary>Writes text to a file, creating its folder when missing.</summary>
		public static void FileWrite(string text, string path)
		{
			path = np(path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		/// <summary>
		/// A new empty file in AppPath\dir named ~&lt;name&gt;&lt;n&gt;&lt;ext&gt; (files\~jv1.html);
		/// the ~ prefix marks it as a generated page that CleanFiles removes.
		/// </summary>
		public static string TmpFileName(string dir, string name)
		{
			string d = Path.Combine(AppPath(), np(dir));
			Directory.CreateDirectory(d);
			lock (lk)
			{
				string fn;
				do
				{
					fn = Path.Combine(d, "~" + Path.GetFileNameWithoutExtension(name) + (++tmpCnt) + Path.GetExtension(name));
				} while (File.Exists(fn));
				File.WriteAllText(fn, "");
				return fn;
			}
		}

		/// <summary>Removes the generated pages (files\~*) that earlier runs left behind.</summary>
		public static void CleanFiles()
		{
			try
			{
				string d = Path.Combine(AppPath(), "files");
				if (!Directory.Exists(d))
					return;
				foreach (string f in Directory.GetFiles(d, "~*"))
				{
					try { File.Delete(f); }
					catch (Exception) { }
				}
			}
			catch (Exception ex)
			{
				Trace("CleanFiles:", ex.Message, l.e);
			}
		}

		public static bool IsStrSet(string s)
		{
			return s != null && s.Trim().Length > 0;
		}

		/// <summary>The first len characters of s ("" for null).</summary>
		public static string CutLen(string s, int len)
		{
			if (s == null)
				return "";
			return s.Length > len ? s.Substring(0, len) : s;
		}

		/// <summary>The number in s, or 0 when s is not a number.</summary>
		public static int GetInt(string s)
		{
			int v;
			return int.TryParse((s ?? "").Trim(), out v) ? v : 0;
		}

		public static void Trace(string s)
		{
			Trace(s, l.d);
		}

		public static void Trace(string s, string s2)
		{
			Trace(s + " " + s2, l.d);
		}

		public static void Trace(string s, string s2, l lv)
		{
			Trace(s + " " + s2, lv);
		}

		/// <summary>Appends a line to etc\trace.log under the program's folder; never throws.</summary>
		public static void Trace(string s, l lv)
		{
			try
			{
				lock (lk)
				{
					string f = Path.Combine(AppPath(), "etc");
					Directory.CreateDirectory(f);
					f = Path.Combine(f, "trace.log");
					FileInfo fi = new FileInfo(f);
					if (fi.Exists && fi.Length > 1000000)
						fi.Delete();
					File.AppendAllText(f, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + lv + "] " + s + Environment.NewLine);
				}
			}
			catch (Exception) { }
		}

		public static void Trc(string s)
		{
			Trace(s, l.d);
		}

		/// <summary>Shows the text in a message box and traces it.</summary>
		public static void Alert(string s)
		{
			Trace(s, l.Error);
			MessageBox.Show(s, "EvtaTo");
		}
	}
}
