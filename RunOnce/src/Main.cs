/*
 * Records the application's install folder in the machine-wide registry and copies ixtaVia.js into
 * the Javascripts folder next to acrord32.exe. Each step runs in its own try block, so a failure
 * in one doesn't stop the other. Failures are collected as message lines, shown together at the
 * end, and then the process exits.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using RunOnce.My;

namespace RunOnce
{
	[StandardModule]
	internal sealed class Main
	{
		[STAThread]
		public static void Run()
		{
			string installDirectory = MyProject.Application.Info.DirectoryPath;
			string percorsoJavascriptFolder = "";
			string strError = "";
			string strCompleteSubKeyPath = "...";
			try
			{
				// If the Wow6432Node key exists, the value is written under that branch; otherwise
				// it goes under the plain Software path.
				if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node") != null)
				{
					strCompleteSubKeyPath = "Software\\Wow6432Node\\VALTETO\\ixtaVia";
				}
				else
				{
					strCompleteSubKeyPath = "Software\\VALTETO\\ixtaVia";
				}

				RegistryKey subKeyWrite = Registry.LocalMachine.OpenSubKey(strCompleteSubKeyPath, true);
				if (subKeyWrite != null)
				{
					subKeyWrite.SetValue("InstallFolder", installDirectory);
				}
				else
				{
					// Throwing sends a missing key into the catch, so the failure shows up as a
					// message line.
					throw new Exception();
				}
				subKeyWrite.Close();
			}
			catch (Exception)
			{
				strError = strError + "\r\nImpossibile aggiornare la chiave di registro HKEY_LOCAL_MACHINE\\" + strCompleteSubKeyPath + "\\InstallFolder";
				ProjectData.ClearProjectError();
			}
			try
			{
				RegistryKey subKeyRead = Registry.ClassesRoot.OpenSubKey("Applications\\acrord32.exe\\shell\\read\\command");
				if (subKeyRead != null)
				{
					percorsoJavascriptFolder = Conversions.ToString(subKeyRead.GetValue(""));
					percorsoJavascriptFolder = percorsoJavascriptFolder.ToLower();
					// For a command of "C:\Reader\AcroRd32.exe" "%1", lowercasing and stripping
					// leave c:\reader\, so the next line gives c:\reader\Javascripts.
					percorsoJavascriptFolder = percorsoJavascriptFolder.Replace("\"", "").Replace("%1", "").Replace("acrord32.exe", "").Trim();
					percorsoJavascriptFolder += "Javascripts";
					if (Directory.Exists(percorsoJavascriptFolder))
					{
						var origFile = installDirectory + "\\ixtaVia.js";

						// If the source script is missing, the copy is skipped and no error is
						// recorded.
						if (File.Exists(origFile))
						{
							File.Copy(origFile, percorsoJavascriptFolder + "\\ixtaVia.js", true);
						}
 
					}
					else
					{
						throw new Exception();
					}
				}
				else
				{
					throw new Exception();
				}
				subKeyRead.Close();
			}
			catch (Exception)
			{
				strError += "\r\nImpossibile trovare la cartella \"Javascripts\" di Adobe Reader.";
				ProjectData.ClearProjectError();
			}
			// Exit code 0 is returned whether or not any step failed.
			if (strError != "")
			{
				strError = "L'installazione è avvenuta con successo, ma si sono verificati i seguenti errori che richiedono un intervento manuale: \r\n" + strError;
				Interaction.MsgBox(strError);
			}
			Environment.Exit(0);
		}
	}
}
