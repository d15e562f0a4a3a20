using System;
using Microsoft.VisualBasic.ApplicationServices;

namespace RunOnce
{
	internal static class Program
	{
		[STAThread]
		public static void Main()
		{
			RunOnce.Main.Run();
		}
	}
}

namespace RunOnce.My
{
	// VB's My.Application: only Info.DirectoryPath, the folder of the running exe, is used.
	internal static class MyProject
	{
		internal static readonly ConsoleApplicationBase Application = new ConsoleApplicationBase();
	}
}
