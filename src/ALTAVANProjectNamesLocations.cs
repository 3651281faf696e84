using System;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The files of an editor project that the data types read.
    /// </summary>
    [Serializable]
    public class ALTAVANProjectNamesLocations
    {
        /// <summary>
        /// The language database that holds the static lists (TblStaticListLibrary).
        /// </summary>
        public string FullPathLanguageDatabase { get; set; }
    }
}
