using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Identifies a data element (or a group) of an operation, and packs that identity into one
    /// UInt64: the keys of the DataOperation dictionaries and of OperationsPropertiesContent.xml.
    /// </summary>
    /// <remarks>
    /// The packing is decimal, so that a key can be read: from the right, one digit for the type
    /// code, five for DataElementTypeID, three for GroupIndex, five for GroupTypeID and the rest
    /// for OperationTypeID. Operation 1, group 10, index 0, element 101 of type Double is
    /// 100010000001012.
    /// </remarks>
    [Serializable]
    public class Key
    {
        /// <summary>
        /// The types a key can carry, each at the index of its code.
        /// </summary>
        private static readonly string[] asTypes = new string[] { "Group", "String", "Double", "Long", "UOM" };

        public int OperationTypeID { get; set; }
        public int GroupTypeID { get; set; }
        public int GroupIndex { get; set; }
        public int DataElementTypeID { get; set; }
        public string Type { get; set; }

        public Key()
        {
        }

        public Key(UInt64 ulKey)
        {
            SetKeyValue(ulKey);
        }

        public Key(string type, int operationTypeID, int groupIndex, int groupTypeID, int dataElementTypeID)
        {
            Type = type;
            OperationTypeID = operationTypeID;
            GroupIndex = groupIndex;
            GroupTypeID = groupTypeID;
            DataElementTypeID = dataElementTypeID;
        }

        /// <summary>
        /// All five fields packed.
        /// </summary>
        public UInt64 EncodedKey
        {
            get { return Encode(GroupIndex); }
        }

        /// <summary>
        /// The packing with GroupIndex left out: the key of the element's type, shared by every
        /// instance of its group. For GroupIndex 0 it equals EncodedKey.
        /// </summary>
        public UInt64 EncodedKeySegmentType
        {
            get { return Encode(0); }
        }

        /// <summary>
        /// Unpacks a key into the fields; Type is read back as Group, String, Double, Long or UOM.
        /// </summary>
        public void SetKeyValue(UInt64 ulKey)
        {
            Type = asTypes[ulKey % 10];
            ulKey /= 10;
            DataElementTypeID = (int)(ulKey % 100000);
            ulKey /= 100000;
            GroupIndex = (int)(ulKey % 1000);
            ulKey /= 1000;
            GroupTypeID = (int)(ulKey % 100000);
            OperationTypeID = (int)(ulKey / 100000);
        }

        private UInt64 Encode(int nGroupIndex)
        {
            // The type is matched without regard to case; null or an unknown type packs as String.
            int nTypeCode = 1;
            for (int i = 0; i < asTypes.Length; i++)
            {
                if (string.Compare(asTypes[i], Type, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    nTypeCode = i;
                }
            }

            UInt64 ulKey = (UInt64)OperationTypeID;
            ulKey = ulKey * 100000 + (UInt64)GroupTypeID;
            ulKey = ulKey * 1000 + (UInt64)nGroupIndex;
            ulKey = ulKey * 100000 + (UInt64)DataElementTypeID;
            return ulKey * 10 + (UInt64)nTypeCode;
        }
    }
}
