/*
 * Holds one recipe entry's identifiers, text, display flags and sequence numbers, and derives a
 * numbered label from the unit procedure and operation sequence numbers. Setting ResultIcon,
 * either sequence number or UnitProcedureName raises PropertyChanged with that property's name.
 * The other setters raise nothing.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    [Serializable]
    public class RecipeNode : System.ComponentModel.INotifyPropertyChanged
    {
        public DataEntityBase deb;
        List<RecipeNode> lstrnChildren = new List<RecipeNode>();
        /// <summary>
        /// Both sequence numbers start at -1 until assigned, so an unnumbered operation node labels
        /// itself "-1.-1".
        /// </summary>
        private int unitProcedureSequenceNumber = -1;
        private int operationSequenceNumber = -1;

        private string unitProcedureName = "";

        private RecipeIconStatus m_CurrentIcon;
        private bool bIsSelected;

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        public RecipeIconStatus ResultIcon
        {
            get { return m_CurrentIcon; }
            set { m_CurrentIcon = value; NotifyPropertyChanged("ResultIcon"); }
        }


        public bool IsSelected
        {
            get { return bIsSelected; }
            // No change notification is raised here, so bound observers only see the new value
            // when they read it again.
            set { bIsSelected = value; }
        }

        public int StepID
        {
            get;
            set;
        }

        public int OperationID
        {
            get;
            set;
        }

        public int UnitProcedureID
        {
            get;
            set;
        }

        public TextRecipeType Type { get; set; }

        public TypeOperation OperationType { get; set; }

        public string RecipeText { get; set; }

        /// <summary>
        /// A visible label for the recipe node
        /// </summary>
        public string Label
        {
            get
            {
                // For example, unit procedure 2 and operation 3 give "2.3" for an operation and
                // "2." for a unit procedure. Every other Type gets an empty label.
                if (Type == TextRecipeType.Operation)
                {
                    return UnitProcedureSequenceNumber.ToString() + "." + OperationSequenceNumber.ToString();
                }

                if (Type == TextRecipeType.UnitProcedure)
                {
                    return UnitProcedureSequenceNumber.ToString() + ".";
                }

                return "";
            }
        }

        public int UnitProcedureSequenceNumber
        {
            get {
                return unitProcedureSequenceNumber;
            }
            set
            {
                // Label is computed from this value, but no notification is raised under the name
                // "Label".
                unitProcedureSequenceNumber = value;
                NotifyPropertyChanged("UnitProcedureSequenceNumber");
            }
        }

        public int OperationSequenceNumber 
        {
            get {
                return operationSequenceNumber;
            }
            set
            {
                operationSequenceNumber = value;
                NotifyPropertyChanged("OperationSequenceNumber");
            }
        }

        public int Indent { get; set; }

        public string UnitProcedureName
        {
            get { return unitProcedureName; }
            set {
                unitProcedureName = value;
                NotifyPropertyChanged("UnitProcedureName");
            }
        }

        public bool Hide
        {
            get;
            set;
        }

        public bool Breakpoint
        {
            get;
            set;
        }

        private bool _inputError = false;
        public bool InputError {
            set {
                // The value is assigned only when it differs from the current one, and no change
                // event is raised either way.
                if (value != InputError) {
                    _inputError = value;
                }
            }
            get {
                return _inputError;                
            }
        }

        public int RecipeSequenceNumber { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
