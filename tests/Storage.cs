/*
 * Gives each test its own temporary folder for the app's storage and publishes its path in the
 * MEETME_STORAGE environment variable on construction. Read, Exists and Write all use one fixed
 * subfolder of Root, and Dispose deletes the whole tree.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App1.Tests
{
    /// <summary>
    /// Points the app's local storage at a fresh folder for one test.
    /// </summary>
    public class Storage : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "meetme-" + Guid.NewGuid().ToString("N"));

        public Storage()
        {
            Environment.SetEnvironmentVariable("MEETME_STORAGE", Root);
        }

        public string Read(string file)
        {
            return File.ReadAllText(Path.Combine(Root, "RalbevoMeetMe", file));
        }

        public bool Exists(string file)
        {
            return File.Exists(Path.Combine(Root, "RalbevoMeetMe", file));
        }

        public void Write(string file, string text)
        {
            // File.WriteAllText does not create folders, so the subfolder is created first.
            Directory.CreateDirectory(Path.Combine(Root, "RalbevoMeetMe"));
            File.WriteAllText(Path.Combine(Root, "RalbevoMeetMe", file), text);
        }

        public void Dispose()
        {
            // Recursive delete removes the subfolder and any files the app wrote.
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }
}
