/*
 * Turns command-line switches into a CommandLine object, copies its detail flag onto BelvoFen, and
 * creates the working folder and the assembly's folder. It then runs either extraction or a
 * satellite build and prints the log from GetLastError. A folder-creation failure is printed but
 * does not stop the run, and the bool results of both operations are not used.
 */
using System;
using System.IO;

namespace BelvoFen
{
    class Program
    {
        static void Main(string[] args)
        {
            BelvoFen belvoFen = new BelvoFen();
            // CommandLine is built outside the try below, so an unknown switch ends the program
            // with its exception.
            CommandLine cmd = new CommandLine(args);
            belvoFen.DetailErrorMode = cmd.DetailOut;
            try
            {
                if (!Directory.Exists(cmd.WorkingDir)) Directory.CreateDirectory(cmd.WorkingDir);
                // The assembly's folder is created only when the path has one; a bare file name
                // uses the current directory.
                if (!String.IsNullOrEmpty(Path.GetDirectoryName(cmd.AssemblyFileName)) && !Directory.Exists(Path.GetDirectoryName(cmd.AssemblyFileName))) Directory.CreateDirectory(Path.GetDirectoryName(cmd.AssemblyFileName));
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // Extract is false unless "e" was given, so compiling is the default.
            if(cmd.Extract)
            {
                belvoFen.ExtractResourceFiles(cmd.AssemblyFileName, cmd.WorkingDir);
                Console.WriteLine(belvoFen.GetLastError());
            }
            else
            {
                belvoFen.CompileSatelliteAssembly(cmd.AssemblyFileName, cmd.WorkingDir, cmd.DelimitedFilesList, cmd.Culture, cmd.PrivateResources, cmd.PublicKeyFile, cmd.AsmVersion);
                Console.WriteLine(belvoFen.GetLastError());
            }
        }

        private sealed class CommandLine
        {
            /// <summary>
            /// Entries ending in ':' take a value after the colon. Each entry's position is the
            /// case number in the constructor's switch, so the order must stay in step with it.
            /// </summary>
            private String[] allcommands = { "asm:", "dir:", "cul:", "list:", "key:", "priv", "e", "c", "q", "v:" };
            /// <summary>
            /// Matches the whole switch name, ignoring case, and returns -1 for no match, which the
            /// constructor rejects.
            /// </summary>
            private int GetOptionIndex(string opt)
            {
                for (int i = 0; i < allcommands.Length; ++i)
                {
                    if (String.Compare(opt, allcommands[i], true) == 0) return i;
                };
                return -1;
            }
            /// <summary>
            /// Only a trailing quote is removed, e.g. C:\out" becomes C:\out; an empty string is
            /// returned unchanged.
            /// </summary>
            private string DequotStr(string Str)
            {
                if (Str.EndsWith(@""""))
                {
                    return Str.Substring(0, Str.Length-1);
                }
                else return Str;
            }
            internal String AssemblyFileName = "";
            internal String WorkingDir = "";
            internal String Culture = "";
            internal String DelimitedFilesList = "";
            internal String PublicKeyFile = "";
            internal Boolean PrivateResources = false;
            internal Boolean Extract = false;
            internal Boolean DetailOut = false;
            /// <summary>
            /// Stays null unless "v:" is given; the satellite build then fails when parsing the
            /// version.
            /// </summary>
            internal string AsmVersion;



            
            /// <summary>
            /// Each argument is split at its first colon, e.g. "asm:out\App.dll" gives "asm:" and
            /// the value "out\App.dll". A later repeat of a switch overwrites the earlier one. A
            /// flag written with a colon, or a value switch without one, does not match and throws.
            /// </summary>
            public CommandLine(String[] args)
            {
                for (int i = 0; i < args.Length; ++i)
                {
                    String opt = args[i];
                    String lopt = "";
                    int idx = opt.IndexOf(':');
                    if (idx >= 0) lopt = opt.Substring(0, idx + 1);
                    else lopt = opt;
                    // The index now points just past the colon; with no colon it becomes 0, which
                    // only the flag cases reach and they ignore it.
                    idx++;
                    switch (GetOptionIndex(lopt))
                    {
                        case 0: AssemblyFileName = opt.Substring(idx, opt.Length - idx); break;
                        case 1: WorkingDir = opt.Substring(idx, opt.Length - idx); break;
                        case 2: Culture = opt.Substring(idx, opt.Length - idx); break;
                        case 3: DelimitedFilesList = opt.Substring(idx, opt.Length - idx); break;
                        case 4: PublicKeyFile = opt.Substring(idx, opt.Length - idx); break;
                        case 5: PrivateResources = true; break;
                        case 6: Extract = true; break;
                        // "e" and "c" set the same field, so whichever comes last wins.
                        case 7: Extract = false; break;
                        // "q" turns on detailed exception text in BelvoFen's log.
                        case 8: DetailOut = true;break;
                        case 9: AsmVersion = opt.Substring(idx, opt.Length - idx); break;
                        default: throw new Exception("Invalid parametrs");
                    }
                }
                AssemblyFileName = DequotStr(AssemblyFileName);
                // A separator is always appended, because the satellite build joins this folder
                // directly with a file name when it looks for .xml_baml files.
                WorkingDir = DequotStr(WorkingDir) + Path.DirectorySeparatorChar;
                PublicKeyFile = DequotStr(PublicKeyFile);
            }
        }
    }
}
