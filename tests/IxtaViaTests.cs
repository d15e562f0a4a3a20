/*
 * Checks that ixtaVia rejects each malformed option with a one-line message naming the bad value
 * and exit code 1.
 */
namespace Tests;

public class IxtaViaTests
{
    [Theory]
    [InlineData("-file missing.pdf", "missing.pdf: File Not Found.")]
    [InlineData("-copies x", "x: Invalid number.")]
    [InlineData("-from x", "x: Invalid number.")]
    [InlineData("-to x", "x: Invalid number.")]
    [InlineData("-qsize x", "x: Invalid number.")]
    [InlineData("-scaling big", "big: Invalid argument.")]
    [InlineData("-from 5 -to 3", "Invalid page range.")]
    public void RefusesBadOptions(string args, string message)
    {
        var (code, output) = Mono.Run("mono bin/ixtaVia.exe " + args);
        // Trim lets a trailing newline pass, so only the message text must match.
        Assert.Equal(message, output.Trim());
        Assert.Equal(1, code);
    }
}
