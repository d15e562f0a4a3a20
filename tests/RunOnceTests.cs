using System.Diagnostics;

namespace Tests;

public class RunOnceTests
{
    const string Script = "/opt/acrord32/Javascripts/ixtaVia.js";

    [Theory]
    [InlineData(false, "software/valteto/ixtavia")]
    [InlineData(true, "software/wow6432node/valteto/ixtavia")]
    public void RecordsInstallFolderAndInstallsScript(bool wow64, string key)
    {
        var registry = Mono.Registry(wow64: wow64);
        // Deleting the script first makes the equality below prove that this run copied it.
        File.Delete(Script);

        var (code, _) = Mono.Run("mono bin/RunOnce.exe", ("MONO_REGISTRY_PATH", registry));

        Assert.Equal(0, code);
        var values = File.ReadAllText(Path.Combine(registry, "LocalMachine", key, "values.xml"));
        Assert.Contains("name=\"InstallFolder\"\ntype=\"string\">" + Path.Combine(Mono.Root, "bin") + "<", values);
        Assert.Equal(File.ReadAllText(Path.Combine(Mono.Root, "bin/ixtaVia.js")), File.ReadAllText(Script));
    }

    [Fact]
    public void ShowsFailuresInOneBoxAndExitsZero()
    {
        var registry = Mono.Registry(installed: false);
        // xdotool waits for a visible RunOnce window and presses Return, letting RunOnce go on to
        // exit.
        using var pressOk = Process.Start("xdotool", "search --sync --onlyvisible --name RunOnce key --window %1 Return");

        var (code, _) = Mono.Run("mono bin/RunOnce.exe", ("MONO_REGISTRY_PATH", registry));

        Assert.Equal(0, code);
        Assert.True(pressOk.WaitForExit(5000), "no message box");
        Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine/software/valteto")));
    }
}
