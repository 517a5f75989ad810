/*
 * These tests run start.dll as a separate dotnet process, with its save folder set through
 * UNITY_PERSISTENT_DATA_PATH. Typed commands are fed on standard input and the text screens are
 * read back from standard output. A first run plays and quits, and a second run on the same folder
 * checks what was saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    static string Run(string saveDir, string input)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "start.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = saveDir;
        using (Process p = Process.Start(info))
        {
            // Standard error is read asynchronously and discarded, so a full error pipe cannot
            // stall the child while standard output is read to the end.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            p.StandardInput.Write(input);
            // Closing standard input ends the command list, so the child reaches the end of its
            // input.
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void TheStartOpensTheGameAndASecondRunFindsTheSave()
    {
        string dir = Path.Combine(Path.GetTempPath(), "grasscut-start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), "i\tTutorialStep\t18\n");
        string first = Run(dir, "screen\nwait 6\nscreen\nclick Main/BTBuyDarts\nwait 1\nclick Main/BTShop\nwait 1\nscreen\nkey escape\nwait 1\nkey escape\nwait 1\nscreen\nclick Quit/Quit_BT_Yes\nwait 1\nscreen\n");
        // The four screens taken while the game runs each contain "Main com", which splits the
        // output into five parts, the first being the output before any screen. The screen taken
        // after confirming quit adds no further part, so the length stays 5.
        string[] screens = first.Split("Main com\n");
        Assert.Contains("Loading com", screens[1]);
        Assert.DoesNotContain("Loading com", screens[2]);
        Assert.Contains("gold_n text \"200\"", screens[2]);
        Assert.Contains("Pay_n text \"50\"", screens[2]);
        Assert.Contains("grade_n text \"1\"", screens[2]);
        Assert.Contains("Shop com", screens[3]);
        Assert.Contains("Quit com", screens[4]);
        Assert.Equal(5, screens.Length);
        // Gold falls from 200 to 190 because of the knife bought in the first run, and that knife
        // is still on the board in the second run, so the purchase was saved.
        string second = Run(dir, "wait 6\nscreen\n");
        Assert.Contains("gold_n text \"190\"", second);
        Assert.Contains("DartsIcon loader url=ui://plane/darts_1", second);
    }
}
