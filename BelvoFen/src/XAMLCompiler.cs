/*
 * Compiles one XAML page to BAML by running WPF's MarkupCompilePass1 build task in-process, with
 * output going to a fresh temporary folder. The first .baml file found there is copied into the
 * caller's stream. A nested build engine receives the task's error and warning events and appends
 * them to the shared info text, which GetInfo returns and clears. The temporary folder is deleted
 * whether compilation succeeds or throws.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Tasks.Windows;
using Microsoft.Build.Utilities;

namespace BelvoFen
{
    /// <summary>
    /// Compiles one .xaml file to markup (BAML) with WPF's own markup compiler, run in-process in a
    /// temporary folder. WPF types stay inside the method bodies, so where WPF is missing only
    /// Save fails.
    /// </summary>
    public class XAMLCompiler
    {
        private string info = "";

        /// <summary>
        /// Returns the collected compiler messages and clears them.
        /// </summary>
        public string GetInfo()
        {
            // Reading and then resetting means each call returns only what was logged since the
            // previous call.
            string tmp = info;
            info = "";
            return tmp;
        }

        public void Save(string xamlFileName, Stream output, string assemblyName, string culture)
        {
            // A random name gives each call its own empty folder, so the later *.baml search
            // cannot find files left by another run.
            string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDir);
            try
            {
                MarkupCompilePass1 compiler = new MarkupCompilePass1();
                compiler.BuildEngine = new BuildEngine(this);
                compiler.AssemblyName = assemblyName;
                compiler.Language = "C#";
                compiler.LanguageSourceExtension = ".cs";
                compiler.OutputType = "library";
                compiler.UICulture = culture;
                compiler.OutputPath = tempDir + Path.DirectorySeparatorChar;
                compiler.PageMarkup = new ITaskItem[] { new TaskItem(Path.GetFullPath(xamlFileName)) };
                // The assemblies that define the markup's types, as a WPF project references them.
                compiler.References = new ITaskItem[]
                {
                    new TaskItem(typeof(object).Assembly.Location),
                    new TaskItem(typeof(Uri).Assembly.Location),
                    new TaskItem(typeof(System.Windows.DependencyObject).Assembly.Location),
                    new TaskItem(typeof(System.Windows.UIElement).Assembly.Location),
                    new TaskItem(typeof(System.Windows.Window).Assembly.Location),
                    new TaskItem(typeof(System.Xaml.XamlReader).Assembly.Location)
                };
                // A false result aborts the call; the task's reasons have already been appended to
                // info, so read GetInfo after catching the exception.
                if (!compiler.Execute())
                    throw new Exception("Markup compilation of \"" + xamlFileName + "\" failed");
                // Every subfolder is searched. Since only one page is compiled, the first match is
                // taken.
                string[] bamlFiles = Directory.GetFiles(tempDir, "*.baml", SearchOption.AllDirectories);
                if (bamlFiles.Length == 0)
                    throw new Exception("Markup compilation of \"" + xamlFileName + "\" gave no markup");
                // Writing starts at output's current position, and output is not rewound here, so
                // the caller must seek before reading it.
                using (FileStream baml = File.OpenRead(bamlFiles[0]))
                    baml.CopyTo(output);
            }
            finally
            {
                // This runs after success or an exception, and the recursive delete also removes
                // the task's intermediate files.
                Directory.Delete(tempDir, true);
            }
        }

        /// <summary>
        /// The least build engine the compiler task needs: it collects the task's messages.
        /// </summary>
        private sealed class BuildEngine : IBuildEngine
        {
            private readonly XAMLCompiler owner;
            public BuildEngine(XAMLCompiler owner) { this.owner = owner; }
            public bool ContinueOnError { get { return false; } }
            public int LineNumberOfTaskNode { get { return 0; } }
            public int ColumnNumberOfTaskNode { get { return 0; } }
            public string ProjectFileOfTaskNode { get { return ""; } }
            /// <summary>
            /// Errors and warnings become "File(Line): Message" lines in the owner's info; plain
            /// messages and custom events are discarded.
            /// </summary>
            public void LogErrorEvent(BuildErrorEventArgs e) { owner.info += "Error! " + e.File + "(" + e.LineNumber + "): " + e.Message + Endl.endl; }
            public void LogWarningEvent(BuildWarningEventArgs e) { owner.info += "Warning: " + e.File + "(" + e.LineNumber + "): " + e.Message + Endl.endl; }
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            /// <summary>
            /// Requests to build other project files are refused by returning false.
            /// </summary>
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
        }
    }
}
