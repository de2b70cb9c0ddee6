/*
 * The app's log file. Init opens <name>.log in the given folder and hooks the engine's log event,
 * so every Debug.Log line lands there with the frame count it was written in. Assert logs an
 * error with the caller's stack when its condition is false.
 */
using System;
using System.IO;
using UnityEngine;

public static class AppDebug
{
    private static StreamWriter _logFile;
    private static int _frameCount;

    /// <summary>
    /// Opens logDirectory/logName.log. With append false the file starts empty; otherwise new lines
    /// are added after the old ones. A second Init closes the first file.
    /// </summary>
    public static void Init(string logDirectory, string logName, bool append = true)
    {
        Shutdown();

        var path = Path.Combine(logDirectory, logName + ".log");
        try
        {
            Directory.CreateDirectory(logDirectory);
            _logFile = new StreamWriter(path, append) { AutoFlush = true };
        }
        catch (Exception e)
        {
            Debug.LogError("AppDebug: could not open log file " + path + ": " + e.Message);
            return;
        }

        Application.logMessageReceived += LogCallback;
        Debug.Log("AppDebug initialized. Logging to " + path);
    }

    public static void Shutdown()
    {
        Application.logMessageReceived -= LogCallback;
        if (_logFile != null)
        {
            _logFile.Close();
            _logFile = null;
        }
    }

    public static void SetFrameCount(int frameCount)
    {
        _frameCount = frameCount;
    }

    public static void Assert(bool condition)
    {
        if (!condition)
            Debug.LogError("Assertion failed\n" + new System.Diagnostics.StackTrace(1, true));
    }

    private static void LogCallback(string message, string stackTrace, LogType type)
    {
        if (_logFile == null)
            return;

        var prefix = type == LogType.Log ? "" : type + ": ";
        _logFile.WriteLine("[" + _frameCount + "] " + prefix + message);
        if ((type == LogType.Exception || type == LogType.Error || type == LogType.Assert) &&
            !string.IsNullOrEmpty(stackTrace))
            _logFile.WriteLine(stackTrace);
    }
}
