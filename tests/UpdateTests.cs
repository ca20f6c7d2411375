// Tests of the update check: the program's client (EvtaTo.localhost.UpdateSrv) asks the local
// stand-in service (stubs/UpdateSrv, started on a free loopback port) at the address the shipped
// etc\settings gives AppParams.r1, and gets the answers of the service's update.xml.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using EvtaTo;
using EvtaTo.localhost;
using NUnit.Framework;

namespace EvtaToTests
{
	[TestFixture]
	public class UpdateTests
	{
		Process host;
		XmlElement upd;
		UpdateSrv srv;

		[OneTimeSetUp]
		public void Start()
		{
			string dir = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "stubs", "UpdateSrv"));
			string exe = Path.Combine(dir, "bin", "UpdateHost.exe");
			Assert.That(File.Exists(exe), "not built: " + exe);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(dir, "update.xml"));
			upd = doc.DocumentElement;

			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false });

			// The program's address, on the port of this run's service.
			string r1 = AppParams.ConfigLoad().r1;
			Assert.AreEqual("http://localhost:8091/UpdateSrv.asmx", r1);
			srv = new UpdateSrv();
			srv.Url = new UriBuilder(r1) { Port = port }.Uri.ToString();
			srv.Timeout = 60000;
			for (DateTime end = DateTime.Now.AddSeconds(60); ; System.Threading.Thread.Sleep(300))
			{
				try { new WebClient().DownloadString(srv.Url + "?WSDL"); break; }
				catch (WebException) { Assert.That(DateTime.Now < end && !host.HasExited, "the update service did not start"); }
			}
		}

		[OneTimeTearDown]
		public void Stop()
		{
			if (host != null)
				host.Kill();
		}

		[Test]
		public void CheckForUpdate_NewerForOlderClientOnly()
		{
			string url;
			Assert.IsTrue(srv.CheckForUpdate("1.0.0.0", out url));
			Assert.AreEqual(upd["DownloadUrl"].InnerText, url);
			Assert.IsFalse(srv.CheckForUpdate(upd["LatestVersion"].InnerText, out url));
		}

		[Test]
		public void PingUpdate_ReturnsCommandAddressAndPath()
		{
			string url, path;
			Assert.AreEqual(upd["Command"].InnerText, srv.PingUpdate(new AppParams().AppVersionFull, "", "", out url, out path));
			Assert.AreEqual(upd["Address"].InnerText, url);
			Assert.AreEqual(upd["Path"].InnerText, path);
		}
	}
}
