/*
 * Holds the package and command-set GUIDs as string constants, plus the command-set GUID parsed
 * into a Guid.
 */
using System;

namespace SelsaRen.SelsaRenAnalyze_Package
{
    /// <summary>
    /// Container for GUIDs used 
    /// </summary>
    static class GuidList
    {
        public const string guidSelsaRenAnalyze_PackagePkgString = "7b7f6ba8-ffd9-41f9-ad08-7768f5234a4b";
        public const string guidSelsaRenAnalyze_PackageCmdSetString = "6abcc9aa-d28e-44f3-8268-3062f11fdc07";

        /// <summary>
        /// Parsed once when the class is first used, from the command-set string above.
        /// </summary>
        public static readonly System.Guid guidSelsaRenAnalyze_PackageCmdSet = new System.Guid(guidSelsaRenAnalyze_PackageCmdSetString);
    };
}
