/*
 * STAND-IN web server for the vendor's update service: serves the ASP.NET application in the folder
 * above bin/ (UpdateSrv.asmx) on http://127.0.0.1:PORT/ through System.Web and an HttpListener,
 * in xsp4's place (Debian's xsp4 4.2 does not start under Mono 6.8).
 * Usage: mono stubs/UpdateSrv/bin/UpdateHost.exe [port]   (default 8091)
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

public class UpdateHost : MarshalByRefObject
{
	static void Main(string[] args)
	{
		string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(UpdateHost).Assembly.Location));
		UpdateHost host = (UpdateHost)ApplicationHost.CreateApplicationHost(typeof(UpdateHost), "/", root);
		host.Run(args.Length > 0 ? args[0] : "8091");
	}

	// Runs in the application's domain and hands each request to ASP.NET.
	public void Run(string port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		Console.WriteLine("UpdateHost listening on http://localhost:" + port + "/");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			try { HttpRuntime.ProcessRequest(new Request(ctx)); }
			catch (Exception ex) { Console.WriteLine(ex); ctx.Response.Abort(); }
		}
	}

	public override object InitializeLifetimeService() { return null; }

	// Passes one HttpListener request to ASP.NET and its answer back.
	class Request : SimpleWorkerRequest
	{
		HttpListenerContext ctx;

		public Request(HttpListenerContext c) : base(c.Request.Url.AbsolutePath.TrimStart('/'), c.Request.Url.Query.TrimStart('?'), TextWriter.Null)
		{
			ctx = c;
		}
		public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
		public override string GetKnownRequestHeader(int index) { return ctx.Request.Headers[GetKnownRequestHeaderName(index)]; }
		public override string GetUnknownRequestHeader(string name) { return ctx.Request.Headers[name]; }
		public override string[][] GetUnknownRequestHeaders()
		{
			string[][] rv = new string[ctx.Request.Headers.Count][];
			for (int i = 0; i < rv.Length; i++)
				rv[i] = new string[] { ctx.Request.Headers.GetKey(i), ctx.Request.Headers[i] };
			return rv;
		}
		public override int ReadEntityBody(byte[] buffer, int size) { return ctx.Request.InputStream.Read(buffer, 0, size); }
		public override void SendStatus(int code, string text) { ctx.Response.StatusCode = code; }
		public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (name == "Content-Length") ctx.Response.ContentLength64 = long.Parse(value);
			else if (name == "Content-Type") ctx.Response.ContentType = value;
			else if (name != "Transfer-Encoding" && name != "Connection" && name != "Keep-Alive") ctx.Response.AddHeader(name, value);
		}
		public override void SendResponseFromMemory(byte[] data, int length) { ctx.Response.OutputStream.Write(data, 0, length); }
		public override void FlushResponse(bool finalFlush) { }
		public override void EndOfRequest() { ctx.Response.Close(); }
	}
}
