/*
 * STAND-IN for SHDocVw.DWebBrowserEvents2, the event interface of Internet Explorer's WebBrowser
 * control (IE's GUID), with the methods BrowserListener implements. AxSHDocVw.AxWebBrowser's
 * connection point calls an advised sink through it.
 */
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
	/// <summary>
	/// Unlike the interop interface, a COM dispinterface whose members carry dispatch ids, this
	/// stub has no COM import or dispatch ids, so sinks are called as ordinary .NET interface
	/// methods.
	/// </summary>
	[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
	public interface DWebBrowserEvents2
	{
		void StatusTextChange(string Text);
		void ProgressChange(int Progress, int ProgressMax);
		void CommandStateChange(int Command, bool Enable);
		void DownloadBegin();
		void DownloadComplete();
		void TitleChange(string Text);
		void PropertyChange(string szProperty);
		void BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);
		void NewWindow2(ref object ppDisp, ref bool Cancel);
		void NavigateComplete2(object pDisp, ref object URL);
		void DocumentComplete(object pDisp, ref object URL);
		void OnQuit();
		void OnVisible(bool Visible);
		void OnToolBar(bool ToolBar);
		void OnMenuBar(bool MenuBar);
		void OnStatusBar(bool StatusBar);
		void OnFullScreen(bool FullScreen);
		void OnTheaterMode(bool TheaterMode);
		void WindowSetResizable(bool Resizable);
		void WindowSetLeft(int Left);
		void WindowSetTop(int Top);
		void WindowSetWidth(int Width);
		void WindowSetHeight(int Height);
		void WindowClosing(bool IsChildWindow, ref bool Cancel);
		void ClientToHostWindow(ref int CX, ref int CY);
		void SetSecureLockIcon(int SecureLockIcon);
		void FileDownload(ref bool Cancel);
		void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel);
		void PrintTemplateInstantiation(object pDisp);
		void PrintTemplateTeardown(object pDisp);
		void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone);
		void PrivacyImpactedStateChange(bool bImpacted);
	}
}
