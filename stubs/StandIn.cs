// Stand-in for the client (torrentfeed2.exe) and the installer (installer.exe) that the launcher starts:
// it appends its own file name to started.log in its working directory and exits.
using System;
using System.IO;
using System.Reflection;

class StandIn
{
	static void Main()
	{
		File.AppendAllText("started.log", Path.GetFileName(Assembly.GetEntryAssembly().Location) + Environment.NewLine);
	}
}
