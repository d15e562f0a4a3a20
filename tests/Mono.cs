using System.Diagnostics;

// The programs share the reader stand-in's folder and window title, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

// Runs a command as the README does, from the repository root, with Mono's path mapping.
static class Mono
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    public static (int Code, string Output) Run(string command, params (string Name, string Value)[] env)
    {
        var info = new ProcessStartInfo("bash", ["-c", command]) { WorkingDirectory = Root, RedirectStandardOutput = true };
        info.Environment["MONO_IOMAP"] = "all";
        foreach (var (name, value) in env) info.Environment[name] = value;
        using var proc = Process.Start(info)!;
        var output = proc.StandardOutput.ReadToEndAsync();
        Assert.True(proc.WaitForExit(120000), command + " did not end");
        return (proc.ExitCode, output.Result);
    }

    // A registry of its own, filled by the installers' stand-in unless bare.
    public static string Registry(bool installed = true, bool wow64 = false)
    {
        var registry = Directory.CreateTempSubdirectory().FullName;
        if (wow64) Directory.CreateDirectory(Path.Combine(registry, "LocalMachine/software/wow6432node"));
        if (installed) Assert.Equal(0, Run("bash stubs/installers.sh", ("MONO_REGISTRY_PATH", registry)).Code);
        return registry;
    }
}
