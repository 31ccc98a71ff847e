/*
 * Runs BelvoFen end to end through its assembly entry point with command-line style arguments
 * ("asm:", "dir:", "cul:", "list:", "v:", "key:", "e", "q") and checks the console text it prints
 * and the files it writes. Each test starts with a German .resx of two strings in an "in" folder.
 * Builds write to "out", extractions to "ext", and Dispose removes the whole folder. Run captures
 * Console output around one call of Main, and Build puts the shared build arguments before each
 * test's own.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BelvoFen run as a user runs it: through Program.Main, with its printed output.
    /// </summary>
    public class BelvoFenTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own random folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public BelvoFenTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "in"));
            // The file is written when the writer is disposed, which happens here before any test
            // body runs.
            using (ResXResourceWriter writer = new ResXResourceWriter(Path.Combine(dir, "in", "App.Strings.de.resx")))
            {
                writer.AddResource("Hello", "Hallo");
                writer.AddResource("Bye", "Tschüss");
            }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static string Run(params string[] args)
        {
            // Console.Out is process-wide, so it is restored in finally even when Main throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Reflection wraps any exception from Main in a TargetInvocationException, which
                // the bad-input test unwraps.
                typeof(BelvoFen.BelvoFen).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private string Build(string asm, params string[] more)
        {
            string[] args = { "asm:" + Path.Combine(dir, "out", asm), "dir:" + Path.Combine(dir, "in"), "cul:de", "list:App.Strings.de.resx" };
            string[] all = new string[args.Length + more.Length];
            args.CopyTo(all, 0);
            more.CopyTo(all, args.Length);
            return Run(all);
        }

        [Fact]
        public void BuildsSatelliteAndExtractsItAgain()
        {
            Assert.Contains("Build satellite assembly done", Build("App.resources.dll", "v:1.0.0.0"));
            string dll = Path.Combine(dir, "out", "App.resources.dll");
            Assert.Equal("de", AssemblyName.GetAssemblyName(dll).CultureName);

            // "e" switches to extraction, and the extracted file name comes out lower-cased, as
            // the reader's path below expects.
            Assert.Contains("Extract resource from assembly done", Run("e", "asm:" + dll, "dir:" + Path.Combine(dir, "ext")));
            Hashtable entries = new Hashtable();
            using (ResXResourceReader reader = new ResXResourceReader(Path.Combine(dir, "ext", "app.strings.de.resx")))
            {
                foreach (DictionaryEntry entry in reader)
                    entries[entry.Key] = entry.Value;
            }
            Assert.Equal("Hallo", entries["Hello"]);
            Assert.Equal("Tschüss", entries["Bye"]);
        }

        [Fact]
        public void ReportsBadInputAndGoesOnWhereItCan()
        {
            // An unknown argument makes Main throw instead of printing, so the message is read
            // from the inner exception.
            Exception unknown = Assert.Throws<TargetInvocationException>(() => Run("asm:x.dll", "bogus")).InnerException;
            Assert.Equal("Invalid parametrs", unknown.Message);

            string missingAssembly = Run("e", "asm:" + Path.Combine(dir, "none.dll"), "dir:" + Path.Combine(dir, "ext"));
            Assert.DoesNotContain("done", missingAssembly);

            // A version that is not numeric fails the build and leaves no assembly file.
            Assert.DoesNotContain("done", Build("Bad.resources.dll", "v:one"));
            Assert.False(File.Exists(Path.Combine(dir, "out", "Bad.resources.dll")));

            // A missing key file is reported by path, but the build still finishes.
            string missingKey = Build("Unsigned.resources.dll", "v:1.0.0.0", "key:" + Path.Combine(dir, "none.snk"));
            Assert.Contains("Key file \"" + Path.Combine(dir, "none.snk") + "\" not found", missingKey);
            Assert.Contains("Build satellite assembly done", missingKey);
        }

        [Fact]
        public void SignsWithAKeyFile()
        {
            string key = Path.Combine(dir, "key.snk");
            // The exported private key blob is written as the .snk key file.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                File.WriteAllBytes(key, rsa.ExportCspBlob(true));

            Assert.Contains("Build satellite assembly done", Build("Signed.resources.dll", "v:1.0.0.0", "key:" + key));
            // A non-empty public key shows that the assembly was built with the key file.
            Assert.NotEmpty(AssemblyName.GetAssemblyName(Path.Combine(dir, "out", "Signed.resources.dll")).GetPublicKey());
        }

        [Fact]
        public void MarkupResxFilesShareOneResourceAndOtherResxStayApart()
        {
            // Entries that are no markup are dropped from a .g.resx; "Dialog.resx" is no .g.resx.
            foreach (string name in new[] { "One.g.resx", "Two.g.resx", "Dialog.resx" })
                using (ResXResourceWriter writer = new ResXResourceWriter(Path.Combine(dir, "in", name)))
                    writer.AddResource("Title", "Titel");
            string dll = Path.Combine(dir, "out", "Markup.resources.dll");
            // "list:" separates file names with "/".
            string output = Run("asm:" + dll, "dir:" + Path.Combine(dir, "in"), "cul:de", "list:One.g.resx/Two.g.resx/Dialog.resx", "v:1.0.0.0");
            Assert.DoesNotContain("Error!", output);
            Assert.Contains("Build satellite assembly done", output);

            Run("e", "asm:" + dll, "dir:" + Path.Combine(dir, "ext"));
            // Dialog.resx keeps its own resource, extracted as "dialog.resx", and its entry
            // survives.
            using (ResXResourceReader reader = new ResXResourceReader(Path.Combine(dir, "ext", "dialog.resx")))
                Assert.Equal("Titel", reader.Cast<DictionaryEntry>().Single(e => (string) e.Key == "Title").Value);
        }

        [Fact]
        public void DetailFlagAddsTheException()
        {
            string[] args = { "asm:" + Path.Combine(dir, "out", "Q.resources.dll"), "dir:" + Path.Combine(dir, "in"), "cul:de", "list:Missing.resx", "v:1.0.0.0" };
            string brief = Run(args);
            // Without "q" only the skipped file is named, and no exception type appears.
            Assert.Contains("Error! Skip resource file\"Missing.resx\"", brief);
            Assert.DoesNotContain("Exception", brief);

            // The same arguments with "q" appended as the sixth argument.
            string[] detailed = { args[0], args[1], args[2], args[3], args[4], "q" };
            Assert.Contains("FileNotFoundException", Run(detailed));
        }
    }
}
