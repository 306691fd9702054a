/*
 * Turns search parameters into absolute directories, each one required to stay under its root, and
 * recursively lists the files ending in .honeycomb.dll in each directory. FindModuleAssemblyPaths
 * and GetModuleAssemblySearchDirectories are both iterators, so nothing runs until the caller
 * enumerates. Each directory is validated just before it is searched, and one result is yielded
 * for each directory that exists. Invalid parameters and missing directories are logged and
 * skipped. An entry assembly or application directory that cannot be found, or an undefined root
 * value, throws out of the enumeration. PathIsNotDisallowedReparseTag drops files carrying certain
 * reparse tags, using the Win32 FindFirstFileW call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using EnumsNET;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using Serilog.Events;
using TerraFX.Interop;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// <see cref="IModuleAssemblyLocator" /> implementation.
/// </summary>
public sealed class ModuleAssemblyLocator : IModuleAssemblyLocator
{
    private readonly IHostLogger _hostLogger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleAssemblyLocator" /> class.
    /// </summary>
    /// <param name="hostLogger">
    /// <see cref="IHostLogger" /> implementation.
    /// </param>
    public ModuleAssemblyLocator(IHostLogger hostLogger)
    {
        _hostLogger = hostLogger;
    }

    /// <inheritdoc />
    public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(IEnumerable<ModuleAssemblySearchParameters> searchParameters)
    {
        // Because this method is an iterator, this line and everything after it run only on the
        // first MoveNext.
        _hostLogger.Information("Verifying module assembly search parameters");
        // The directories are produced lazily, so validating one directory and searching it take
        // turns.
        IEnumerable<String> directories = GetModuleAssemblySearchDirectories(searchParameters);

        foreach (String searchDirectory in directories)
        {
            _hostLogger.Information("Search directory {SearchDirectory} will be searched for module assemblies", searchDirectory);
            _hostLogger.Verbose("Determining if search directory {SearchDirectory} exists", searchDirectory);

            // A missing directory yields no result, so the caller can get fewer results than
            // parameters.
            if (!Directory.Exists(searchDirectory))
            {
                _hostLogger.Warning("Search directory {SearchDirectory} not found", searchDirectory);
                continue;
            }

            // Only files ending in .honeycomb.dll count as module assemblies; subfolders are
            // searched too, except those the process may not read.
            const String searchPattern = "*.honeycomb.dll";
            _hostLogger.Verbose("Recursively searching {SearchDirectory} for module assemblies with the search pattern {SearchPattern}", searchDirectory, searchPattern);

            // AttributesToSkip = 0 drops the default skipping of hidden and system files, so those
            // are found too. Each returned path starts with searchDirectory, which is already
            // absolute.
            ImmutableArray<String> moduleAssemblyPaths = Directory.GetFiles(searchDirectory, searchPattern, new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 })
                                                                  .Where(PathIsNotDisallowedReparseTag)
                                                                  .ToImmutableArray();

            _hostLogger.Information("Search directory {SearchDirectory} contains {Count} module assembly/assemblies", searchDirectory, moduleAssemblyPaths.Length);

            // Checked first so the per-path loop is skipped entirely when verbose logging is off.
            if (_hostLogger.IsEnabled(LogEventLevel.Verbose))
            {
                foreach (String path in moduleAssemblyPaths)
                {
                    _hostLogger.Verbose("Found module assembly at {Path}", path);
                }
            }

            // Two parameters that resolve to the same directory yield two results with the same
            // paths; the loader skips the second copy because it keys by path.
            yield return new ModuleAssemblySearchResults(searchDirectory, searchPattern, moduleAssemblyPaths.Distinct());
        }
    }

    /// <summary>
    /// Resolves each parameter to a full directory path and yields it only if the path is or lies
    /// under its root.
    /// </summary>
    private IEnumerable<String> GetModuleAssemblySearchDirectories(IEnumerable<ModuleAssemblySearchParameters> searchParameters)
    {
        foreach (ModuleAssemblySearchParameters moduleAssemblySearchParameters in searchParameters)
        {
            // A relative directory that is fully qualified is rejected. A null one means the root
            // itself is searched.
            if (moduleAssemblySearchParameters.RelativeDirectory is not null && Path.IsPathFullyQualified(moduleAssemblySearchParameters.RelativeDirectory))
            {
                _hostLogger.Error("Search parameters @{SearchParameters} specifies a fully-qualified directory", moduleAssemblySearchParameters);
                continue;
            }

            String rootSearchDirectory;

            // The application directory is the folder of the entry assembly's file.
            if (moduleAssemblySearchParameters.RootSearchDirectory == ModuleAssemblyRootSearchDirectory.ApplicationDirectory)
            {
                Assembly? entryAssembly = Assembly.GetEntryAssembly();

                if (entryAssembly is null)
                {
                    // Unlike invalid parameters, this throws and ends the enumeration instead of
                    // skipping one parameter.
                    ExceptionHelper.ThrowInvalidOperationException("Unable to determine entry assembly.");
                }

                String? applicationDirectory = Path.GetDirectoryName(entryAssembly.Location);

                if (applicationDirectory is null)
                {
                    ExceptionHelper.ThrowInvalidOperationException("Unable to determine application directory.");
                }

                rootSearchDirectory = applicationDirectory;
            }
            else
            {
                // The other roots come from Environment.GetFolderPath for the matching special
                // folder.
                switch (moduleAssemblySearchParameters.RootSearchDirectory)
                {
                    case ModuleAssemblyRootSearchDirectory.CommonApplicationData:
                    {
                        rootSearchDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        break;
                    }
                    case ModuleAssemblyRootSearchDirectory.ProgramFiles:
                    {
                        rootSearchDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        break;
                    }
                    case ModuleAssemblyRootSearchDirectory.ProgramFilesX86:
                    {
                        rootSearchDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                        break;
                    }
                    default:
                    {
                        // The helper throws for any value not handled above. The null! assignment
                        // only satisfies C#'s definite-assignment rule for the code after the
                        // switch.
                        ExceptionHelper.ThrowArgumentOutOfRangeException(nameof(moduleAssemblySearchParameters.RootSearchDirectory), moduleAssemblySearchParameters.RootSearchDirectory);
                        rootSearchDirectory = null!;
                        break;
                    }
                }
            }

            // GetFullPath resolves "." and ".." segments, so the containment test below sees the
            // real target. With root R and relative "Vendor\Modules" the result is
            // R\Vendor\Modules; with "..\Other" it is a sibling of R and is rejected below.
            String searchDirectory = Path.GetFullPath(moduleAssemblySearchParameters.RelativeDirectory is not null ? Path.Join(rootSearchDirectory, moduleAssemblySearchParameters.RelativeDirectory) : rootSearchDirectory);

            var searchDirectoryIsOrIsChildOfRootSearchDirectory = false;

            try
            {
                // A root this machine does not have (an empty special folder) fails here and is
                // skipped like any other invalid parameter.
                var rootSearchDirectoryInfo = new DirectoryInfo(rootSearchDirectory);
                var searchDirectoryInfo = new DirectoryInfo(searchDirectory);

                // Walks from the search directory up through its parents until a name equals the
                // root's full name or the drive root is passed. The comparison is ordinal, so
                // letter case must match.
                for (DirectoryInfo? directoryInfo = searchDirectoryInfo;
                     directoryInfo is not null;
                     directoryInfo = directoryInfo.Parent)
                {
                    if (directoryInfo.FullName == rootSearchDirectoryInfo.FullName)
                    {
                        searchDirectoryIsOrIsChildOfRootSearchDirectory = true;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                _hostLogger.Error(exception, "Failed to test validity of @{SearchParameters} search parameters", moduleAssemblySearchParameters);
                continue;
            }

            // Reached when the walk ended without a match, meaning ".." segments led outside the
            // root.
            if (!searchDirectoryIsOrIsChildOfRootSearchDirectory)
            {
                _hostLogger.Error("Search parameters @{SearchParameters} relative directory is not rooted by its accompanying root search directory", moduleAssemblySearchParameters);
                continue;
            }

            // Only directories that passed every check above are searched.
            yield return searchDirectory;
        }
    }

    /// <summary>
    /// Returns true to keep a path. Files without the ReparsePoint attribute are kept at once; for
    /// the rest, FindFirstFileW is used because its find data reports the file's reparse tag in
    /// dwReserved0.
    /// </summary>
    private unsafe Boolean PathIsNotDisallowedReparseTag(String path)
    {
        if (!File.GetAttributes(path).HasAnyFlags(FileAttributes.ReparsePoint))
        {
            _hostLogger.Verbose("No reparse point detected for potential module assembly {Path}", path);
            return true;
        }

        var findData = new WIN32_FIND_DATAW();

        IntPtr hFind;

        // fixed pins the string for the native call, and .NET strings are stored with a
        // terminating null character, so the pointer is a valid wide C string.
        fixed (Char* pFileName = path)
        {
            hFind = Windows.FindFirstFileW((ushort*)pFileName, &findData);
        }

        // -1 is INVALID_HANDLE_VALUE. A file whose tag cannot be read is excluded, not kept.
        if (new IntPtr(-1) == hFind)
        {
            _hostLogger.Warning("Skipping potential module assembly {Path} because it could not be determined whether it has a disallowed reparse tag", path);
            return false;
        }

        // Only the filled findData is needed, so the search handle is closed right away.
        Windows.FindClose(hFind);

        String? tag = null;

        // Tags listed here exclude the file; any other reparse tag leaves tag null and the file is
        // kept.
        switch (findData.dwReserved0)
        {
            case IO_REPARSE_TAG.IO_REPARSE_TAG_MOUNT_POINT:
            {
                tag = "mount point";
                break;
            }
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_1:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_2:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_3:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_4:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_5:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_6:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_7:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_8:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_9:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_A:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_B:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_C:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_D:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_E:
            case IO_REPARSE_TAG.IO_REPARSE_TAG_CLOUD_F:
            {
                tag = "cloud";
                break;
            }
            case IO_REPARSE_TAG.IO_REPARSE_TAG_GLOBAL_REPARSE:
            {
                tag = "global";
                break;
            }
            case IO_REPARSE_TAG.IO_REPARSE_TAG_SYMLINK:
            {
                tag = "symbolic link";
                break;
            }
        }

        if (tag is null)
        {
            return true;
        }

        _hostLogger.Warning("Skipping potential module assembly {Path} because it has a " + tag + " reparse tag", path);
        return false;
    }

    /// <summary>
    /// Named constants compared against dwReserved0; they are declared here under the Windows
    /// IO_REPARSE_TAG names.
    /// </summary>
    private static class IO_REPARSE_TAG
    {
        public const UInt32 IO_REPARSE_TAG_MOUNT_POINT = 0xA0000003;
        public const UInt32 IO_REPARSE_TAG_SYMLINK = 0xA000000C;
        public const UInt32 IO_REPARSE_TAG_GLOBAL_REPARSE = 0xA0000019;
        public const UInt32 IO_REPARSE_TAG_CLOUD = 0x9000001A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_1 = 0x9000101A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_2 = 0x9000201A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_3 = 0x9000301A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_4 = 0x9000401A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_5 = 0x9000501A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_6 = 0x9000601A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_7 = 0x9000701A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_8 = 0x9000801A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_9 = 0x9000901A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_A = 0x9000A01A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_B = 0x9000B01A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_C = 0x9000C01A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_D = 0x9000D01A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_E = 0x9000E01A;
        public const UInt32 IO_REPARSE_TAG_CLOUD_F = 0x9000F01A;
    }

    /// <summary>
    /// Holds one directory's results. The paths are deduplicated and copied into an immutable array
    /// once, so reading ModuleAssemblyPaths later does not run the query again.
    /// </summary>
    private class ModuleAssemblySearchResults : IModuleAssemblySearchResults
    {
        public ModuleAssemblySearchResults(String moduleAssemblyRootSearchDirectory, String searchPattern, IEnumerable<string> moduleAssemblyPaths)
        {
            ModuleAssemblyRootSearchDirectory = moduleAssemblyRootSearchDirectory;
            SearchPattern = searchPattern;
            ModuleAssemblyPaths = moduleAssemblyPaths.Distinct().ToImmutableArray();
        }

        public String ModuleAssemblyRootSearchDirectory { get; }
        public String SearchPattern { get; }
        public IReadOnlyCollection<String> ModuleAssemblyPaths { get; }
    }
}
