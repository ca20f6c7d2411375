/*
 * Runs a Windows Forms application whose ApplicationContext loads the upload and window settings
 * and shows one MDI container window. When settings names follow "/u" on the command line, it
 * uploads with each named settings set in turn and then exits. Main screens the arguments, the
 * AppDomain name and a named mutex, then runs the context's message loop until the container
 * closes or the last command-line upload ends. On closing, the window bounds go into a static
 * WindParams, and ApplicationExit saves the upload parameters and that WindParams as XML.
 * AppParams is also stored as XML, passed through CoCrypto unless Alt is held. Two classes host
 * the WebBrowser ActiveX control: one sinks its COM events by hand, the other subclasses the
 * control and raises DocumentCompleteExt once per download.
 */
using System;

namespace EvtaTo
{
    using System;
    using System.Drawing;
    using System.Web;
    using System.Windows.Forms;
    using System.IO;
    using System.Threading;

    using System.Xml.Serialization;

using System.Runtime.InteropServices;
using IXUTIL;
using SHDocVw;


	/// <summary>
	/// Summary description for AppCont.
	/// </summary>
    public class AppCont : System.Windows.Forms.ApplicationContext
	{
		/// <summary>
		/// The single top-level window; its Closed handler ends the context's message loop, so the
		/// application lives exactly as long as this form.
		/// </summary>
		MdiContainer MDICont = null;
		/// <summary>
		/// Shared window state: loaded in the constructor, updated by OnFormClosing and written to
		/// disk in OnApplicationExit.
		/// </summary>
		static public WindParams winParams;
		public static int returnCode = 0; //приложение вызвано из командной строки, код возврата

		int curCommLine = 2 ; // текущее задание в командной строке, начинаем с третьего параметра 1 - /u 2-my_settings 

		/// <summary>
		/// Order matters: settings are loaded before the window exists, bounds are applied before
		/// Show so the form first appears in its saved place, and command-line work starts only
		/// after the container and its views exist.
		/// </summary>
		public AppCont()
		{ 
			// Loaded before anything else so the static AppPar is available to code that runs
			// during window creation.
			AppPar = AppParams.ConfigLoad();
			Application.ApplicationExit += new System.EventHandler(this.OnApplicationExit);

			MDICont = new MdiContainer();
			MDICont.Closed += new System.EventHandler(this.OnFormClosed);
			MDICont.Closing += new System.ComponentModel.CancelEventHandler(this.OnFormClosing);

            ConfigLoad();
			winParams = WindParams.ConfigWinLoad();
            // With no saved file, ConfigWinLoad returns defaults, an empty rectangle, which is not
            // assigned, so placement is left to Windows Forms. A saved place gets back the title
            // height that OnFormClosing took off its height.
            if (!winParams.FormBounds.IsEmpty)
            {
                MDICont.Bounds = winParams.FormBounds;
                MDICont.Height += 19;
            }
            MDICont.WindowState = winParams.WindowState;
            MDICont.Show();

			// fool test 
			TestFunc();
            // Returns at once unless settings names follow "/u"; otherwise it starts the first
            // upload before the constructor finishes.
            RunCommLineIfNeeded();

		}
		

		
		#region config

       

		private void ConfigLoad()
		{
			IXUTIL.ut.Trace("AppCont.ConfigLoad",IXUTIL.ut.l.d);

			// ConfigView.JobsParams is static state shared by every view; RunUpLoadStart reads it
			// and ConfigSave writes it back on exit.
			ConfigView.JobsParams = IXUTIL.JobsUploadParams.Load();

			CleanFiles(); //clean old html, before run
		}

		private void ConfigSave()
		{
			IXUTIL.ut.Trace("AppCont.ConfigSave",IXUTIL.ut.l.d);
			ConfigView.JobsParams.Save(); 			
		}

		private void CleanFiles()
		{
			IXUTIL.ut.CleanFiles();
		}
		#endregion

		/// <summary>
		/// Runs once as the application exits. Any exception is swallowed, so a failure in
		/// ConfigSave also skips the window-state save that follows it.
		/// </summary>
		private void OnApplicationExit(Object sender, EventArgs e)
		{
			try 
			{
				//save configuration
				IXUTIL.ut.Trace("AppCont.OnApplicationExit",IXUTIL.ut.l.d);
				ConfigSave();

				//save form state
				winParams.ConfigWinSave();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Stores bounds only for a normal window, so a form closed while minimized or maximized
		/// keeps its last normal-size rectangle, while its state is always recorded.
		/// </summary>
		private void OnFormClosing(Object sender, System.ComponentModel.CancelEventArgs e)
		{

			if (sender is MdiContainer)
			{
				Form cont = (Form)sender;
				if (cont.WindowState != FormWindowState.Minimized && cont.WindowState != FormWindowState.Maximized)
				{
					winParams.FormBounds = cont.Bounds;
					winParams.FormBounds.Height -=  19; //вычитаем высоту title
				}
				winParams.WindowState = cont.WindowState;
			}
        }

		/// <summary>
		/// ExitThread stops the loop started by Application.Run in Main, which then returns
		/// returnCode.
		/// </summary>
		private void OnFormClosed(Object sender, System.EventArgs e)
     	{
			IXUTIL.ut.Trace("AppCont.OnFormClosed",IXUTIL.ut.l.d);
			ExitThread();
     	}
  
		/// <summary>
		/// Application settings shared statically; never null once the constructor has run, because
		/// ConfigLoad falls back to defaults.
		/// </summary>
		public static AppParams AppPar = null;



		/// <summary>
		/// The single-instance mutex; a static field keeps it from being collected, and so
		/// released, while the program runs.
		/// </summary>
		static System.Threading.Mutex appMutex;

		[STAThread]
		static int Main()
		{
			// Usage text shown when the first argument is present but is not "/u".
			string usage = "AAJobs.exe /u settings_name [settings_name]";

			string[] args= System.Environment.GetCommandLineArgs();

			// args[0] is the executable path, so Length > 1 means at least one user argument; with
			// none the program starts interactively.
			if (args.Length > 1)
			{
				if (args[1] != "/u") 
				{
					MessageBox.Show(usage); 
					return 0;
				}
			}


			// Startup continues only when the current AppDomain's friendly name equals this
			// literal; otherwise the name is traced and Main returns 0.
			if (System.AppDomain.CurrentDomain.FriendlyName != "New App Domain2")
			{
				IXUTIL.ut.Trace(System.AppDomain.CurrentDomain.FriendlyName,IXUTIL.ut.l.i);
				return 0;
			}

			try
			{
				// WaitOne with a zero timeout tests the named mutex without waiting; if another
				// process already owns it, Main shows a message and returns 0. An exception here
				// is reported but does not stop startup.
				appMutex=new System.Threading.Mutex(false,"EvtaToApplicatinon"); 
				if (!appMutex.WaitOne(0,false)) 
				{ 
					MessageBox.Show("EvtaTo Already Running!"); 
					return 0; 
				} 
			}
			catch(System.Exception e)
			{
				string txt = e.ToString();
				IXUTIL.ut.Trace("ERR:",txt, IXUTIL.ut.l.e);
				MessageBox.Show(txt);
			}

			try
			{
				AppCont appContext = new AppCont();

				// Blocks until ExitThread or Application.Exit ends the loop; an exception escaping
				// the constructor or the loop is shown through Alert, and Main returns 0.
				Application.Run( appContext);

				return returnCode;
			}
			catch (System.Exception e1)
			{
				string txt = e1.ToString();
				IXUTIL.ut.Alert(txt);
			}
			return 0;
		}

		private void TestFunc()
		{
			//parameters wind
			IXUTIL.ixparams2.Test();
		}

	

		

		/// <summary>
		/// Runs one settings name per call, taken from args[curCommLine]. Example: "AAJobs.exe /u a
		/// b" gives Length 4; the first call uses index 2 ("a"). RunUpLoadEnd then raises the index
		/// to 3 and calls back here for "b".
		/// </summary>
		private void RunCommLineIfNeeded()
		{
			string[] args= System.Environment.GetCommandLineArgs();

			if (args.Length <= curCommLine) // a.exe /u 
				return;


			string settingsName = args[curCommLine];

			// when command line used, start wwith ConfigView

			MDICont.StartConfigView();
			MDICont.Text = settingsName;


            // Assigned only when empty, so repeated calls for later settings names do not chain a
            // second end handler.
            if (MDICont.ConfView.OnUploadEndMethod == null)
					MDICont.ConfView.OnUploadEndMethod = new System.Windows.Forms.MethodInvoker(this.RunUpLoadEnd);


			// Loads the named settings set into the view, which RunUpLoadStart then relies on
			// through ConfigView.JobsParams.
			MDICont.ConfView.AllSettingsLoad(settingsName); 
			
			//логика upload с параметаром!!! 1 пакет грузится в однопоточном приложении
			MethodInvoker mi = new MethodInvoker(this.RunUpLoadStart);
			// Runs RunUpLoadStart on ConfView's thread (Mono's EndInvoke there would wait forever), so
			// the upload has been started before this method returns.
			MDICont.ConfView.Invoke(mi);

			System.Threading.Thread.Sleep(100);//уберем лагу на создание первого потока
		}

		/// <summary>
		/// A zero UploadSrcSubsetID selects the full upload, and any other value selects the subset
		/// upload.
		/// </summary>
		private void RunUpLoadStart()
		{
			if (ConfigView.JobsParams.UploadSrcSubsetID == 0)
			{ 
				MDICont.ConfView.UpLoadStart(); 
			}
			else
			{ 
				MDICont.ConfView.UploadFromSubset();
			}
		}



		/// <summary>
		/// Called through OnUploadEndMethod after each upload. For args of length 4 and curCommLine 2,
		/// 2 &lt; 3 advances to index 3 and runs it; on the next end 3 &lt; 3 fails and the
		/// application exits.
		/// </summary>
		private void RunUpLoadEnd()
		{
			string[] args= System.Environment.GetCommandLineArgs();

			if (curCommLine < args.Length - 1)
			{
				curCommLine++;
				RunCommLineIfNeeded();
				return;
			}

			Application.Exit();
			
		}


		/// <summary>
		/// Alternative sequential runner: loads each settings file from index 2 onward, starts it,
		/// and for full uploads polls CP_EXIST until it turns false. Subset uploads do not wait. It
		/// then ends the message loop.
		/// </summary>
		private void RunCommLineIfNeededCallBack()
		{
			string[] args= System.Environment.GetCommandLineArgs();

			for (int i = 2; i < args.Length; i ++)
			{

			string settingsName = args[i]; 

				//форсируем настройки
				settingsName =  ut.AppPath()+"\\"+DialogAllSettings.AllSettingsDirs+"\\"+settingsName+DialogAllSettings.AllSettingsExt; 

				// The path built just above joins the application directory, the settings
				// directory and the extension, so "a" becomes AppPath\<dir>\a<ext>.
				ConfigView.JobsParams = IXUTIL.JobsUploadParams.Load(settingsName);
				MDICont.ConfView.LoadData();

				if (ConfigView.JobsParams.UploadSrcSubsetID == 0)
				{ 
					MDICont.ConfView.UpLoadStart(); 
					// Sleeps in steps of 1100 ms, blocking this thread until the view reports that
					// CP_EXIST has become false.
					do
					{
						System.Threading.Thread.Sleep(1100); //wait to jobs
					}
					while (MDICont.ConfView.CP_EXIST);
				}
				else
				{ 
					MDICont.ConfView.UploadFromSubset();
				}
			}

			ut.Trace("RunCommLineIfNeeded end",ut.l.d);
			this.ExitThread();
			ut.Trace("RunCommLineIfNeeded end2",ut.l.d);
		}
		
	}

	/// <summary>
	/// Window placement persisted as XML; XmlSerializer writes every public field, lupd included.
	/// </summary>
	public class WindParams
	{
		public Rectangle FormBounds;
		public FormWindowState WindowState;
        public DateTime lupd; // дата последнего обновления


		public static string ConfigWinFileName()
		{
			return IXUTIL.ut.FileNameFull(@"etc\WinParams"); //c:\evtato\etc\WinParams
		}

		/// <summary>
		/// Any failure, including a missing or malformed file, yields a default instance; the
		/// result is never null.
		/// </summary>
		public static WindParams ConfigWinLoad()
		{

			WindParams rv = null;

			try
			{

				XmlSerializer serializer = new XmlSerializer(typeof(WindParams));
				using (FileStream myFileStream = new FileStream(WindParams.ConfigWinFileName(), FileMode.Open))
					rv= (WindParams)serializer.Deserialize(myFileStream);

				// Only a successfully loaded position is pulled back on screen; the defaults skip
				// this step.
				rv.ValidateScreen();

			}
			catch(Exception)
			{  
				rv = new WindParams(); 
			}

			return rv;

				
		}


		
		/// <summary>
		/// Overwrites the file with the current fields; write errors are ignored, leaving the
		/// previous file or none.
		/// </summary>
		public void ConfigWinSave()
		{

			try
			{
			
				XmlSerializer serializer = new XmlSerializer(typeof(WindParams));
				TextWriter myFileStream = new StreamWriter(WindParams.ConfigWinFileName());
				serializer.Serialize(myFileStream, this);
				myFileStream.Close();
			}
			catch(Exception)
			{  
			}
		}

		/// <summary>
		/// Moves an off-screen origin back to 4. Example: Left 1900 on a 1920-pixel-wide primary
		/// screen gives 1930 &gt; 1920, so X becomes 4. Negative coordinates from a monitor to the
		/// left or above are reset as well.
		/// </summary>
		public void ValidateScreen()
		{

			if (FormBounds.Left + 30 > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
			{
				FormBounds.X = 4;
			}

			
			if (FormBounds.Top + 30 > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
			{
				FormBounds.Y = 4;
			}

			if (FormBounds.X < 0)
			{FormBounds.X = 4;}
			
			if (FormBounds.Y < 0)
			{FormBounds.Y = 4;}

			

		}

	}

	/// <summary>
	/// Field initializers are the defaults used whenever the settings file is missing,
	/// undecryptable or unparsable.
	/// </summary>
	public class AppParams
	{
		public string AppName = "All American Jobs";
		public string AppVersion = "2.0";
		public string AppWebSite = "http://www.vendor.example/AAJ/base.aspx";
		public string AppWebSiteToBy = "http://www.vendor.example/AAJ/buy_now.aspx";
		public string AppEmail = "aaj@vendor.example";
		public string r1 = "http://www.vendor.example/AAJ/UpdateSrv.asmx";
		public string r2 = "";
		public string i1 = "";
		public string i2 = "";

		public AppParams()
		{
		}

		/// <summary>
		/// Read from the running assembly's version, independent of the serialized AppVersion
		/// field.
		/// </summary>
		public string AppVersionFull
		{
			get
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public static string ConfigFileName()
		{
			return IXUTIL.ut.FileNameFull(@"etc\settings");
		}

		/// <summary>
		/// Reads the file, decrypts it unless Alt is held at that moment, then deserializes; any
		/// exception returns defaults.
		/// </summary>
		public static AppParams ConfigLoad()
		{
			AppParams rv = null;

			try
			{
				string buf = IXUTIL.ut.ReadFileFullPath(AppParams.ConfigFileName());

				// Holding Alt makes load and save use the plain XML text, so one file must be read
				// with the same Alt state it was written with.
				if ((Control.ModifierKeys & Keys.Alt) == 0)
				{
					IXUTIL.CoCrypto crypto = new IXUTIL.CoCrypto();
					buf = crypto.Do(buf, false);
				}

				rv = AppParams.Load(buf);
			}
			catch(Exception)
			{
				rv = new AppParams();
			}

			return rv;
		}

		/// <summary>
		/// Mirror of ConfigLoad: serializes, encrypts with the true flag unless Alt is held, and
		/// writes; failures are silent.
		/// </summary>
		public void ConfigSave()
		{
			try
			{
				string buf = GetString();

				if ((Control.ModifierKeys & Keys.Alt) == 0)
				{
					IXUTIL.CoCrypto crypto = new IXUTIL.CoCrypto();
					buf = crypto.Do(buf, true);
				}

				IXUTIL.ut.FileWrite(buf, AppParams.ConfigFileName());
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Malformed XML is caught here, so ConfigLoad sees defaults rather than an exception from
		/// this step.
		/// </summary>
		private static AppParams Load(string buf)
		{
			AppParams rv = null;

			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(AppParams));
				StringReader reader = new StringReader(buf);
				rv = (AppParams)serializer.Deserialize(reader);
				reader.Close();
			}
			catch(Exception)
			{
				rv = new AppParams();
			}

			return rv;
		}

		/// <summary>
		/// If serialization throws, the error is traced and whatever was written into sb, possibly
		/// nothing, is returned.
		/// </summary>
		private string GetString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(AppParams));
				StringWriter writer = new StringWriter(sb);
				serializer.Serialize(writer, this);
				writer.Close();
			}
			catch(Exception ex)
			{
				IXUTIL.ut.Trace(ex.ToString(), IXUTIL.ut.l.e);
			}

			return sb.ToString();
		}
	}
}

/// <summary>
/// Declared outside any namespace. Wraps an AxWebBrowser and receives its DWebBrowserEvents2
/// directly through a COM connection point, logging most events to the console.
/// </summary>
public class BrowserListener : SHDocVw.DWebBrowserEvents2
{
    public AxSHDocVw.AxWebBrowser ie;
    /// <summary>
    /// Connection point obtained in InitICP; needed later to unregister with the cookie.
    /// </summary>
    private System.Runtime.InteropServices.UCOMIConnectionPoint icp;


    /// <summary>
    /// These properties forward straight to the wrapped control so this class can be configured
    /// like the control itself.
    /// </summary>
    public System.Windows.Forms.DockStyle Dock
        {
        get{return ie.Dock;}
        set{ie.Dock = value;}
    }
    public bool Enabled
        {
        get{return ie.Enabled;}
        set{ie.Enabled = value;}
    }
    public System.Windows.Forms.AxHost.State OcxState
        {
        get{return ie.OcxState;}
        set{ie.OcxState = value;}
    }
    public System.Drawing.Size Size
        {
        get{return ie.Size;}
        set{ie.Size = value;}
    }
    public int TabIndex
        {
        get{return ie.TabIndex;}
        set{ie.TabIndex = value;}
    }
    


    
    public BrowserListener() {ie = new AxSHDocVw.AxWebBrowser();}
    
    /// <summary>
    /// Must run after the control has an ActiveX instance. It finds the connection point by the
    /// event interface's GUID, registers this object as the sink and keeps the cookie, then shows
    /// the control and goes to the home page.
    /// </summary>
    public void InitICP() 
    {
	    System.Runtime.InteropServices.UCOMIConnectionPointContainer cpCont = 
		    (System.Runtime.InteropServices.UCOMIConnectionPointContainer) ie.GetOcx();
	    Guid ig = typeof (SHDocVw.DWebBrowserEvents2).GUID;
	    cpCont.FindConnectionPoint(ref ig, out icp);
	    icp.Advise(this, out cookie);
	    ie.Visible=true;
	    ie.GoHome();
    }
    
    /// <summary>
    /// -1 marks "not registered"; Advise replaces it and OnQuit resets it.
    /// </summary>
    private int cookie=-1;
    
    /// <summary>
    /// Unregisters only when a registration is still active, so an instance whose InitICP never ran
    /// does nothing here.
    /// </summary>
    ~BrowserListener() 
    { 
	    if (cookie != -1) 
            icp.Unadvise(cookie); 
    }
    
    // IDWebBrowserEvents
    public void DownloadBegin() {Console.WriteLine("DownloadBegin");}
    public void NavigateComplete2(object pDisp, ref object URL) {Console.WriteLine("NavigateComplete2: "+URL);}
    /// <summary>
    /// Unregisters the sink and terminates the whole process with exit code 0.
    /// </summary>
    public void OnQuit()
    {
	    Console.WriteLine("OnQuit");
	    icp.Unadvise(cookie);
	    cookie=-1;
	    System.Environment.Exit(0);
    }
    public void OnStatusBar(bool StatusBar) {Console.WriteLine("OnStatusBar: "+StatusBar);}
    
    // IDWebBrowserEvents2
    public void BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName,
			   ref object PostData, ref object Headers, ref bool Cancel) {Console.WriteLine("BeforeNavigate2: "+URL);}
    public void ClientToHostWindow(ref int CX, ref int CY) {Console.WriteLine("ClientToHostWindow: ("+CX+", "+CY+")");}
    public void CommandStateChange(int Command, bool Enable) {Console.WriteLine("CommandStateChange: command="+Command+", enable="+Enable);}
    public void DocumentComplete(object pDisp, ref object URL) {Console.WriteLine("DocumentComplete: "+URL);}
    public void DownloadComplete() {Console.WriteLine("DownloadComplete");}
    public void FileDownload(ref bool Cancel) {Console.WriteLine("FileDownload: cancel="+Cancel);}
    public void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel) {Console.WriteLine("NavigateError: "+URL);}
    public void NewWindow2(ref object ppDisp, ref bool Cancel) {Console.WriteLine("NewWindow2: cancel="+Cancel);}
    public void OnFullScreen(bool FullScreen) {Console.WriteLine("OnFullScreen: "+FullScreen);}
    public void OnMenuBar(bool MenuBar) {Console.WriteLine("OnMenuBar: "+MenuBar);}
    public void OnTheaterMode(bool TheaterMode) {Console.WriteLine("OnTheaterMode: "+TheaterMode);}
    public void OnToolBar(bool ToolBar) {Console.WriteLine("OnToolBar: "+ToolBar);}
    public void OnVisible(bool Visible) {Console.WriteLine("OnVisible: "+Visible);}
    public void PrintTemplateInstantiation(object pDisp) {Console.WriteLine("PrintTemplateInstantiation");}
    public void PrintTemplateTeardown(object pDisp) {Console.WriteLine("PrintTemplateTeardown");}
    public void PrivacyImpactedStateChange(bool bImpacted) {Console.WriteLine("PrivacyImpactedStateChange: "+bImpacted);}
    public void ProgressChange(int Progress, int ProgressMax) {
    }  
    public void PropertyChange(string szProperty) {Console.WriteLine("PropertyChange: "+szProperty);}
    public void SetSecureLockIcon(int SecureLockIcon) {Console.WriteLine("SetSecureLockIcon: "+SecureLockIcon);}
    public void StatusTextChange(string Text) {
    }
    public void TitleChange(string Text) {Console.WriteLine("TitleChange: "+Text);}
    public void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone) {Console.WriteLine("UpdatePageStatus: "+nPage);}
    public void WindowClosing(bool IsChildWindow, ref bool Cancel) {Console.WriteLine("WindowClosing: childWindow="+IsChildWindow+", cancel="+Cancel);}
    public void WindowSetHeight(int Height){Console.WriteLine("WindowSetHeight: "+Height);}
    public void WindowSetLeft(int Left){Console.WriteLine("WindowSetLeft: "+Left);}
    public void WindowSetResizable(bool Resizable){Console.WriteLine("WindowSetResizable: "+Resizable);}
    public void WindowSetTop(int Top){Console.WriteLine("WindowSetTop: "+Top);}
    public void WindowSetWidth(int Width){Console.WriteLine("WindowSetWidth: "+Width);}



    
}

namespace EvtaTo
{
	using IXUTIL;
	



	/// <summary>
	/// WebBrowser control subclass that traces its own events and turns the end of a download into
	/// the DocumentCompleteExt event.
	/// </summary>
	public class BrowserLsr : AxSHDocVw.AxWebBrowser
	{


		/// <summary>
		/// Raised with null sender and null args, so handlers cannot rely on either argument.
		/// </summary>
		public event DocumentCompleteEventHandler DocumentCompleteExt;



		/// <summary>
		/// Stays false within this class, so status-text and command-state traces are off.
		/// </summary>
		private bool VerboseTrace = false;
		/// <summary>
		/// Per-download latch: DownloadBegin clears it, and DocumentComplete or the first
		/// zero-progress report sets it, allowing at most one DocumentCompleteExt per cycle.
		/// </summary>
		private bool stDocumentComplete = false;

        public IXUTIL.JobsViewParams ViewParam; //старт и длина для поиска 

		/// <summary>
		/// File deleted by CleanFile when this control is disposed; null or unset means nothing to
		/// delete.
		/// </summary>
		public string HTMLFileName = null;


		public BrowserLsr() 
		{ 
			AddEvent();

			ViewParam = new  JobsViewParams();
		}

		~BrowserLsr()
		{
			IXUTIL.ut.Trace("~BrowserLsr", IXUTIL.ut.l.d);
		}


		/// <summary>
		/// Removes the page file before the base class releases the ActiveX control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			IXUTIL.ut.Trace("BrowserLsr:Dispose:Start", IXUTIL.ut.l.d);

			CleanFile();

			IXUTIL.ut.Trace("BrowserLsr:base.Dispose:Start", IXUTIL.ut.l.d);
			base.Dispose(disposing); //all remove;
			IXUTIL.ut.Trace("BrowserLsr:Dispose:End", IXUTIL.ut.l.d);
		}


		/// <summary>
		/// Delete errors are traced and ignored, so disposal continues even if the file is locked
		/// or missing.
		/// </summary>
		public void CleanFile()
		{
			try
			{
				IXUTIL.ut.Trace("BrowserLsr:CleanFile", IXUTIL.ut.l.d);
				if (IXUTIL.ut.IsStrSet(HTMLFileName))
				{
					System.IO.File.Delete(HTMLFileName);
				}
			}
			catch(System.Exception)
			{
				IXUTIL.ut.Trace("BrowserLsr.CleanFile:ERR",IXUTIL.ut.l.d);
			}
		}

		private void CleanState()
		{
			stDocumentComplete = false;
		}


		/// <summary>
		/// Subscribes every handler once from the constructor; a second call would attach each
		/// handler twice.
		/// </summary>
		public	void AddEvent()
		{
		    this.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete);
		    this.DownloadBegin += new System.EventHandler(this.axWebBrowser1_DownloadBegin);
		    this.DownloadComplete += new System.EventHandler(this.axWebBrowser1_DownloadComplete);
		    this.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this.axWebBrowser1_ProgressChange);
		    this.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.axWebBrowser1_StatusTextChange);
		    this.ClientToHostWindow += new AxSHDocVw.DWebBrowserEvents2_ClientToHostWindowEventHandler(this.axWebBrowser1_ClientToHostWindow);
		    this.PropertyChange += new AxSHDocVw.DWebBrowserEvents2_PropertyChangeEventHandler(this.axWebBrowser1_PropertyChange);
		    this.WindowClosing += new AxSHDocVw.DWebBrowserEvents2_WindowClosingEventHandler(this.axWebBrowser1_WindowClosing);
		    this.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.axWebBrowser1_NavigateError);
		    this.OnQuit += new System.EventHandler(this.axWebBrowser1_OnQuit);
		    this.CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(this.axWebBrowser1_CommandStateChange);
		    this.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this.axWebBrowser1_TitleChange);
		    this.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
		    this.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(this.axWebBrowser1_NewWindow2);
		    this.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser1_BeforeNavigate2);
		}

		private void axWebBrowser1_DownloadComplete(object sender, System.EventArgs e)
		{
			ut.Trace("DownloadComplete", ut.l.u);
		}

		private void axWebBrowser1_StatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
		{
			if (VerboseTrace)
			{   
				ut.Trace("StatusTextChange: "+e.text, ut.l.u);
			}     

		}

		private void axWebBrowser1_ClientToHostWindow(object sender, AxSHDocVw.DWebBrowserEvents2_ClientToHostWindowEvent e)
		{
			ut.Trace("ClientToHostWindow: ("+e.cX+", "+e.cY+")", ut.l.u);

		}

		private void axWebBrowser1_PropertyChange(object sender, AxSHDocVw.DWebBrowserEvents2_PropertyChangeEvent e)
		{}

		private void axWebBrowser1_WindowClosing(object sender, AxSHDocVw.DWebBrowserEvents2_WindowClosingEvent e)
		{
			ut.Trace("WindowClosing: childWindow="+e.isChildWindow+", cancel="+e.cancel, ut.l.u);

		}

		private void axWebBrowser1_NavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
		{
			ut.Trace("NavigateError: "+e.uRL, ut.l.u);

		}

		private void axWebBrowser1_OnQuit(object sender, System.EventArgs e) 
		{
			ut.Trace("OnQuit", ut.l.u);

		}

		private void axWebBrowser1_CommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
		{
			if (VerboseTrace)
			{   
				ut.Trace("CommandStateChange: command="+e.command+", enable="+e.enable, ut.l.u);
			}
		}


		/// <summary>
		/// Mirrors the page title into the control's Text.
		/// </summary>
		private void axWebBrowser1_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
		{
			this.Text = e.text;
			ut.Trace("TitleChange: "+e.text, ut.l.u);
		}

		private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
		    ut.Trace("NavigateComplete2: "+e.uRL, ut.l.u);
		}
		private void axWebBrowser1_NewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e)
		{
			ut.Trace("NewWindow2: cancel="+e.cancel, ut.l.u);
		}

		private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			ut.Trace("BeforeNavigate2: "+e.uRL, ut.l.u);
		}

		/// <summary>
		/// Clears the latch so the coming download can raise DocumentCompleteExt once more.
		/// </summary>
		private void axWebBrowser1_DownloadBegin(object sender, System.EventArgs e)
		{
			CleanState();
			ut.Trace("--------------------------------------------", ut.l.u);
			ut.Trace("DownloadBegin", ut.l.u);
		}

		/// <summary>
		/// A report of 0 out of 0 is treated as the download having finished. If DocumentComplete
		/// already set the latch in this cycle, no DocumentCompleteExt is raised.
		/// </summary>
		private void axWebBrowser1_ProgressChange(object sender, AxSHDocVw.DWebBrowserEvents2_ProgressChangeEvent e)
		{
			ut.Trace("ProgressChange: "+e.progress+" out of "+e.progressMax, ut.l.u);

			if (e.progress == 0 && e.progressMax == 0)

			{
				if (!stDocumentComplete)
				{
					stDocumentComplete =  true;

					if (DocumentCompleteExt != null)
					{
						this.DocumentCompleteExt(null, null);
					}

				}
			
				ut.Trace("   ----------   ", ut.l.u);
			}
		}

		/// <summary>
		/// Sets the latch directly; a later zero-progress report in the same cycle will then not
		/// raise DocumentCompleteExt.
		/// </summary>
		private void axWebBrowser1_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			stDocumentComplete = true;

			ut.Trace(" DocumentComplete:"+e.pDisp.GetHashCode()+":"+this.Document.GetHashCode()+":"+e.uRL, ut.l.u);
		}

		/// <summary>
		/// Positional arguments: 0 URL (default "about:blank"), 1 target frame, 2 headers, 3 post
		/// data, 4 flags. A non-string entry in slots 0 to 2 falls back to its default.
		/// </summary>
		public void Navigate(params Object[] data)
		{
			string path = (data.Length > 0 && data[0] is string) ? (string)data[0] : "about:blank";
               
			object targetframe = (data.Length > 1 && data[1] is string) ? data[1] : "";
                
			object headers = (data.Length > 2 && data[2] is string) ? data[2] : "";
                
			Object postdata = "";
			if (data.Length > 3) 
			{
				postdata = data[3];
				if (postdata is string) 
				{
					// A string body with no Content-Type header gets the form-encoded type
					// appended, so Navigate(url, "", "", "a=1") sends that header.
					if (((string)headers).IndexOf("Content-Type:") < 0) 
					{
						headers += "Content-Type: application/x-www-form-urlencoded\r\n";
					}
					// Each character is cast to one byte, so "a=1" becomes a 3-byte body; a
					// non-string body is passed through unchanged.
					string post = (string) data[3];
					postdata = new byte[post.Length];
					for (int i = 0; i < post.Length; i++) 
					{
						((byte[])postdata)[i] = (byte) post[i];
					}
				}
			}

			// Flags default to 0 when no fifth argument is given.
			Object flags = (data.Length > 4) ? data[4] : 0;


			base.Navigate(path, ref flags, ref targetframe, ref postdata, ref headers);

			// Set after the navigation is started.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

		}
    }
}
