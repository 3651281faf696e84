using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Holds a unit procedure's comments, conditional logic and standard statements. Comments and
    /// StandardStatements are SortedDictionary keyed by int, so they enumerate in ascending key
    /// order. ConditionalLogic keeps insertion order.
    /// </summary>
    [Serializable]
    public class DataUnitProcedure : DataEntityBase
    {
        //<summary>
        //This field holds the name of the Unit Procedure / template
        //</summary>
        public string Name { get; set; }

        //<summary>
        //This field holds the Unit Procedure Id
        //</summary>
        public int UnitProcedureID;

        //<summary>
        //This field holds the equipment unit associated with this unit procedure
        //</summary>
        public int PrimaryEquipmentUnitID { get; set; }

        public int UnitProcedureSequenceNumber { get; set; }

        public ALTAVANProjectNamesLocations ALTAVANProjectNamesLocations { get; set; }

        public object DOPLoading = new object();

        public bool bIsLoaded = false;

        // to accommodate procedure comments, conditional logic & std statements
        public SortedDictionary<int, DataComment> Comments = new SortedDictionary<int, DataComment>();        
        public List<DataUPConditionalLogic> ConditionalLogic = new List<DataUPConditionalLogic>();
        public SortedDictionary<int, DataUPStandardStatements> StandardStatements = new SortedDictionary<int, DataUPStandardStatements>();
   
        public DataUnitProcedure()
        {            
        }
    }
}
