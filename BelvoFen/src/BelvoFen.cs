/*
 * Unpacks an assembly's embedded .resources sets into .resx files and writes each .baml stream
 * found in them to an .xml_baml file through BamlManager; the reverse path builds a satellite
 * resource DLL from a slash-separated list of .resx and .xaml files. Both public methods clear and
 * then build up a text log in the private error field instead of throwing. A failing item or file
 * is logged and skipped, and only failures outside those handlers return false. GetLastError hands
 * over that log and empties it, so it should be read once after each call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Globalization;
using System.Resources;
using System.Windows.Markup;
using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Xml.Schema;


#pragma warning disable 1591

namespace BelvoFen {
    public class BelvoFen
    {
        /// <summary>
        /// When true, each skip message also carries the full exception text; otherwise only the
        /// resource or file name is logged.
        /// </summary>
        private bool FDetailErrorMode = true;
        public bool DetailErrorMode { get { return FDetailErrorMode; } set { FDetailErrorMode = value; } }
        /// <summary>
        /// Starts null, so GetLastError before any operation returns null; after that it returns an
        /// empty string at worst.
        /// </summary>
        private string error = null;

        /// <summary>
        /// Returns the log built by the last operation and clears it, so a second call in a row
        /// returns "".
        /// </summary>
        public string GetLastError()
        {
            string tmp = error;
            error = "";
            return tmp;
        }

        /// <summary>
        /// A null outputDir means the assembly's own folder. Returns true even when resources were
        /// skipped, so callers must read GetLastError to see item failures.
        /// </summary>
        public bool ExtractResourceFiles(string AssemblyFileName, string outputDir)
        {
            error = "";
            try
            {
                // A reflection-only load lets the manifest resources be read without running any
                // of the assembly's code.
                Assembly asm = Assembly.ReflectionOnlyLoadFrom(AssemblyFileName);
                if (outputDir == null) outputDir = Path.GetDirectoryName(AssemblyFileName);
                if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);
                foreach (string resourceName in asm.GetManifestResourceNames())
                {
                    // A resource linked from another assembly has no data in this one, so it is
                    // passed over.
                    if ((asm.GetManifestResourceInfo(resourceName).ResourceLocation & System.Reflection.ResourceLocation.ContainedInAnotherAssembly) != 0) continue;
                    Stream stream = asm.GetManifestResourceStream(resourceName);
                    BinaryReader binReader = new BinaryReader(stream);
                    // Only streams that open with the .resources magic number are read as resource
                    // sets; other embedded files are not extracted.
                    if (binReader.ReadInt32() == ResourceManager.MagicNumber)
                    {
                        // Rewinds past the four bytes ReadInt32 consumed, because ResourceReader
                        // needs the header from the start.
                        stream.Seek(0, SeekOrigin.Begin);
                        try
                        {
                            ResourceReader resourceReader = new ResourceReader(stream);
                            System.Collections.IDictionaryEnumerator enumerator = resourceReader.GetEnumerator();
                            // The .resx is named after the resource, e.g. "App.g.resources"
                            // becomes "App.g.resx" in outputDir.
                            System.Resources.IResourceWriter writer = new ResXResourceWriter(Path.Combine(outputDir, Path.ChangeExtension(resourceName, ".resx")));
                            while (enumerator.MoveNext())
                            {
                                try
                                {
                                    if (Regex.Match(enumerator.Key.ToString(), ".baml$", RegexOptions.IgnoreCase).Success &&
                                        typeof(System.IO.Stream).IsAssignableFrom(enumerator.Value.GetType()))
                                    {
                                        // The bytes are copied into a separate MemoryStream for
                                        // the .resx, and the original stream goes on to
                                        // BamlManager.
                                        byte[] buffer = new byte[(enumerator.Value as System.IO.Stream).Length];
                                        (enumerator.Value as System.IO.Stream).Read(buffer, 0, buffer.Length);
                                        writer.AddResource(enumerator.Key.ToString(), new MemoryStream(buffer));
                                        BamlManager bamlManager = new BamlManager(enumerator.Value as System.IO.Stream, enumerator.Key.ToString(), Path.GetFileName(AssemblyFileName));
                                        // Slashes become backslashes so GetFileName drops the
                                        // folder part, e.g. key "themes/generic.baml" is saved as
                                        // "generic.xml_baml" directly in outputDir.
                                        bamlManager.SaveToFile(Path.Combine(outputDir, Path.ChangeExtension(Path.GetFileName(enumerator.Key.ToString().Replace('/', '\\')), "xml_baml")));
                                        error += bamlManager.GetInfo();
                                    }
                                    else
                                        writer.AddResource(enumerator.Key.ToString(), enumerator.Value);
                                }
                                catch (Exception ex)
                                {
                                    // A failing entry is logged and the loop moves on to the next
                                    // entry of the same set.
                                    error = error + "Error! Skip resource \"" + enumerator.Key.ToString() + "\" " + (FDetailErrorMode ? ex.ToString() : "") + Endl.endl;
                                }
                            }
                            // Generate writes the collected entries to the .resx; nothing reaches
                            // the file before this call.
                            writer.Generate();
                            writer.Close();
                        }
                        catch (Exception ex)
                        {
                            // A set that fails as a whole is logged with its target .resx path,
                            // and the next manifest resource is tried.
                            error = error + "Error! Skip file: \"" + Path.Combine(outputDir, Path.ChangeExtension(resourceName, ".resx")) + "\". " + (FDetailErrorMode ? ex.ToString() : "") + Endl.endl;
                        }
                    }
                    // Closes the readers over the stream with it.
                    stream.Close();
                }
                error = error + "Extract resource from assembly done" + Endl.endl;
                return true;
            }
            catch (Exception ex)
            {
                error = error + ex.ToString() + Endl.endl;
                return false;
            }
        }

        public bool CompileSatelliteAssembly(string FullOutFileName, string InputResxDir, string DelimitedResxFilesString, string Culture, bool Private, string PublicKey, string AsmVersion) {
            error = "";
            try {
                string[] InputFileNames = DelimitedResxFilesString.Split('/');
                AssemblyName assemblyName = new AssemblyName();
                assemblyName.Name = Path.GetFileNameWithoutExtension(FullOutFileName);
                // An unknown culture name throws and lands in the outer catch, returning false.
                assemblyName.CultureInfo = new CultureInfo(Culture);
                assemblyName.Version = new System.Version(AsmVersion);
                // If the key file exists, it signs the assembly. If it is missing, that is only
                // logged and the assembly is still built, unsigned.
                if (PublicKey != null && PublicKey != "") {
                    FileInfo KeyFile = new System.IO.FileInfo(PublicKey);
                    if (KeyFile.Exists) {
                        System.IO.FileStream KeyFileStream = System.IO.File.Open(PublicKey, System.IO.FileMode.Open);
                        assemblyName.Flags = AssemblyNameFlags.PublicKey;
                        assemblyName.KeyPair = new StrongNameKeyPair(KeyFileStream);
                        KeyFileStream.Close();
                    }
                    else
                        error += "Key file \"" + PublicKey + "\" not found" + Endl.endl;
                }
                // The assembly is defined in the output file's folder, which is where Save writes
                // it later.
                AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.ReflectionOnly, Path.GetDirectoryName(FullOutFileName));
                // The name is stripped of two extensions, e.g. "C:\out\App.resources.dll" with
                // culture "fr" gives "App" and then "App.fr.resources.dll"; the module name is
                // lower-cased.
                string SatelliteDllName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FullOutFileName)) + "." + Culture + ".resources.dll";
                ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(SatelliteDllName.ToLower(), Path.GetFileName(FullOutFileName));
                try {
                    string oldpath = Directory.GetCurrentDirectory();
                    // Relative file names are taken from the starting folder, whatever folder the
                    // loop has switched to.
                    InputResxDir = Path.Combine(oldpath, InputResxDir);
                    // Every .g.resx and .xaml in the list goes into the one ".g" resource.
                    System.Resources.IResourceWriter gResourceWriter = null;
                    foreach (string SourceResxFileName in InputFileNames) {
                        // Empty entries, e.g. from a trailing or doubled '/', are ignored.
                        if (SourceResxFileName == "") continue;
                        try {
                            // Relative references inside the source are resolved from the file's
                            // own folder, so the current directory is switched per file, from the
                            // starting folder, and restored after the loop.
                            Directory.SetCurrentDirectory(oldpath);
                            // The folder switch happens only when the entry has a folder part;
                            // bare names stay relative to the starting folder.
                            if (!String.IsNullOrEmpty(Path.GetDirectoryName(SourceResxFileName)))
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(SourceResxFileName)));
                            if (String.Compare(Path.GetExtension(SourceResxFileName), ".resx", true) == 0) {

                                System.Resources.ResXResourceReader resxReader = new ResXResourceReader(Path.Combine(InputResxDir, SourceResxFileName));
                                System.Collections.IDictionaryEnumerator resxEnum = resxReader.GetEnumerator();
                                if (Regex.Match(SourceResxFileName, @"\.g\.resx$", RegexOptions.IgnoreCase).Success) {
                                    // The shared resource is created on first need, e.g.
                                    // "App.resources.dll" with "fr" gives "app.g.fr.resources".
                                    System.Resources.IResourceWriter bamlResxWriter = gResourceWriter ?? (gResourceWriter = moduleBuilder.DefineResource((Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FullOutFileName)) + ".g." + Culture + ".resources").ToLower(), "", Private ? ResourceAttributes.Private : ResourceAttributes.Public));
                                    while (resxEnum.MoveNext()) {
                                        // Only .baml entries of a .g.resx are written; any other
                                        // entries in it are not copied.
                                        if (Regex.Match(resxEnum.Key.ToString(), ".baml$", RegexOptions.IgnoreCase).Success) {
                                            BamlManager bamlManager = new BamlManager(resxEnum.Value as System.IO.Stream, resxEnum.Key.ToString(), "");
                                            // The translated file is looked up as the working
                                            // folder plus key base name, culture and ".xml_baml",
                                            // e.g. key "views/main.baml" with "fr" gives
                                            // "<dir>main.fr.xml_baml". The name carries the
                                            // culture part, which the extracted "main.xml_baml"
                                            // does not.
                                            MemoryStream ms = bamlManager.LocalizeFromFile(InputResxDir + Path.GetFileNameWithoutExtension(resxEnum.Key.ToString()) + "." + Culture + ".xml_baml");
                                            error += bamlManager.GetInfo();
                                            bamlResxWriter.AddResource(resxEnum.Key.ToString(), ms);
                                        }
                                    }
                                }
                                else {
                                    // Every other .resx becomes its own resource named from the
                                    // file, e.g. "Strings.fr.resx" gives "strings.fr.resources".
                                    string sResourcesFile = Path.GetFileNameWithoutExtension(SourceResxFileName) + ".resources";
                                    System.Resources.IResourceWriter resourceWriter = moduleBuilder.DefineResource(sResourcesFile.ToLower(), "", Private ? ResourceAttributes.Private : ResourceAttributes.Public);
                                    while (resxEnum.MoveNext()) {
                                        try {

                                            resourceWriter.AddResource(resxEnum.Key.ToString(), resxEnum.Value);
                                        }
                                        catch (Exception ex) {
                                            // A single bad entry is logged and skipped, so the
                                            // rest of that .resx still goes in.
                                            error = error + "Error! Skip resource item\"" + resxEnum.Key.ToString() + "\" " + Endl.endl + (FDetailErrorMode ? ex.ToString() : "") + Endl.endl;
                                        }
                                    }
                                }
                            }
                            // The .xaml source is read from the starting folder, not from
                            // InputResxDir. XAMLCompiler writes into an in-memory stream and is
                            // given the output base name and culture.
                            if (String.Compare(Path.GetExtension(SourceResxFileName), ".xaml", true) == 0) {
                                MemoryStream bamlStream = new MemoryStream();
                                XAMLCompiler xamlCompiler = new XAMLCompiler();
                                xamlCompiler.Save(Path.Combine(oldpath, SourceResxFileName), bamlStream, Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FullOutFileName)), Culture);
                                // Rewinds so the resource writer reads the BAML from its first
                                // byte.
                                bamlStream.Seek(0, SeekOrigin.Begin);
                                error += xamlCompiler.GetInfo();
                                string resourceName = (Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FullOutFileName)) +
                                    ".g." + Culture + ".resources").ToLower();

                                // Uses the same name formula as the .g.resx branch, so whichever
                                // branch runs first creates the shared writer and the other reuses
                                // it.
                                System.Resources.IResourceWriter bamlResxWriter = gResourceWriter ?? (gResourceWriter = moduleBuilder.DefineResource(resourceName, "", Private ? ResourceAttributes.Private : ResourceAttributes.Public));

                                // Two extensions are stripped, so "Main.xaml" and "Main.fr.xaml"
                                // both become key "Main.baml".
                                bamlResxWriter.AddResource(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(SourceResxFileName)) + ".baml", bamlStream);
                            }
                        }
                        catch (Exception ex) {
                            // A failing input file is logged and the loop continues with the next
                            // one.
                            error = error + "Error! Skip resource file\"" + SourceResxFileName + "\" " + Endl.endl + (FDetailErrorMode ? ex.ToString() : "") + Endl.endl;
                        }
                    }
                    Directory.SetCurrentDirectory(oldpath);
                    // The writers from DefineResource are written out by this Save, which is why
                    // no Generate is called on them.
                    assemblyBuilder.Save(Path.GetFileName(FullOutFileName));
                    error += "Build satellite assembly done" + Endl.endl;
                }
                catch (Exception ex) {
                    error = error + ex.ToString() + Endl.endl;
                    return false;
                }
            }
            catch (Exception ex) {
                error = error + ex.ToString() + Endl.endl;
                return false;
            }
            return true;
        }
    }
}
