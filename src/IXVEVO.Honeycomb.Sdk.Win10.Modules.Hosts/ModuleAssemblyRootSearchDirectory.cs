namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Enumeration of module assemblies root search directories.
    /// </summary>
    public enum ModuleAssemblyRootSearchDirectory
    {
        /// <summary>
        /// The folder holding the entry assembly, that is, the application's own folder. Members
        /// follow the order of the base folders listed.
        /// </summary>
        EntryAssembly,

        /// <summary>
        /// Another name for <see cref="EntryAssembly"/>, the name the locator uses.
        /// </summary>
        ApplicationDirectory = EntryAssembly,

        /// <summary>
        /// The %PROGRAMDATA% directory.
        /// </summary>
        CommonApplicationData,

        /// <summary>
        /// The %PROGRAMFILES% directory.
        /// </summary>
        ProgramFiles,

        /// <summary>
        /// The %PROGRAMFILES% (x86) directory.
        /// </summary>
        ProgramFilesX86,
    }
}
