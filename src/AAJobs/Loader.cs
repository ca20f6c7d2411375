/*
 * AAJobs.exe: the program's start. EvtaTo's Main goes on only inside an AppDomain named
 * "New App Domain2", so this creates that domain, executes the program's assembly in it and
 * returns its exit code. The program reads its arguments itself with GetCommandLineArgs.
 */
using System;
using System.IO;

class Loader
{
	[STAThread]
	static int Main()
	{
		AppDomain dom = AppDomain.CreateDomain("New App Domain2");
		return dom.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvtaTo.exe"));
	}
}
