<%@ WebService Language="C#" Class="UpdateSrv" %>
// STAND-IN for the vendor's update service (AppParams.r1): a local SOAP service answering the
// program's EvtaTo.localhost.UpdateSrv client from its own settings file, update.xml, beside it.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

[WebService(Namespace="http://tempuri.org/")]
public class UpdateSrv : WebService
{
	// Reads one element of update.xml.
	string Par(string name)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Server.MapPath("update.xml"));
		return doc.DocumentElement[name].InnerText;
	}

	// True when the latest version is newer than the client's; updateUrl is where to get it.
	[WebMethod]
	[return: System.Xml.Serialization.XmlElement("updateAvailable")]
	public bool CheckForUpdate(string clientVersion, out string updateUrl)
	{
		updateUrl = Par("DownloadUrl");
		return new Version(Par("LatestVersion")) > new Version(clientVersion);
	}

	// Answers the service's command, address and path.
	[WebMethod]
	[return: System.Xml.Serialization.XmlElement("cmd")]
	public string PingUpdate(string clientVersion, string par1, string par2, out string updateUrl, out string updatePath)
	{
		updateUrl = Par("Address");
		updatePath = Par("Path");
		return Par("Command");
	}
}
