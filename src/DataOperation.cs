/*
 * Builds and holds the runtime data tree for one operation from its TypeOperation definition. The
 * constructor walks each section and subsection, recursing through DataTreeFactorGroupSet,
 * DataTreeFactorGroup and DataTreeFactorSet, which end in DataTreeFactorDataElement; that method
 * creates each DataElement, attaches it to a DataGroup, a page manager and a predicate, and
 * registers it by encoded key. The constructor then buckets elements by group key and links value
 * elements to their UOM partners. The query methods move element page and row cursors as they
 * scan. The whole graph can be written to and read from a file with BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using System.Linq;

namespace BelneLia.BatchPlus.Types
{
    [Serializable]
    public class DataOperation : DataEntityBase
    {
        #region Data Members

        /// <summary>
        /// Static, so every DataOperation shares one type manager; Deserialize and the
        /// OperationsTypeManager setter replace it for all instances at once.
        /// </summary>
        [NonSerialized]
        private static OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
        /// <summary>
        /// Supplies each element's simulation flag and validation string while
        /// DataTreeFactorDataElement builds it.
        /// </summary>
        private static OperationsPropertiesManager opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();
        public object DOPLoading = new object();

        /// <summary>
        /// Page managers by name, created on first request by GetPageManager, so every element
        /// naming the same manager shares one instance.
        /// </summary>
        public Dictionary<string, PageManager> dyPageManagers = new Dictionary<string, PageManager>();

        private int nOperationsInstanceID;
        private bool bIsChanged;
        public ALTAVANProjectNamesLocations ALTAVANProjectNamesLocations { get; set; }
        public bool bIsLoaded = false;
        //<summary>
        //Emission simulation variables
        //</summary>
        public SortedDictionary<long, EmissionObject> sdEmissionGroupPageIndex;

        //<summary>
        //Standard Data store variables
        //</summary>
        public int [] anPageManagerIndexes = null;
        /// <summary>
        /// Scratch state shared between HasStringValue and its callback
        /// HasStringValueCheckForMatch; HasStringValue resets all three at the start of each call.
        /// </summary>
        private bool bHasStringValueMatched = false;
        private string sHasStringValueToMatch = null;
        private DataElement deHasStringValueMatched = null;


        private TypeOperation to;
        private SchemeNode snScheme;
        private List<DataGroup> lstDataGroups;
        /// <summary>
        /// Group buckets whose keys have Type "Group" plus operation, group type and group index;
        /// filled only at the end of the constructor.
        /// </summary>
        private Dictionary< UInt64,List<DataElement> > dyListDataElementsByGroup;
        /// <summary>
        /// Every registered element under its full encoded key; DataTreeFactorDataElement rejects a
        /// second element with the same key.
        /// </summary>
        private Dictionary<UInt64, DataElement> dyDataElements;

        public long StepID { get; set; }
        public int OperationSequenceNumber { get; set; }

        #endregion

        // to accommodate procedure comments, conditional logic & std statements
        public DataUnitProcedure UnitProcedure = new DataUnitProcedure();     

        /// <summary>
        /// Order matters: the whole tree is built first, so lstDataGroups and dyDataElements are
        /// complete before the grouping and UOM-linking passes read them.
        /// </summary>
        public DataOperation(TypeOperation toSource)
        {
            to = toSource;
            lstDataGroups = new List<DataGroup>();
            dyDataElements = new Dictionary<ulong,DataElement>();
            dyListDataElementsByGroup = new Dictionary<ulong,List<DataElement>>();
            sdEmissionGroupPageIndex = new SortedDictionary<long, EmissionObject>();

            // Section-level members get a null list, predicate and selection value, so the
            // elements they produce are not conditional on anything.
            foreach(TypeSection ts in to.Sections)
                {
                foreach(TypeMember tm in ts.Members)
                    {
                    if(tm.MemberType == "GroupSet")
                        {
                        DataTreeFactorGroupSet(tm,null,null,null);
                        }
                    else if(tm.MemberType == "Group")
                        {
                        DataTreeFactorGroup(tm,null,null,null);

                        }
                    }
                foreach(TypeSubsection tss in ts.Subsections)
                    {
                    DataElement dePredicate = null;
                    string sSelectionValue = null ;
                    // A subsection with a DataType defines a predicate element; tss.Value is the
                    // selection value under which the subsection's members apply.
                    if(tss.DataType != null)
                        {
                        TypeGroup tg = otm.GetGroupType(tss.GroupType);
                        TypeDataElement tde = otm.GetDataElementType(tss.DataType);

                        // GroupIndex is left at its default here, so a given operation, element
                        // type and group type map to a single predicate.
                        Key k = new Key();
                        k.OperationTypeID = to.OperationID;
                        k.DataElementTypeID = tde.DataElementID;
                        k.GroupTypeID = tg.GroupID;
                        k.Type = tde.Type;

                        // Only the first subsection with this key creates the predicate and a
                        // DataGroup holding it; later subsections with the same key reuse that
                        // element as their predicate.
                        if (! DataElements.ContainsKey(k.EncodedKey) )
                            {
                            DataGroup dg = new DataGroup(tg);
                            lstDataGroups.Add(dg);
                            dePredicate = new DataElement(tde, false, false);
                            dePredicate.DataGroup = dg;
                            dg.DataElements.Add(dePredicate );
                            // Copies the same four fields set on k, so the element's own key
                            // matches the dictionary key it is stored under.
                            dePredicate.Key.OperationTypeID = k.OperationTypeID;
                            dePredicate.Key.GroupTypeID = k.GroupTypeID;
                            dePredicate.Key.Type = k.Type;
                            dePredicate.Key.DataElementTypeID = k.DataElementTypeID;


                            sSelectionValue = tss.Value;
                            DataElements.Add(k.EncodedKey, dePredicate);
                            }
                        else
                            {
                            sSelectionValue = tss.Value;
                            dePredicate = DataElements[k.EncodedKey];
                            }
                        }

                    // Nested members receive the predicate and selection value; when the
                    // subsection has no DataType both stay null and the members are unconditional.
                    foreach(TypeMember tm in tss.Members)
                       {

                        if(tm.MemberType == "GroupSet")
                            {
                                DataTreeFactorGroupSet(tm,null,dePredicate,sSelectionValue);
                            }
                        else if(tm.MemberType == "Group")
                            {
                            DataTreeFactorGroup(tm,null,dePredicate,sSelectionValue);
                            }
                        }
                    }
                }

            // Connect up some blocks of UOMs

            Key kTemp = new Key();
            // kTemp is reused for every lookup below; only the fields set inside each loop change
            // between uses.
            List<DataElement> lstdeTemp = null;
            kTemp.OperationTypeID = to.OperationID;
            kTemp.Type = "Group";
            // Two DataGroup objects with the same group type and GroupIndex share one bucket:
            // groups with GroupID 5, index 0 and GroupID 5, index 0 produce one list holding both
            // groups' elements.
            foreach (DataGroup dg in lstDataGroups)
                {
                kTemp.GroupTypeID = dg.GroupID;
                kTemp.GroupIndex = dg.GroupIndex;
                        
                // Gets or creates the bucket for this group key.
                if (dyListDataElementsByGroup.ContainsKey(kTemp.EncodedKey))
                    {
                    lstdeTemp = dyListDataElementsByGroup[kTemp.EncodedKey];
                    }
                else
                    {
                    lstdeTemp = new List<DataElement>();
                    dyListDataElementsByGroup.Add(kTemp.EncodedKey,lstdeTemp);
                    }

                foreach (DataElement de in dg.DataElements)
                    {
                    lstdeTemp.Add(de);
                    }
                }

            // Each element's key is decoded into kTemp; for Double and Long elements the Type is
            // swapped to "UOM" and, if an element exists under that key, the two are linked both
            // ways.
            foreach (DataElement de in dyDataElements.Values)
                {
                kTemp.SetKeyValue(de.Key.EncodedKey);
                // Only "Double" and "Long" elements look for a UOM partner; any other type leaves
                // AssociatedUOM untouched.
                if (kTemp.Type == "Double" || kTemp.Type == "Long")
                    {
                    kTemp.Type = "UOM";
                    if (dyDataElements.ContainsKey(kTemp.EncodedKey))
                        {
                        de.AssociatedUOM = dyDataElements[kTemp.EncodedKey];
                        dyDataElements[kTemp.EncodedKey].AssociatedValue = de;
                        }
                    }
                }
            }


        #region Methods


        /// <summary>
        /// Expands a group-set member. An information-box set gets its own DataGroup and an element
        /// built from the set's DataType, and that element becomes the predicate for everything
        /// below. Members are then walked in order, recursing into nested group sets or expanding
        /// groups.
        /// </summary>
        public void DataTreeFactorGroupSet(TypeMember tmGroupSet, List<DataElement> lstde, DataElement dePredicate, string sSelectionValue)
            {
            TypeGroupSet tgsDataGroup = otm.GetGroupSetType(tmGroupSet.GroupSetType);

            if(tgsDataGroup.UIType == TypeUIs.INFORMATIONBOX)
                { 
                TypeMember tmInformationBox = new TypeMember();
                tmInformationBox.DataType = tgsDataGroup.DataType;
                DataGroup dg = new DataGroup(tgsDataGroup);
                lstDataGroups.Add(dg);

                tmInformationBox.GroupIndex = tmGroupSet.GroupIndex;
                // The returned element replaces dePredicate for all members below; if it could not
                // be created (no DataType, unknown type or duplicate key) the children get a null
                // predicate.
                dePredicate = DataTreeFactorDataElement(tmInformationBox,dg,lstde,null,dePredicate,sSelectionValue);
                }

            TypeMember tmGroup = null;
            foreach (TypeMember tmMemberGroupSet in tgsDataGroup.Members)
                {
                tmGroup = tmMemberGroupSet;

                // The selection value carries over to later members until another radio button
                // changes it. For example, a radio member with Value "Yes" conditions itself and
                // every following member on "Yes" until the next radio member.
                if (tmMemberGroupSet.UITypeInternal == TypeUIs.RADIOBUTTON)
                    {
                    sSelectionValue = tmMemberGroupSet.Value;
                    }

                if (tmMemberGroupSet.MemberType == "GroupSet")
                    {
                    this.DataTreeFactorGroupSet(tmGroup, lstde, dePredicate, sSelectionValue);
                    }
                else if (tmMemberGroupSet.MemberType == "Group")
                    {
                    // A nonzero index on the group set is pushed down to the group member, so its
                    // DataGroup and elements take that index.
                    if (tmGroupSet.GroupIndex != 0)
                        {
                        tmGroup = tmMemberGroupSet.CreateCopy();
                        tmGroup.GroupIndex = tmGroupSet.GroupIndex;
                        }
                    DataTreeFactorGroup(tmGroup, lstde,  dePredicate, sSelectionValue);
                    }
                }
            }

        /// <summary>
        /// Creates exactly one DataGroup per call, indexed by the member's GroupIndex. "Set"
        /// members expand through DataTreeFactorSet with no page-manager override. "Data" members
        /// create an element, plus a second one when DataTypeSecond is set. Other member types are
        /// ignored.
        /// </summary>
        public void DataTreeFactorGroup(TypeMember tmGroup, List<DataElement> lstde,DataElement dePredicate, string sSelectionValue)
            {
            TypeGroup tgDataGroup = otm.GetGroupType(tmGroup.GroupType);

            DataGroup dg = new DataGroup(tgDataGroup);
            lstDataGroups.Add(dg);
            dg.GroupIndex = tmGroup.GroupIndex;


            foreach (TypeMember tmMemberGroup in tgDataGroup.Members)
                {
                if (tmMemberGroup.MemberType == "Set")
                    {
                    this.DataTreeFactorSet(tmMemberGroup,dg, lstde,null,dePredicate,sSelectionValue);
                    }
                else if (tmMemberGroup.MemberType == "Data")
                    {
                    DataTreeFactorDataElement(tmMemberGroup,dg,lstde,null,dePredicate,sSelectionValue);
                    // The second element lives in the same group, built from DataTypeSecond and
                    // UITypeUserDefinedSecond instead of the first pair.
                    if (tmMemberGroup.DataTypeSecond != null)
                        {
                        TypeMember tmSecond = tmMemberGroup.CreateCopy();
                        tmSecond.DataType = tmMemberGroup.DataTypeSecond;
                        tmSecond.UITypeUserDefined = tmMemberGroup.UITypeUserDefinedSecond;
                        DataTreeFactorDataElement(tmSecond,dg,lstde,null,dePredicate,sSelectionValue);
                        }
                    }
                }
            }

        /// <summary>
        /// Sets create no DataGroup of their own; their elements go into the caller's dg. Listbox
        /// sets collect all elements beneath them into one shared list, and other sets pass the
        /// caller's list through unchanged.
        /// </summary>
        public void DataTreeFactorSet(TypeMember tmSet, DataGroup dg, List<DataElement> lstde, string sPageManagerNameArg, DataElement dePredicate, string sSelectionValue)
            {
            TypeSet tsSet = otm.GetSetType(tmSet.SetType);
            string sPageManagerName = tmSet.PageManager;

            // A name passed in overrides the set's own, and it is passed to nested sets, so the
            // outermost named manager wins. With an outer set naming "PM1" and a nested one naming
            // "PM2", nested elements use "PM1".
            if(sPageManagerNameArg != null)
                {
                sPageManagerName = sPageManagerNameArg;
                }

            // As with group sets, an information-box set creates an element that becomes the
            // predicate for its members.
            if (tsSet.UIType == TypeUIs.INFORMATIONBOX)
                { 
                TypeMember tmInformationBox = new TypeMember();
                tmInformationBox.DataType = tsSet.DataType;
                dePredicate = DataTreeFactorDataElement(tmInformationBox,dg,lstde,sPageManagerName,dePredicate,sSelectionValue);
                }

            if(   tsSet.UIType == TypeUIs.LISTBOXSINGLECOLUMN
               || tsSet.UIType == TypeUIs.LISTBOXONECOLUMNADVANCED
               || tsSet.UIType == TypeUIs.LISTBOXSINGLECOLUMNADVANCED
                )
                {
                // One new list per listbox set; nested sets receive the same list, so the whole
                // subtree under the listbox shares it through AssociatedElements.
                List<DataElement> lstDataElementsListbox = new List<DataElement>();
                foreach (TypeMember tmMemberSet in tsSet.Members)
                    {
                    if (tmMemberSet.UITypeInternal == TypeUIs.RADIOBUTTON)
                        {
                        sSelectionValue = tmMemberSet.Value;
                        }

                    // Group sets are expanded only inside listbox sets, and they receive the
                    // listbox list but not the page-manager name.
                    if (tmMemberSet.MemberType == "GroupSet")
                        {
                        this.DataTreeFactorGroupSet(tmMemberSet, lstDataElementsListbox, dePredicate, sSelectionValue);
                        }
                    else if (tmMemberSet.MemberType == "Set")
                        {
                        DataTreeFactorSet(tmMemberSet,dg, lstDataElementsListbox, sPageManagerName, dePredicate, sSelectionValue);
                        }
                    else if (tmMemberSet.DataType != null)
                        {
                        DataTreeFactorDataElement(tmMemberSet, dg, lstDataElementsListbox, sPageManagerName, dePredicate, sSelectionValue);
                        }
                    }
                }
            else
                {
                // Outside a listbox, group-set members are skipped, and DataTypeSecond produces a
                // second element as in DataTreeFactorGroup.
                foreach (TypeMember tmMemberSet in tsSet.Members)
                    {
                    if (tmMemberSet.UITypeInternal == TypeUIs.RADIOBUTTON)
                        {
                        sSelectionValue = tmMemberSet.Value;
                        }

                    if (tmMemberSet.MemberType == "Set")
                        {
                        DataTreeFactorSet(tmMemberSet, dg, lstde,sPageManagerName,dePredicate,sSelectionValue);
                        }
                    else if (tmMemberSet.DataType != null)
                        {
                        DataTreeFactorDataElement(tmMemberSet, dg, lstde, sPageManagerName,dePredicate,sSelectionValue);
                        if (tmMemberSet.DataTypeSecond != null)
                            {
                            TypeMember tmSecond = tmMemberSet.CreateCopy();
                            tmSecond.DataType = tmMemberSet.DataTypeSecond;
                            tmSecond.UITypeUserDefined = tmMemberSet.UITypeUserDefinedSecond;
                            DataTreeFactorDataElement(tmSecond, dg, lstde, sPageManagerName,dePredicate,sSelectionValue);
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Returns true on the first LONG element row whose value parses to lValue. Paged column
        /// elements are checked on every row up to PageSize of every page, paged non-column
        /// elements only on row 0 of each page, and unpaged elements on rows 0 to Count-1. Each
        /// element's page and row cursors are left where the scan stopped.
        /// </summary>
        public bool HasLongValue(long lValue)
            {
            foreach(DataElement de in dyDataElements.Values)
                {
                if(de.Type != TypeValues.LONG)
                    {
                    continue;
                    }

                int i,j;
                if(de.IsPaged)
                    {
                    for(i = 0; i < de.PageManager.PageCount; i++)
                        {
                        de.PageManager.PageIndex = i;
                        if (de.IsColumn)
                            { 
                            for (j = 0; j < de.PageManager.PageSize; j++)
                                {
                                de.RowIndex = j;
                                // Empty values and rows without data are skipped before
                                // GetValueLong is called.
                                if (!string.IsNullOrEmpty(de.Value) && de.HasData && de.GetValueLong() == lValue)
                                    {
                                    return true;
                                    }
                                }
                            }
                        else
                            {
                            de.RowIndex = 0;
                            if (!string.IsNullOrEmpty(de.Value) && de.HasData && de.GetValueLong() == lValue)
                                {
                                return true;
                                }
                            }
                        }
                    }
                else
                    {
                    for(i=0; i < de.Count ; i++)
                        {
                        de.RowIndex = i;
                        // Unpaged rows whose value is a single space are also skipped.
                        if (!string.IsNullOrEmpty(de.Value) && de.HasData && de.Value != " " && de.GetValueLong() == lValue)
                            {
                            return true;
                            }
                        }
                    }
                }

            return false;
            }


        /// <summary>
        /// Finds the first STRING element row equal to stringValue, optionally limited to one data
        /// element ID. deFound receives the matching element, or null when the method returns
        /// false. A paged match has its page restored by IterateDataElements but keeps the matching
        /// row, and an unpaged match keeps the matching RowIndex.
        /// </summary>
        public bool HasStringValue(string stringValue, Int64? fieldTypeID, ref DataElement deFound)
            {
            DataElementIterateFunction eif = new DataElementIterateFunction(HasStringValueCheckForMatch);

            bHasStringValueMatched = false;
            sHasStringValueToMatch = stringValue;
            deHasStringValueMatched = null;

            this.IterateDataElements(eif, TypeValues.STRING, fieldTypeID);

            deFound = deHasStringValueMatched;
            return bHasStringValueMatched;
            }

        private bool HasStringValueCheckForMatch(DataElement de)
            {
            // The comparison is string ==, so it is ordinal and case-sensitive. Returning false
            // tells IterateDataElements to stop.
            if (de.Value == sHasStringValueToMatch)
                {
                bHasStringValueMatched = true;
                deHasStringValueMatched = de;
                return false;
                }

            return true;
            }



            


        /// <summary>
        /// Creates and registers one element for a member, or returns null when the member has no
        /// DataType, the type lookup fails or the encoded key is already taken. It also wires
        /// paging, predicate links, UI list settings, key, simulation flag and validation.
        /// </summary>
        public DataElement DataTreeFactorDataElement(TypeMember tmDataElement, DataGroup dg, List<DataElement> lstde ,string sPageMangerName, DataElement dePredicate, string sSelectionValue)
            {

            DataElement de = null;
            if (tmDataElement.DataType != null)
                {
                TypeDataElement tdeDataElement = otm.GetDataElementType(tmDataElement.DataType);
                if (tdeDataElement != null)
                    {
                    // A non-null list means the element belongs to a listbox; every element in it
                    // shares the same list object as AssociatedElements, and the list grows as
                    // siblings are added.
                    if (lstde != null)
                        {
                        de = new DataElement(tdeDataElement, true,false);
                        de.AssociatedElements = lstde;
                        lstde.Add(de);
                        de.DataGroup = dg;
                        }
                    else
                        {
                        de = new DataElement(tdeDataElement, false,false);
                        de.DataGroup = dg;
                        }

                    // Two paging blocks run in turn. When both the argument and the member name a
                    // manager, the member's own is applied second and wins. The Contains checks
                    // keep the element from being registered twice when both name the same
                    // manager.
                    if (sPageMangerName != null)
                        {
                        de.PageManager = this.GetPageManager(sPageMangerName);
                        de.IsPaged = true;
                        de.PageManager.PageIndex = 0;
                        // Deletes every existing row with page 0 selected, so the paged element
                        // starts empty.
                        while (de.Count > 0)
                            {
                            de.Delete();
                            }
                        if (! de.PageManager.ManagedElements.Contains(de))
                            {
                            de.PageManager.ManagedElements.Add(de);
                            }
                        }
                    if (tmDataElement.PageManager != null)
                        {
                        de.PageManager = this.GetPageManager(tmDataElement.PageManager);
                        de.IsPaged = true;
                        de.PageManager.PageIndex = 0;
                        while (de.Count > 0)
                            {
                            de.Delete();
                            }
                        if (!de.PageManager.ManagedElements.Contains(de))
                            {
                            de.PageManager.ManagedElements.Add(de);
                            }
                        }

                    // Predicate links are recorded only under a selection value.
                    // ConsequentElements maps each value to the elements it governs, for example
                    // "Yes" to every element added under "Yes". Without a predicate only
                    // PredicateValue is set.
                    if (sSelectionValue != null)
                        {
                                // Add the selection value
                        de.PredicateValue = sSelectionValue;
                        if (dePredicate != null)
                            {
                            de.Predicate = dePredicate;
                            if (dePredicate.ConsequentElements.ContainsKey(de.PredicateValue) == false)
                                {
                                dePredicate.ConsequentElements.Add(de.PredicateValue, new List<DataElement>());
                                }
                            dePredicate.ConsequentElements[de.PredicateValue].Add(de);
                            }
                        }

                    if (tmDataElement.UITypeUserDefined != null)
                        {
                        TypeUIElement tuie = null;

                        // "Label" and "RecipeText" skip the UI-element lookup, so tuie stays null
                        // and none of the list, checkbox or page-controller setup below runs.
                        if (tmDataElement.UITypeUserDefined != "Label" && tmDataElement.UITypeUserDefined != "RecipeText")
                            {
                            tuie = otm.GetUIElementType(tmDataElement.UITypeUserDefined);
                            }
                        // Builds the list name from Data and Filter: Data "MaterialID" with Filter
                        // "X" gives "MaterialID:X". StreamCategoryID and ReactionIDList use Data
                        // alone, and any other non-null Data gives "InternalID:" plus Data.
                        if (tuie != null && (tuie.Type == "ComboBox" || tuie.Type == "PageController" || tuie.Type == "SingleListValueTextboxDisplay" ) )
                            {
                            if (tuie.Data == "EquipmentID")
                                {
                                de.InternalListName = "EquipmentID:" + tuie.Filter;

                                }
                            else if (tuie.Data == "MaterialID")
                                {
                                de.InternalListName = "MaterialID:" + tuie.Filter;
                                }
                            else if (tuie.Data == "StreamCategoryID")
                                {
                                de.InternalListName = tuie.Data;
                                }
                            else if (tuie.Data == "ReactionIDList")
                                {
                                de.InternalListName = tuie.Data;
                                }
                            else if (tuie.Data == "FormFieldSourcedList")
                                {
                                de.InternalListName = tuie.Data + ":" + tuie.Filter;
                                }
                            else if (tuie.Data != null)
                                {
                                de.InternalListName = "InternalID:" + tuie.Data;
                                }
                            }

                        if (tuie !=null && tuie.Type == "Checkbox")
                            {
                            de.TrueValue = tuie.Data;
                            }

                        // A page controller needs de.PageManager already set by one of the paging
                        // blocks. It takes the UI page size, becomes an unpaged column associated
                        // only with itself and leaves the managed list. Only the first controller
                        // of a manager becomes its ManagerElement.
                        if (tuie != null && tuie.Type == "PageController")
                            {
                            de.PageManager.PageSize = tuie.PageSize;
                            de.IsPageController = true;
                            de.IsPaged = false;
                            de.IsColumn = true;
                            // A listbox list built by the caller still contains this element, but
                            // the element's own AssociatedElements now holds only itself.
                            de.AssociatedElements = new List<DataElement>();
                            de.AssociatedElements.Add(de);
                            de.PageManager.ManagedElements.Remove(de);
                            if (de.PageManager.ManagerElement == null)
                                {
                                de.PageManager.ManagerElement = de;
                                }
                            }

                        }
                    // GroupIndex comes from the group unless the member carries a nonzero one, as
                    // the synthesized information-box member of a group set does.
                    de.Key.OperationTypeID = to.OperationID;
                    de.Key.GroupIndex = dg.GroupIndex;
                    de.Key.GroupTypeID = dg.GroupID;
                    de.Key.DataElementTypeID = tdeDataElement.DataElementID;
                    de.Key.Type = tdeDataElement.Type;

                    if(tmDataElement.GroupIndex != 0)
                        {
                        de.Key.GroupIndex = tmDataElement.GroupIndex;
                        }

                    // UOM elements keep their UI type name in AssociatedData.
                    if (tdeDataElement.Type == "UOM")
                        {
                        de.AssociatedData = tmDataElement.UITypeUserDefined;
                        }

                    // The simulation flag is looked up by the segment-type key and validation by
                    // the full key; a null validation leaves the element's existing value.
                    de.AffectsSimulation = opm.GetDataElementSimulation(de.Key.EncodedKeySegmentType);

                    string sValidation = opm.GetDataElementValidation(de.Key.EncodedKey);
                    if (sValidation != null)
                        {
                        de.Validation = sValidation;
                        }

                    // Because the element joins the group before registration, a duplicate stays
                    // in dg.DataElements even though it is left out of DataElements and the method
                    // returns null.
                    dg.DataElements.Add(de);
                    try
                        {
                        // Dictionary.Add throws ArgumentException on a duplicate key; the handler
                        // writes a CRITICAL report describing both elements and lets construction
                        // continue with a null result.
                        DataElements.Add(de.Key.EncodedKey, de);
                        }
                    catch (ArgumentException)
                        {
                        DataElement deOther = DataElements[de.Key.EncodedKey];
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, this.Name, false, true, true);
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "******", false, true, true);
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "  A duplicate key has been found in : " + this.Name, false, true, true);
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "       First: DataElementTypeID=[" + deOther.Name + "=" + deOther.Key.DataElementTypeID + "] GroupTypeID=[" + dg.Name + "=" + deOther.Key.GroupTypeID + "] GroupIndex=[" + deOther.Key.GroupIndex + "] Type=[" + deOther.Key.Type, false, true, true);
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "      Second: DataElementTypeID=[" + de.Name + "=" + de.Key.DataElementTypeID + "] GroupTypeID=[" + dg.Name + "=" + de.Key.GroupTypeID + "] GroupIndex=[" + de.Key.GroupIndex + "] Type=[" + de.Key.Type, false, true, true);
                        ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "******", false, true, true);
                        de = null;
                        }
                    }
                }
            return de;
            }

        #endregion

        /// <summary>
        /// this is to serialize as binary
        /// </summary>
        public void Serialize(string sFileName)
            {
            // BinaryFormatter writes the whole instance graph, but not the static otm and opm
            // fields. FileMode.Create overwrites an existing file, and the stream is closed even
            // when serialization throws.
            IFormatter fmtBinary = new BinaryFormatter();
            Stream stmFileStream = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            try
                {
                fmtBinary.Serialize(stmFileStream, this);
                }
            finally
                {
                stmFileStream.Close();
                }
            }

        /// <summary>
        /// this is to deserialize as binary
        /// </summary>
        public static DataOperation Deserialize(string sFileName)
            {
            // Static fields are not in the stream, so after reading, the shared type manager is
            // reset to the singleton. Any exception propagates after the stream is closed.
            IFormatter fmtBinary = new BinaryFormatter();
            Stream stmFileStream = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            DataOperation dop;
            try
                {
                dop = (DataOperation) fmtBinary.Deserialize(stmFileStream);
                dop.OperationsTypeManager = OperationsTypeManager.GetOperationsTypeManagerSingleton();
                }
            finally
                {
                stmFileStream.Close();
                }
            return dop;
            }

        /// <summary>
        /// Backed by the static field, so setting it changes the type manager of every
        /// DataOperation.
        /// </summary>
        public OperationsTypeManager OperationsTypeManager
            {
            get { return otm; }
            set { otm = value; }
            }

        public SchemeNode Scheme
            {
            get { return snScheme; }
            set { snScheme = value; }
            }

        public int OperationsInstanceID
            {
            get { return nOperationsInstanceID; }
            set { nOperationsInstanceID = value; }
            }
        public Dictionary<UInt64, DataElement> DataElements
            {
            get { return dyDataElements; }
            }

        public List<DataGroup> DataGroups
            {
            get { return lstDataGroups; }
            }

        public Dictionary <UInt64,List<DataElement>> DataElementsByGroup
            {
            get{ return dyListDataElementsByGroup;}
            }

        /// <summary>
        /// A live view of the bucket keys that reflects later changes to the dictionary.
        /// </summary>
        public Dictionary< UInt64, List<DataElement> >.KeyCollection DataGroupsConciseKeysList
            {
            get { return  dyListDataElementsByGroup.Keys;}
            }

        /// <summary>
        /// Returns null when no bucket exists for the group. With both flags false it returns the
        /// stored bucket itself, so changes to it alter the bucket. Otherwise it returns a new list
        /// of elements that have at least one row flagged as a user value or a loaded value, as
        /// requested, and each element's cursors are left on the row where it was found.
        /// </summary>
        public List<DataElement> GetDataElementsByGroup(int nGroupIDSource, int nGroupIndexSource, bool bHasUserValueSource, bool bHasLoadedValue)
            {
            Key k = new Key("Group", to.OperationID, nGroupIndexSource, nGroupIDSource,0);
            List<DataElement> lstde = null;
            if (dyListDataElementsByGroup.ContainsKey(k.EncodedKey))
                {
                if (bHasUserValueSource == false && bHasLoadedValue == false)
                     {
                     if (dyListDataElementsByGroup.ContainsKey(k.EncodedKey))
                         {
                         lstde = dyListDataElementsByGroup[k.EncodedKey];
                         }
                     }
                else
                    {
                    lstde = new List<DataElement>();
                    foreach (DataElement de in dyListDataElementsByGroup[k.EncodedKey])
                        {
                        int i,j;
                        if (de.IsPaged)
                            {
                            // The Contains test ends the page scan once an element is added. Found
                            // on page 2, row 3, the inner break exits, i becomes 3, the test
                            // fails, and the element is left at PageIndex 2, RowIndex 3.
                            for (i = 0; i < de.PageManager.PageCount && lstde.Contains(de) == false; i++)
                                {
                                de.PageManager.PageIndex = i;
                                if (de.IsColumn)
                                    {
                                    for (j = 0; j < de.PageManager.PageSize; j++)
                                        {
                                        de.RowIndex = j;
                                        if (bHasUserValueSource && de.IsUserValue)
                                            {
                                            lstde.Add(de);
                                            break;
                                            }
                                        else if (bHasLoadedValue && de.IsLoadedValue)
                                            {
                                            lstde.Add(de);
                                            break;
                                            }
                                        }
                                    }
                                else
                                    {
                                    // Paged non-column elements are checked only on row 0, so the
                                    // break exits the page loop directly.
                                    de.RowIndex = 0;
                                    if (bHasUserValueSource && de.IsUserValue)
                                        {
                                        lstde.Add(de);
                                        break;
                                        }
                                    else if (bHasLoadedValue && de.IsLoadedValue)
                                        {
                                        lstde.Add(de);
                                        break;
                                        }
                                    }
                                }
                            }
                        else
                            {
                            for (i = 0; i < de.Count; i++)
                                {
                                de.RowIndex = i;
                                if (bHasUserValueSource && de.IsUserValue)
                                    {
                                    lstde.Add(de);
                                    break;
                                    }
                                else if (bHasLoadedValue && de.IsLoadedValue)
                                    {
                                    lstde.Add(de);
                                    break;
                                    }

                                }
                            }
                        }
                    }
                }
            return lstde;
            }

        public bool IsChanged
            {
            get { return bIsChanged; }
            set { bIsChanged = value; }
            }

        public string Name
            {
            get { return to.Name; }
            }

        public int OperationID
            {
            get { return to.OperationID; }
            }

        /// <summary>
        /// Returns null for a null element or key, or when no element is registered under the
        /// segment-type key with Type set to "uom".
        /// </summary>
        public DataElement GetAssociatedUOMElement(DataElement valueElement)
            {
            if (valueElement == null || valueElement.Key == null)
                {
                return null;
                }

            DataElement de_uom = null;

            Key k = new Key(valueElement.Key.EncodedKeySegmentType);
            k.Type = "uom";
            if (dyDataElements.ContainsKey(k.EncodedKeySegmentType))
                {
                de_uom = dyDataElements[k.EncodedKeySegmentType];
                }
            return de_uom;
            }

        /// <summary>
        /// Writes every non-empty group bucket at CRITICAL level. The header comes from the first
        /// element's DataGroup, so a bucket shared by several groups shows only that group's
        /// DatabaseID. Each element prints its current row, or placeholders when RowIndex is not
        /// below Count; no cursor is moved.
        /// </summary>
        public void Report()
            {
            ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "--------------------------- Begin Dop Report ---------------------------", false, true, true);
            foreach (KeyValuePair <UInt64,List<DataElement>> kvp in dyListDataElementsByGroup)
                {
                if (kvp.Value.Count > 0)
                    {
                    DataGroup dg = kvp.Value[0].DataGroup;
                    ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "DataGroup Name[" + dg.Name + "] ID[" + dg.GroupID + "] DatabaseID[" + dg.DatabaseID + "]", false, true, true);
                    foreach (DataElement de in kvp.Value)
                        {
                        if (de.Count > de.RowIndex)
                            {
                            ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "     DataElement Name[" + de.Name + ":" + de.Count + "] [" + de.RowIndex + "] = Value [" + de.Value + " ]  Type[" + de.Type + "] IsColumn = [" + de.IsColumn + " IsUserValue = [ " + de.IsUserValue + "] IsLoadedValue = [" + de.IsLoadedValue + " IsDefaultValue = [" + de.IsDefaultValue + "] DataElementID[" + de.DataElementID + "] DatabaseID[" + de.DatabaseID + "]", false, true, true);
                            }
                        else
                            {
                            ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "     DataElement Name[" + de.Name + ":" + de.Count + "] [" + de.RowIndex + "] = Value [No Value]  Type[" + de.Type + "] IsColumn = [No Value] IsUserValue = [No Value] IsLoadedValue = [No Value] IsDefaultValue = [No Value] DataElementID[" + de.DataElementID + "] DatabaseID[" + de.DatabaseID + "]", false, true, true);
                            }
                        }
                    }
                }
            ErrorReporter.ErrorReporter.ReportError("BatchPlusTypes", ErrorLevel.CRITICAL, "--------------------------- End Dop Report ---------------------------", false, true, true);
            }



        public TypeOperation OperationType
            {
            get
                {
                return to;
                }
            }

        /// <summary>
        /// Return true to keep iterating, false to stop.
        /// </summary>
        public delegate bool DataElementIterateFunction(DataElement de);

        /// <summary>
        /// Calls deif on every row of elements matching the type and, when given, the data element
        /// ID. Paged elements visit rows 0 to PageSize-1 on every page regardless of Count. Once
        /// deif returns false no further calls happen, though the outer loop still runs through the
        /// remaining elements. RowIndex is never restored.
        /// </summary>
        public void IterateDataElements(DataElementIterateFunction deif, TypeValues? tv, Int64? lDataElementID)
            {
            bool bContinue = true;

            foreach (DataElement de in this.DataElements.Values)
                {
                if (de.Type != tv)
                    {
                    continue;
                    }
                if (lDataElementID!=null && de.DataElementID != lDataElementID)
                    {
                    continue;
                    }

                if (de.IsPaged)
                    {
                    int nPageSave = de.PageManager.PageIndex;
                    int nPageSize = de.PageManager.PageSize;
                    // PageCount and PageSize are read once before the loops, so changes made by
                    // deif do not alter the bounds.
                    for (int nPageIndex = 0,nPageCount = de.PageManager.PageCount; nPageIndex < nPageCount && bContinue; nPageIndex++)
                        {
                        de.PageManager.PageIndex = nPageIndex;
                        for (int nRowIndex = 0; nRowIndex < nPageSize && bContinue; nRowIndex++)
                            {
                            de.RowIndex = nRowIndex;
                            bContinue = deif(de);
                            }
                        }
                    // Restores the caller's page, even after an early stop, while RowIndex stays
                    // on the last row visited.
                    de.PageManager.PageIndex = nPageSave;
                    }
                else
                    {
                    // Count is read once at the start, so rows added by deif are not visited.
                    for (int nRowIndex = 0, nCount = de.Count; nRowIndex < nCount && bContinue; nRowIndex++)
                        {
                        de.RowIndex = nRowIndex;
                        bContinue = deif(de);
                        }
                    }
                }
            }

        /// <summary>
        /// Gets or creates the manager by name; a new one is given this operation and stored, so
        /// later requests for the same name get it. Lookup uses the default ordinal comparer, so
        /// "PM" and "pm" are separate managers.
        /// </summary>
        public PageManager GetPageManager(string sName)
            {
            if (this.dyPageManagers.ContainsKey(sName))
                {
                return this.dyPageManagers[sName];
                }
            else
                {
                PageManager pm = new  PageManager(sName, this);
                this.dyPageManagers.Add(sName, pm);
                return pm;
                }
            }

        }
    }
