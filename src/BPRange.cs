using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A named warning range of a DataElement row. RangeFormat tells ValidateValue how to read the
    /// bounds (2, 5, 6 or 7).
    /// </summary>
    [Serializable]
    public class BPRange
    {
        public string RangeName { get; set; }
        public int RangeFormat { get; set; }
        public double LowValue { get; set; }
        public double HighValue { get; set; }

        public override string ToString()
        {
            return RangeName + ": " + LowValue + " to " + HighValue;
        }
    }
}
