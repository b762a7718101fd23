// dotnet run --project host [-- --levels DIR] [COMMANDS-FILE]
// Starts the game and plays the typed commands (from the file, or standard input), one a line; see HostGame.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string levels = null, file = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--levels" && i + 1 < args.Length) levels = args[++i];
            else file = args[i];
        }
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        bool echo = file != null || Console.IsInputRedirected;
        HostGame.Start(levels);
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            if (echo && line.Trim() != "" && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
            Console.Write(HostGame.Execute(line));
        }
        return 0;
    }
}
