// Stand-in for UnityEngine's static services: Input, PlayerPrefs (kept in a file), Resources,
// Debug, Application, Screen, Time and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        internal static bool _mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButtonDown(int button) => 0 == button && _mouseDown;
    }

    // Kept in the file that PLAYERPREFS names, else PlayerPrefs.txt in the working folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> _ints;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

        static Dictionary<string, int> Ints => _ints ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Ints.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            File.WriteAllLines(Path, _ints.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            Ints.Clear();
            File.Delete(Path);
        }
    }

    // Loads what Host.Asset holds in a folder and the folders below it, in the order held.
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object =>
            Host._assets.Where(a => a.Key == path || a.Key.StartsWith(path + "/")).Select(a => a.Value).OfType<T>().ToArray();
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        // Ends the host's loop.
        public static void Quit() => Host.HasQuit = true;
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    public static class Random
    {
        static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }
}
