using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host example in a process of its own, as a player would, with a save folder of its own.
sealed class HostRun : IDisposable
{
    public readonly string SaveFolder;
    public readonly System.Text.StringBuilder Log = new System.Text.StringBuilder(); // the game's Debug.Log lines
    Process mProcess;

    public HostRun(string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    }

    public HostRun Start(params string[] flags)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.ArgumentList.Add("--save");
        info.ArgumentList.Add(SaveFolder);
        foreach (string flag in flags) info.ArgumentList.Add(flag);
        mProcess = Process.Start(info);
        mProcess.ErrorDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
        mProcess.BeginErrorReadLine();
        return this;
    }

    // Sends one command and returns what it printed; a "wait 0" after it marks the end of a screen print.
    public string Send(string command)
    {
        mProcess.StandardInput.WriteLine(command);
        mProcess.StandardInput.WriteLine("wait 0");
        mProcess.StandardInput.Flush();
        string output = mProcess.StandardOutput.ReadLine() + "\n";
        for (string line; (line = mProcess.StandardOutput.ReadLine()) != "ok" && line != null; )
            output += line + "\n";
        return output;
    }

    // Ends the input, so the game quits as Unity quits it, and waits for the process; fails if the game logged an exception.
    public void Quit()
    {
        mProcess.StandardInput.Close();
        mProcess.StandardOutput.ReadToEnd();
        mProcess.WaitForExit();
        Match exception;
        lock (Log) exception = Regex.Match(Log.ToString(), @"(?m)^Exception: .*(\n\s+at .*)*");
        Assert.False(exception.Success, exception.Value);
    }

    // What the game has logged so far (it arrives on a thread of its own).
    public string LogText()
    {
        lock (Log) return Log.ToString();
    }

    public JsonElement Save()
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(SaveFolder, "user_profile_4.dat"))).RootElement;
    }

    // A new game, started and quit once, whose save the test then changes.
    public static HostRun WithSave(Action<JsonObject> edit)
    {
        var run = new HostRun().Start("--local-time", "--skip-guide");
        run.Send("wait 1");
        run.Quit();
        return run.EditSave(edit);
    }

    // Changes the save of a game that has quit, and gives a run for its next start.
    public HostRun EditSave(Action<JsonObject> edit)
    {
        string file = Path.Combine(SaveFolder, "user_profile_4.dat");
        JsonObject save = JsonNode.Parse(File.ReadAllText(file)).AsObject();
        edit(save);
        File.WriteAllText(file, save.ToJsonString());
        return new HostRun(SaveFolder);
    }

    public void Dispose()
    {
        if (mProcess != null && !mProcess.HasExited) { mProcess.Kill(); mProcess.WaitForExit(); }
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }
}
