/*
 * Represents one runtime instance of a TypeGroup definition, reading GroupID, Name and HelpId
 * through to that definition, while holding its own element list, group index, database ID and an
 * untyped recipe-text object. DataOperation fills DataElements and keys elements by GroupID plus
 * GroupIndex.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    [Serializable]
    public class DataGroup : DataEntityBase
    {
        private long lDatabaseID;
        private int lGroupIndex;
        private TypeGroup tg;
        private List<DataElement> lstDataElements;
        private object oAssociatedDataRecipeText = null;

        public object AssociatedDataRecipeText
        {
            get { return oAssociatedDataRecipeText; }
            set { oAssociatedDataRecipeText = value; }
        }


        /// <summary>
        /// The source group must be non-null, because GroupID, Name and HelpId dereference it on
        /// every read.
        /// </summary>
        public DataGroup(TypeGroup tgSource)
        {
            tg = tgSource;
            lstDataElements = new List<DataElement>();
        }

        #region Public Properties

        public long DatabaseID
        {
            get { return lDatabaseID; }
            set { lDatabaseID = value; }

        }

        /// <summary>
        /// Returns the live list created in the constructor, so callers add elements to it directly
        /// rather than through this class.
        /// </summary>
        public List<DataElement> DataElements
        {
            get { return lstDataElements; }
        }
        public int GroupID
        {
            get { return tg.GroupID; }
        }

        public int GroupIndex
        {
            get { return lGroupIndex; }
            set { lGroupIndex = value; }
        }

        public string Name
        {
            get { return tg.Name; }
        }

        public string HelpId
        {
            get { return tg.HelpId; }
        }
        #endregion
    }
}
