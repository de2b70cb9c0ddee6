/*
 * The in-app command console. Commands are registered by name with a handler; lines are queued and
 * run on the next ConsoleUpdate. A line whose first word names a ConfigVar sets that var to the next
 * word, or prints it when there is none. The built-in exec runs each line of a config file, which is
 * how the saved user config is loaded. Output goes to the ConsoleGUI and to the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Unity.Sample.Core;
using UnityEngine;

public static class Console
{
    private static readonly Dictionary<string, Action<string[]>> Commands =
        new Dictionary<string, Action<string[]>>(StringComparer.OrdinalIgnoreCase);

    private static readonly List<string> PendingCommands = new List<string>();

    private static ConsoleGUI _consoleGUI;
    private static string _version = "";
    private static string _unityVersion = "";
    private static double _frameTime;

    /// <summary>
    /// Clears any earlier registration and registers the built-in commands. The GUI may be null.
    /// </summary>
    public static void Init(string version, string unityVersion, ConsoleGUI consoleGUI)
    {
        _version = version ?? "";
        _unityVersion = unityVersion ?? "";
        _consoleGUI = consoleGUI;

        Commands.Clear();
        PendingCommands.Clear();

        AddCommand("exec", CmdExec, "Executes commands from file");

        Write("Console ready. Version " + _version + " (engine " + _unityVersion + ")");
    }

    public static void Shutdown()
    {
        Commands.Clear();
        PendingCommands.Clear();
        _consoleGUI = null;
    }

    public static void AddCommand(string name, Action<string[]> method, string help)
    {
        if (Commands.ContainsKey(name))
        {
            Write("Cannot add command " + name + " twice");
            return;
        }

        Commands.Add(name, method);
    }

    public static void SetOpen(bool open)
    {
        if (_consoleGUI != null)
            _consoleGUI.SetOpen(open);
    }

    public static void SetFrameTime(double frameTime)
    {
        _frameTime = frameTime;
    }

    /// <summary>
    /// Queues a line to run on the next ConsoleUpdate.
    /// </summary>
    public static void EnqueueCommandNoHistory(string command)
    {
        PendingCommands.Add(command);
    }

    /// <summary>
    /// Takes the lines typed into the GUI, then runs every queued line in order. Lines queued while
    /// these run wait for the next update.
    /// </summary>
    public static void ConsoleUpdate()
    {
        if (_consoleGUI != null)
        {
            PendingCommands.AddRange(_consoleGUI.TakeInput());
        }

        if (PendingCommands.Count == 0)
            return;

        var commands = PendingCommands.ToArray();
        PendingCommands.Clear();

        foreach (var command in commands)
            ExecuteCommand(command);
    }

    /// <summary>
    /// Puts the version and the time since start on the GUI's status line.
    /// </summary>
    public static void ConsoleLateUpdate()
    {
        if (_consoleGUI != null)
            _consoleGUI.SetStatus(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "{0} ({1}) {2:0.000} s", _version, _unityVersion, _frameTime));
    }

    private static void Write(string message)
    {
        if (_consoleGUI != null)
            _consoleGUI.AddLine(message);
        Debug.Log(message);
    }

    private static void ExecuteCommand(string command)
    {
        var words = Tokenize(command);
        if (words.Count == 0)
            return;

        var name = words[0];
        var arguments = words.GetRange(1, words.Count - 1).ToArray();

        if (Commands.TryGetValue(name, out var found))
        {
            try
            {
                found(arguments);
            }
            catch (Exception e)
            {
                Write("Exception running " + name + ": " + e.Message);
            }
            return;
        }

        if (ConfigVar.ConfigVars.TryGetValue(name, out var configVar))
        {
            if (arguments.Length > 0)
                configVar.Value = arguments[0];
            else
                Write(configVar.name + " = \"" + configVar.Value + "\"");
            return;
        }

        Write("Unknown command: " + name);
    }

    /// <summary>
    /// Splits a line into words at white space. A word in double quotes may hold spaces, and
    /// within it a backslash escapes the next character.
    /// </summary>
    private static List<string> Tokenize(string line)
    {
        var words = new List<string>();
        var i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i]))
            {
                i++;
                continue;
            }

            var word = new StringBuilder();
            if (line[i] == '"')
            {
                i++;
                while (i < line.Length && line[i] != '"')
                {
                    if (line[i] == '\\' && i + 1 < line.Length)
                        i++;
                    word.Append(line[i]);
                    i++;
                }
                i++;
            }
            else
            {
                while (i < line.Length && !char.IsWhiteSpace(line[i]))
                {
                    word.Append(line[i]);
                    i++;
                }
            }

            words.Add(word.ToString());
        }

        return words;
    }

    /// <summary>
    /// exec FILE: runs each line of the file, skipping empty lines and // or # comments.
    /// </summary>
    private static void CmdExec(string[] arguments)
    {
        if (arguments.Length < 1)
        {
            Write("exec: no file name given");
            return;
        }

        var filename = arguments[0];
        string[] lines;
        try
        {
            lines = File.ReadAllLines(filename);
        }
        catch (Exception e)
        {
            Write("exec: could not read " + filename + ": " + e.Message);
            return;
        }

        foreach (var rawLine in lines)
        {
            var line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("//") || line.StartsWith("#"))
                continue;
            ExecuteCommand(line);
        }
    }
}
