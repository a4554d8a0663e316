using System;
using System.IO;
using Xunit;

// The logger, the BA's log and the console are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A temporary folder for one test, removed afterwards.
    /// </summary>
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N"));

        public TempDir() { Directory.CreateDirectory(Path); }

        public string File(string name, string text = null)
        {
            string path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            if (text != null) System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }

    /// <summary>
    /// Mono's registry for this test run and the processes it starts; Mono reads the path once.
    /// </summary>
    public static class TestRegistry
    {
        public static readonly string Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "registry" + Guid.NewGuid().ToString("N"));

        static TestRegistry() { Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder); }
    }

    public static class ConsoleCapture
    {
        /// <summary>
        /// Runs body and returns what it wrote to the console.
        /// </summary>
        public static string Run(Action body)
        {
            TextWriter old = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try { body(); } finally { Console.SetOut(old); }
            return writer.ToString();
        }
    }
}
