// Tests of Send Resume (DialogSendResume.Send, the dialog's Send): a folder's jobs get the resume
// at their contact addresses through the local mail server (Debian's aiosmtpd, started on a free
// loopback port with its Maildir handler), and a missing sender or resume sends nothing.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvtaTo;
using IXUTIL;
using NUnit.Framework;

namespace EvtaToTests
{
	/// <summary>
	/// Each test gets a new database, a new temp folder and its own SMTP server process, so mail
	/// from one test never lands in another test's mailbox.
	/// </summary>
	[TestFixture]
	public class MailTests
	{
		/// <summary>
		/// smtpd is killed in TearDown, port is the loopback port it listens on, dir holds the
		/// resume file and the server's Maildir "box", and resume is the file to attach.
		/// </summary>
		Process smtpd;
		int port;
		string dir, resume;

		[SetUp]
		public void SetUp()
		{
			// Deleting the database file makes HTDB start empty, so the folder built by Folder
			// holds only its three jobs.
			File.Delete(HTDB.DbFile());
			dir = Path.Combine(Path.GetTempPath(), "mailtests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			resume = Path.Combine(dir, "resume.txt");
			File.WriteAllText(resume, "My resume");
			// Binding port 0 lets the OS choose a free port, and the listener is stopped at once
			// so that aiosmtpd can bind that port itself.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			smtpd = Process.Start(new ProcessStartInfo("/usr/bin/python3",
				"-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(dir, "box")) { UseShellExecute = false });
			// Tries a TCP connect every 200 ms until the server accepts one, and fails the test if
			// 30 s pass or the process exits first.
			for (DateTime end = DateTime.Now.AddSeconds(30); ; System.Threading.Thread.Sleep(200))
			{
				try { new TcpClient("127.0.0.1", port).Close(); break; }
				catch (SocketException) { Assert.That(DateTime.Now < end && !smtpd.HasExited, "aiosmtpd did not start"); }
			}
		}

		[TearDown]
		public void TearDown()
		{
			// Waits up to 5 s for the process to exit before the folder with its mailbox is
			// deleted.
			smtpd.Kill();
			smtpd.WaitForExit(5000);
			Directory.Delete(dir, true);
		}

		// A folder of three jobs, the first two with the given contact addresses.
		int Folder(string mail1, string mail2)
		{
			HTDB db = new HTDB();
			int sid = 0;
			db.SubsetID("Mail", ref sid);
			// The third job's empty address shows that a job without a contact address gets no
			// mail, so two mails are expected, not three.
			string[] mails = { mail1, mail2, "" };
			for (int i = 0; i < 3; i++)
			{
				Hashtable h = new Hashtable();
				h["jtitle"] = "Job" + i;
				h["jurl"] = "http://127.0.0.1/job" + i;
				h["contemail"] = mails[i];
				db.SubsetAddJob(sid, db.JobSave(h));
			}
			return sid;
		}

		string[] Mails()
		{
			// Each delivered message is one file in the Maildir's new folder, which may not exist
			// if nothing was delivered, hence the empty array.
			string box = Path.Combine(dir, "box", "new");
			return Directory.Exists(box) ? Directory.GetFiles(box).Select(File.ReadAllText).ToArray() : new string[0];
		}

		[Test]
		public void SendResume_MailsResumeToEachJobWithContactAddress()
		{
			int sid = Folder("a@jobs.test", "b@jobs.test");

			// Send returns null when it has sent; the next test checks that a refusal returns
			// non-null.
			Assert.IsNull(DialogSendResume.Send(sid, "me@home.test", "Resume", "Hello", resume, "127.0.0.1", port));

			string[] mails = Mails();
			Assert.AreEqual(2, mails.Length);
			// The attachment travels base64-encoded, so the test looks for the encoded form of "My
			// resume" and not the plain text.
			string b64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("My resume"));
			foreach (string to in new[] { "a@jobs.test", "b@jobs.test" })
			{
				// aiosmtpd's Mailbox handler adds an X-RcptTo header to each stored message, and
				// Single fails if either address got no mail or more than one.
				string m = mails.Single(x => x.Contains("X-RcptTo: " + to));
				StringAssert.Contains("From: me@home.test", m);
				StringAssert.Contains("filename=resume.txt", m);
				StringAssert.Contains(b64, m);
			}
		}

		[Test]
		public void SendResume_MissingSenderOrResume_SendsNothing()
		{
			int sid = Folder("a@jobs.test", "b@jobs.test");

			// A sender of one space counts as missing, and none.txt does not exist; both calls
			// return non-null and the mailbox stays empty.
			Assert.IsNotNull(DialogSendResume.Send(sid, " ", "Resume", "Hello", resume, "127.0.0.1", port));
			Assert.IsNotNull(DialogSendResume.Send(sid, "me@home.test", "Resume", "Hello", Path.Combine(dir, "none.txt"), "127.0.0.1", port));
			Assert.IsEmpty(Mails());
		}
	}
}
