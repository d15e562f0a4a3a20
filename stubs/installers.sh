#!/bin/bash
# Stand-in for the installers of ixtaVia and of Adobe Reader. On Windows the product's installer
# creates HKLM\Software\VALTETO\ixtaVia (under Wow6432Node on a 64-bit machine), which RunOnce
# fills in, and the reader's installer registers its read command with a Javascripts folder beside
# acrord32.exe. Here both go into Mono's registry (MONO_REGISTRY_PATH when set), and the reader is
# the stand-in of stubs/acrord32, linked as /opt/acrord32: RunOnce lowercases the registered path.
set -e
reader="$(cd "$(dirname "$0")" && pwd)/acrord32/bin"
mkdir -p "$reader/Javascripts"
ln -sfn "$reader" /opt/acrord32
csharp -e '
var machine = Microsoft.Win32.Registry.LocalMachine;
var key = machine.OpenSubKey("SOFTWARE\\Wow6432Node") != null ? "Software\\Wow6432Node\\VALTETO\\ixtaVia" : "Software\\VALTETO\\ixtaVia";
machine.CreateSubKey(key).Close();
using (var command = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("Applications\\acrord32.exe\\shell\\read\\command"))
    command.SetValue("", "\"/opt/acrord32/acrord32.exe\" \"%1\"");
'
