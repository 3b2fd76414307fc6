/*
 * Runs the host in-process for tests. Input lines are joined into one stdin text, and everything
 * the host prints is captured and returned. The data folder reaches the host only through a
 * process-wide environment variable.
 */
using System;
using System.IO;

/// <summary>Runs the host as a user does: the given input lines on stdin, stdout returned.</summary>
public static class HostRun
{
    public static string NewDataFolder()
    {
        // A fresh GUID per call gives each test its own folder. It is only named here, not
        // created.
        var folder = Path.Combine(Path.GetTempPath(), "ourgalaxy-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable(Host.DataFolderVariable, folder);
        return folder;
    }

    public static string Run(params string[] lines) => RunIn(NewDataFolder(), lines);

    /// <summary>
    /// Setting the variable again means a folder from NewDataFolder can be reused across runs, so a
    /// later run sees files saved by an earlier one.
    /// </summary>
    public static string RunIn(string dataFolder, params string[] lines)
    {
        Environment.SetEnvironmentVariable(Host.DataFolderVariable, dataFolder);
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            Host.Run(new StringReader(string.Join("\n", lines)));
        }
        finally
        {
            // Console.Out is restored in finally, so a throwing run cannot leave later tests
            // writing into this StringWriter.
            Console.SetOut(stdout);
        }
        return output.ToString();
    }
}
