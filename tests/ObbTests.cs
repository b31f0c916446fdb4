/*
 * Runs the game start as its own process with OBB_PATH set to a test folder. The tests type frame,
 * screen and click commands on its input and check the printed screen text and scene loads. Each
 * command string begins with a delivered obbDownloadComplete message. Without an until text, Send
 * closes the input and returns everything the process prints before it exits.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ObbTests
{
    const string Complete = "DownloadObbManager obbDownloadComplete\n";
    /// <summary>
    /// Counts the folders made so far, so that each call gets its own folder: obb1, obb2 and so on.
    /// </summary>
    static int folders;

    static string Folder(params string[] files)
    {
        string folder = Path.Combine(Support.Dir, "obb" + ++folders);
        Directory.CreateDirectory(folder);
        // Each file is 150000 zero bytes.
        foreach (string f in files) File.WriteAllBytes(Path.Combine(folder, f), new byte[150000]);
        return folder;
    }

    [Fact]
    public void LoadsPreloadOnceFromTheMainObb()
    {
        string obb = Folder("main.7.game.obb", "patch.7.game.obb");
        // Sixty single frames, each followed by a screen dump, catch the loading percentage part
        // way through. They then show that the percentage is no longer printed once Preload loads.
        string output = Support.Send(Support.Start(obb), Complete + string.Concat(Enumerable.Repeat("frames 1\nscreen\n", 60)));
        Assert.Contains("[screen] Main = ..." + obb + "/main.7.game.obb\n", output);
        Assert.Contains("[screen] Patch = .../patch.7.game.obb\n", output);
        Assert.Contains("[screen] loading OBB file ... 43%\n", output);
        Assert.Single(Regex.Matches(output, "LoadLevel Preload"));
        Assert.DoesNotContain("loading OBB", output.Substring(output.IndexOf("LoadLevel Preload")));
    }

    [Fact]
    public void WithoutExternalStorageNothingLoads()
    {
        // The folder is never created, and the start reports this as missing external storage.
        string output = Support.Send(Support.Start(Path.Combine(Support.Dir, "none")), Complete + "frames 60\nscreen\n");
        Assert.Contains("[screen] External storage is not available!\n", output);
        Assert.DoesNotContain("LoadLevel", output);
    }

    [Fact]
    public void AMissingMainObbIsFetchedAndLoadedOnceItAppears()
    {
        string obb = Folder("patch.7.game.obb");
        var start = Support.Start(obb);
        // Reads only up to the first line that holds FetchOBB, and leaves the process running for
        // the next Send.
        string before = Support.Send(start, Complete + "frames 60\nscreen\nclick __\nframes 1\n", "FetchOBB");
        Assert.Contains("[screen] Main = ... NOT AVAILABLE\n", before);
        Assert.Contains("[screen] [__]\n", before);
        Assert.DoesNotContain("LoadLevel", before);
        // A main OBB that appears later is enough for the still running start to load Preload
        // within 60 frames.
        File.WriteAllBytes(Path.Combine(obb, "main.7.game.obb"), new byte[10]);
        Assert.Contains("LoadLevel Preload", Support.Send(start, "frames 60\n"));
    }

    [Fact]
    public void AnUnreadableMainObbShowsTheErrorAndLoadsNothing()
    {
        string obb = Folder();
        // A link to a missing target gives the main OBB a name that exists but cannot be read.
        File.CreateSymbolicLink(Path.Combine(obb, "main.7.game.obb"), Path.Combine(obb, "gone"));
        string output = Support.Send(Support.Start(obb), Complete + "frames 60\nscreen\n");
        Assert.Matches(@"\[screen\] www err:\S", output);
        Assert.DoesNotContain("LoadLevel", output);
    }
}
