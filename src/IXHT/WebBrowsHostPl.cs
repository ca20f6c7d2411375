/*
 * IXHT.WebBrowsHostPl: the upload's script player. It hosts the web browser in a window that runs
 * on a thread of its own, and plays one job site's script (files\scripts\<source>.js) with Jint on
 * a worker thread. The script gets the search values and the object "pl": it navigates the browser
 * and waits for each page, reads the page's links and fields, and saves the jobs it finds into the
 * program's database. The job sites' base address is the setting files\scripts\JobSite.txt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using IXUTIL;

namespace IXHT
{
	/// <summary>
	/// One source's run: Show creates the browser window, Play runs the script; PlayEnd is set when
	/// the script ends or fails, when UploadedJobsMax jobs were saved, or by the caller (Stop).
	/// </summary>
	public class WebBrowsHostPl
	{
		public string JobLocationState, JobLocationStateFull, JobLocationCity, JobKeyWord, JobWebSite;
		public JobsUploadParams JobsParams = new JobsUploadParams();
		public volatile bool PlayEnd = false;
		/// <summary>Jobs saved by this player, and by all players since the caller reset it.</summary>
		public int UploadedJobsCurrent = 0;
		public static int UploadedJobsTotal = 0;
		/// <summary>The data ids of the jobs this player saved, in order (ints).</summary>
		public ArrayList SavedIDs = ArrayList.Synchronized(new ArrayList());

		/// <summary>How long the script waits for a page, in milliseconds.</summary>
		const int PageTimeout = 30000;

		Form wnd = null;
		AxSHDocVw.AxWebBrowser browser = null;
		Thread wndThread = null;
		ManualResetEvent pageDone = new ManualResetEvent(false);
		bool pageError = false;
		int startTime = 0, endTime = 0;

		/// <summary>
		/// The first call creates the window and its browser on a new STA thread (hidden unless
		/// visible); later calls show or hide it. JobsParams.IEVisible keeps the state.
		/// </summary>
		public void Show(bool visible)
		{
			JobsParams.IEVisible = visible;
			if (wndThread == null)
			{
				ManualResetEvent ready = new ManualResetEvent(false);
				wndThread = new Thread(delegate() { WndRun(ready); });
				wndThread.SetApartmentState(ApartmentState.STA);
				wndThread.IsBackground = true;
				wndThread.Start();
				ready.WaitOne();
			}
			else if (!IsClosed())
			{
				wnd.BeginInvoke(new MethodInvoker(delegate { wnd.Visible = JobsParams.IEVisible; }));
			}
		}

		/// <summary>The window thread: builds the window, then runs its message loop until it closes.</summary>
		void WndRun(ManualResetEvent ready)
		{
			wnd = new Form();
			wnd.Text = "Upload: " + JobWebSite;
			wnd.Size = new System.Drawing.Size(800, 600);
			browser = new AxSHDocVw.AxWebBrowser();
			((ISupportInitialize)browser).BeginInit();
			browser.Dock = DockStyle.Fill;
			wnd.Controls.Add(browser);
			((ISupportInitialize)browser).EndInit();
			browser.DocumentComplete += delegate { pageDone.Set(); };
			browser.NavigateError += delegate { pageError = true; pageDone.Set(); };
			IntPtr h = wnd.Handle;
			h = browser.Handle;
			ready.Set();
			// Run(wnd) shows the window and ends with it (Mono's loop without a form does not end
			// on a second thread); the queued call then gives it the wanted visibility.
			wnd.BeginInvoke(new MethodInvoker(delegate { wnd.Visible = JobsParams.IEVisible; }));
			Application.Run(wnd);
		}

		/// <summary>
		/// Starts the script on a worker thread and returns at once. When the script returns or
		/// throws, PlayEnd is set and the window is closed.
		/// </summary>
		public void Play(string script)
		{
			startTime = Environment.TickCount;
			endTime = 0;
			Thread t = new Thread(delegate() { Run(script); });
			t.IsBackground = true;
			t.Start();
		}

		void Run(string script)
		{
			try
			{
				Jint.Engine engine = new Jint.Engine();
				engine.SetValue("pl", new Script(this));
				engine.Execute(script);
			}
			catch (Exception e)
			{
				ut.Trace("WebBrowsHostPl.Play " + JobWebSite + ":", e.Message, ut.l.e);
			}
			endTime = Environment.TickCount;
			PlayEnd = true;
			Close();
		}

		/// <summary>Milliseconds from Play to the script's end, or to now while it runs.</summary>
		public int RunningTime()
		{
			return (endTime != 0 ? endTime : Environment.TickCount) - startTime;
		}

		public bool IsClosed()
		{
			return wndThread == null || !wndThread.IsAlive;
		}

		public void Close()
		{
			if (!IsClosed() && wnd.IsHandleCreated)
			{
				wnd.BeginInvoke(new MethodInvoker(wnd.Close));
			}
		}

		/// <summary>Runs SQL on the program's database.</summary>
		public static void DBExec(string sql)
		{
			HTDB db = new HTDB();
			db.ExecSql(sql);
			db.CloseConnection();
		}

		/// <summary>Saves one job (website = JobWebSite); counts it and stops at UploadedJobsMax.</summary>
		bool SaveJob(Hashtable fields)
		{
			fields["website"] = JobWebSite;
			HTDB db = new HTDB();
			int id = db.JobSave(fields);
			db.CloseConnection();
			if (id == 0)
			{
				return false;
			}
			SavedIDs.Add(id);
			Interlocked.Increment(ref UploadedJobsTotal);
			if (Interlocked.Increment(ref UploadedJobsCurrent) >= JobsParams.UploadedJobsMax && JobsParams.UploadedJobsMax > 0)
			{
				PlayEnd = true;
			}
			return true;
		}

		/// <summary>
		/// The object a script sees as "pl": the search values, the site's base address and the
		/// calls that drive the browser (marshalled to the window's thread) and save jobs.
		/// </summary>
		public class Script
		{
			WebBrowsHostPl p;
			public string keyword, state, stateFull, city, site, baseUrl;

			public Script(WebBrowsHostPl pl)
			{
				p = pl;
				keyword = p.JobKeyWord;
				state = p.JobLocationState;
				stateFull = p.JobLocationStateFull;
				city = p.JobLocationCity;
				site = p.JobWebSite;
				baseUrl = ut.ReadFileFullPath(ut.FileNameFull(@"files\scripts\JobSite.txt")).Trim();
			}

			/// <summary>Loads url and waits for the page: true when it loaded, false on an error,
			/// a timeout or a stop.</summary>
			public bool navigate(string url)
			{
				p.wnd.Invoke(new MethodInvoker(delegate
				{
					p.pageDone.Reset();
					p.pageError = false;
					object flags = null, target = null, post = null, headers = null;
					p.browser.Navigate(url, ref flags, ref target, ref post, ref headers);
				}));
				for (int i = 0; i < PageTimeout / 100 && !p.PlayEnd; i++)
				{
					if (p.pageDone.WaitOne(100))
					{
						return !p.pageError;
					}
				}
				return false;
			}

			/// <summary>The href of each link (A element) of the page whose class is className.</summary>
			public string[] links(string className)
			{
				return (string[])p.wnd.Invoke(new Func<string[]>(delegate
				{
					List<string> rv = new List<string>();
					foreach (mshtml.IHTMLElement el in ((mshtml.IHTMLDocument3)p.browser.Document).getElementsByTagName("A"))
					{
						if (el.className == className)
						{
							rv.Add((string)el.getAttribute("href", 0));
						}
					}
					return rv.ToArray();
				}));
			}

			/// <summary>The text of the page's element with that id, "" when there is none.</summary>
			public string text(string id)
			{
				return (string)p.wnd.Invoke(new Func<string>(delegate
				{
					mshtml.IHTMLElement el = ((mshtml.IHTMLDocument3)p.browser.Document).getElementById(id);
					return el == null ? "" : el.innerText;
				}));
			}

			/// <summary>Saves a job given as {jtitle: ..., company: ..., jurl: ...}; false when a job
			/// from the same jurl is saved already, or the run has stopped.</summary>
			public bool saveJob(object job)
			{
				if (p.PlayEnd)
				{
					return false;
				}
				Hashtable fields = new Hashtable();
				foreach (KeyValuePair<string, object> kv in (IDictionary<string, object>)job)
				{
					fields[kv.Key] = Convert.ToString(kv.Value);
				}
				return p.SaveJob(fields);
			}

			/// <summary>True once the run is to end: stopped, or UploadedJobsMax reached.</summary>
			public bool stopped()
			{
				return p.PlayEnd;
			}

			public void trace(string text)
			{
				ut.Trace(p.JobWebSite, text, ut.l.i);
			}
		}
	}
}
