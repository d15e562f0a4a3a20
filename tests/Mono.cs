using System.Diagnostics;

namespace Tests;

// Starts the built programs under mono as the README does, from the install folder bin/.
static class Mono
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    public static (int Code, string Output) Run(string exe, string args, params (string Name, string Value)[] env)
    {
        var info = new ProcessStartInfo("mono", Path.Combine(Root, "bin", exe) + " " + args) { RedirectStandardOutput = true };
        info.Environment["MONO_IOMAP"] = "all";
        foreach (var (name, value) in env) info.Environment[name] = value;
        using var proc = Process.Start(info)!;
        var output = proc.StandardOutput.ReadToEnd();
        Assert.True(proc.WaitForExit(120000), exe + " did not end");
        return (proc.ExitCode, output);
    }
}
