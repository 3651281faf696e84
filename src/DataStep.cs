using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.Types
{
    [Serializable]
    public class DataStep : INotifyPropertyChanged
    {
        //==========================================
        // Raise event on PropertyChanged
        //==========================================
        public event PropertyChangedEventHandler PropertyChanged;

        //Private Variables
        private String name = "";
        /// <summary>
        /// Start as empty strings, so a new step returns non-null Name and Version until null is
        /// assigned.
        /// </summary>
        private string version = "";

        //Public Variables

        public int ActivityCoefficientModelID;
        /// <summary>
        /// Created here so callers can add items without null checks.
        /// </summary>
        public List<RecipeNode> lstRecipeNode = new List<RecipeNode>();
        /// <summary>
        /// Kept sorted by key, so enumeration yields comments in ascending key order; adding an
        /// existing key throws ArgumentException.
        /// </summary>
        public SortedDictionary<int, DataComment> Comments = new SortedDictionary<int, DataComment>();
        public List<DataStepActivityCoefficient> ActivityCoefficients = new List<DataStepActivityCoefficient>();

        /// <summary>
        /// Constructor for DataStep Class
        /// </summary>
        public DataStep()
        {
        }

        //Public Properties

        /// <summary>
        /// Name of the DataStep
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;

                // The string must match the property name exactly or bound views will not refresh.
                // It is raised on every assignment, even when the value is unchanged.
                NotifyPropertyChanged("Name");
            }
        }

        public long StepID { get; set; }

        /// <summary>
        /// ALTAVAN Project
        /// </summary>
        public ALTAVANProjectNamesLocations ALTAVANProjectNamesLocations
        {
            get; set;
        }

        /// <summary>
        /// Version of the DataStep
        /// </summary>
        public String Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;

                // Name and Version are the only properties that notify; changes to the others
                // reach bound views only when they reread.
                NotifyPropertyChanged("Version");
            }
        }

        /// <summary>
        /// Plant Id which the Step is assocaited with
        /// </summary>
        public Int32 PlantID
        {
            get; set;
        }

        /// <summary>
        /// Identifies the Intermediate which is designated as the key input of this Step
        /// </summary>
        public Int32 KeyInputIntermediateID { get; set; }

        /// <summary>
        /// Identifies the Intermediate which is designated as the key output of this Step
        /// </summary>
        public Int32 KeyOutputIntermediateID { get; set; }


        /// <summary>
        /// Identifies the U.O.M Set of the Input Intermediate
        /// </summary>
        public long InputUnitOfMeasureSetID { get; set; }

        /// <summary>
        /// Identifies the U.O.M Set of the Output Intermediate
        /// </summary>
        public long OutputUnitOfMeasureSetID { get; set; }


        /// <summary>
        /// Flag to identify if the Step is a cleaning step
        /// </summary>
        public Boolean bCleaningStep { get; set; }
        public DateTime StartTime {get;set;}

        public string OpInstructionTemplateFullPath
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike the key IDs, so an unset value stays null instead of 0.
        /// </summary>
        public int? SecondInputIntermediateID { get; set; }

        public int? ThirdInputIntermediateID { get; set; }

        public int? SecondOutputIntermediateID { get; set; }

        public int? ThirdOutputIntermediateID { get; set; }
        public int? Cell1ID { get; set; }
        public int? Cell2ID { get; set; }

        /// <summary>
        /// Contains the value for "Batch size basis".
        /// </summary>
        public string BatchSizeBasis { get; set; }

        public DataProcess Process { get; set; }

        //=========================================================================
        // Notifies bindings about changed properties in the DataStep object,
        // so that a Datagrid can look up the new value on each property.
        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event field is null, and invoking it would throw
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
