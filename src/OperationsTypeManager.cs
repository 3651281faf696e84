/*
 * Loads the type definitions that drive operation editing from two embedded XML resources and
 * caches them in sorted dictionaries keyed by name, with operations also keyed by ID. The private
 * constructor is reached only through the static accessor. It parses the definitions resource
 * first and the operations resource second, because members parsed later check their DataType,
 * GroupType, GroupSetType and user-defined UIType against dictionaries filled earlier. Parse steps
 * report unrecognized or unresolved attributes through ErrorReporter and keep going. A nested
 * class pools static lists per language database path, merged with lists from the definitions
 * resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data.OleDb;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// OperationsTypeManager
    /// 
    /// This class is responsible for loading and managing all of types defined in the embedded BPBT.xml and
    /// BPOD.xml resources.
    /// </summary>
    public class OperationsTypeManager
    {

		#region Singleton...
        /// <summary>
        /// Holds the one instance made by GetOperationsTypeManagerSingleton. It stays null until
        /// the first call. It also stays null if the constructor throws, so the next call retries
        /// the whole load.
        /// </summary>
        private static OperationsTypeManager otmSingleton = null; // We control the singleton via these two.


        /// <summary>
        /// Operation types keyed by their Name attribute, filled in the same pass as
        /// sdOperationTypesByID with the same objects. Add on a name already present throws, so
        /// loading the operations resource twice without Reset fails.
        /// </summary>
        private SortedDictionary<string, TypeOperation> sdOperationTypes = new SortedDictionary<string, TypeOperation>();
        /// <summary>
        /// The same operations keyed by OperationID. A repeated ID makes Add throw partway through
        /// the load. The operation that failed is then already cached by name but not here.
        /// </summary>
        private SortedDictionary<long, TypeOperation>sdOperationTypesByID = new SortedDictionary<long, TypeOperation>();
        private SortedDictionary<string, TypeSection> sdSectionTypes = new SortedDictionary<string, TypeSection>();
        private SortedDictionary<string, TypeSubsection> sdSubsectionTypes = new SortedDictionary<string, TypeSubsection>();
        /// <summary>
        /// Group sets, groups and sets are filled by ParseSetAndGroupTypes from GroupSet, Group and
        /// Set elements, and the element name alone decides which dictionary receives the object.
        /// </summary>
        private SortedDictionary<string, TypeGroupSet> sdGroupSetTypes = new SortedDictionary<string, TypeGroupSet>();
        private SortedDictionary<string, TypeGroup> sdGroupTypes = new SortedDictionary<string, TypeGroup>();
        private SortedDictionary<string, TypeSet> sdSetTypes = new SortedDictionary<string, TypeSet>();
        /// <summary>
        /// UI element types keyed by Name. A member whose UIType is not one of the built-in kinds
        /// must name an entry here to be accepted.
        /// </summary>
        private SortedDictionary<string, TypeUIElement> sdUIElementTypes = new SortedDictionary<string, TypeUIElement>();
        /// <summary>
        /// Data element types keyed by Name, seeded with two internal entries before the resource
        /// is read. Member DataType and DataTypeSecond attributes are checked against this
        /// dictionary.
        /// </summary>
        private SortedDictionary<string, TypeDataElement> sdDataElementTypes = new SortedDictionary<string, TypeDataElement>();

        /// <summary>
        /// The loaders read the embedded resources "DorvaDex.BPBT.xml" and "DorvaDex.BPOD.xml",
        /// not these paths.
        /// </summary>
        private string sBPBTPath = @"BPBT.xml";
        public string BPBTPath
        {
            get { return sBPBTPath; }
            set { sBPBTPath = value; }
        }
        private string sBPODPath = @"BPOD.xml";
        public string BPODPath
        {
            get { return sBPODPath; }
            set { sBPODPath = value; }
        }

        #endregion
        /// <summary>
        /// Builds a DataOperation from the operation type with the given name. An unknown name
        /// leads GetOperationType to report a critical error and return null, so the result is null
        /// rather than an exception.
        /// </summary>
        public DataOperation ParseOperationInstance(int nOperationInstanceDatabaseID, string sOperationName)
        {
            TypeOperation toFound = GetOperationType(sOperationName);

            DataOperation doRV = null;
            if (toFound != null)
            {
                doRV = new DataOperation(toFound);
            }

            return (doRV);
        }

        /// <summary>
        /// GetOperationsDictionary
        /// 
        /// Returns a dictionary of type operations that may be used to create operations.
        /// </summary>
        /// <returns></returns>
        public SortedDictionary<string, TypeOperation> GetOperationsDictionary()
        {
            // Returns the live cache, not a copy: callers see later loads and Reset, and any
            // change they make alters what the lookups find.
            return (sdOperationTypes);
        }

        /// <summary>
        /// Like GetOperationsDictionary, these accessors hand out the manager's own dictionaries,
        /// so a Reset empties what callers already hold.
        /// </summary>
        public SortedDictionary<string, TypeSet> GetSetsDictionary()
        {
            return (sdSetTypes);
        }
        public SortedDictionary<string, TypeGroup> GetGroupsDictionary()
        {
            return (sdGroupTypes);
        }

        public SortedDictionary<string, TypeGroupSet> GetGroupSetsDictionary()
        {
            return (sdGroupSetTypes);
        }

        /// <summary>
        /// Empties every cache but loads nothing, and the instance stays the singleton. To reload,
        /// call LoadDefinitionsFile before LoadOperationsFile; otherwise member checks run against
        /// empty data, group and UI dictionaries and report every reference. Calling a loader again
        /// without Reset first throws on the first repeated key.
        /// </summary>
        public void Reset()
        {
            if (sdOperationTypes != null)
            {
                sdOperationTypes.Clear();
            }

            if (sdOperationTypesByID != null)
            {
                sdOperationTypesByID.Clear();
            }

            if (sdSectionTypes != null)
            {
                sdSectionTypes.Clear();
            }

            if (sdSubsectionTypes != null)
            {
                sdSubsectionTypes.Clear();
            }

            if (sdGroupSetTypes != null)
            {
                sdGroupSetTypes.Clear();
            }

            if (sdGroupTypes != null)
            {
                sdGroupTypes.Clear();
            }

            if (sdSetTypes != null)
            {
                sdSetTypes.Clear();
            }

            if (sdUIElementTypes != null)
            {
                sdUIElementTypes.Clear();
            }

            if (sdDataElementTypes != null)
            {
                sdDataElementTypes.Clear();
            }
        }

        /// <summary>
        /// The four list lookups go through the StaticListManager pooled for the project's language
        /// database path. The first call for a path opens that database and reads its static lists,
        /// and later calls reuse the loaded instance.
        /// </summary>
        public Dictionary<string, string> GetListType(ALTAVANProjectNamesLocations abpdnl, string listName)
        {
            return StaticListManager.GetStaticListManager(abpdnl.FullPathLanguageDatabase).GetListType(listName);
        }

        /// <summary>
        /// Reverse lookup from display text to key, searching the named lists in order; null when
        /// no item matches.
        /// </summary>
        public string GetKeyValue(ALTAVANProjectNamesLocations abpdnl, string listName, string displayValue)
        {
            return StaticListManager.GetStaticListManager(abpdnl.FullPathLanguageDatabase).GetKey(listName, displayValue);
        }

        /// <summary>
        /// Key to display text over the named lists in order; null when no item has that key.
        /// </summary>
        public string GetDisplayValue(ALTAVANProjectNamesLocations abpdnl, string listName, string keyValue)
        {
            return StaticListManager.GetStaticListManager(abpdnl.FullPathLanguageDatabase).GetDisplayValue(listName, keyValue);
        }

        /// <summary>
        /// All display names of the named lists concatenated in list order, with duplicates kept.
        /// </summary>
        public List<string> GetDisplayList(ALTAVANProjectNamesLocations abpdnl, string listName)
        {
            return StaticListManager.GetStaticListManager(abpdnl.FullPathLanguageDatabase).GetDisplayList(listName);
        }

        /// <summary>
        /// GetDataElementType
        /// 
        /// This function looks up the passed in element and returns its TypeDataElement.
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public TypeDataElement GetDataElementType(string sName)
        {
            try
            {
                // A missing name makes the SortedDictionary indexer throw KeyNotFoundException. It
                // is caught, reported as critical and turned into null, which ParseMemberTypes
                // relies on to reject undefined DataType values.
                return (sdDataElementTypes[sName]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("DataElement Type [{0}] was not found.  Exception: {1}", sName, ex.Message), false, false, true);
            }
            return (null);
        }

        /// <summary>
        /// Unlike the other lookups, a missing name returns null without any report, because
        /// ContainsKey is checked first. Only an exception, such as ArgumentNullException for a
        /// null name, reaches the catch. ParseMemberTypes therefore reports an unknown user-defined
        /// UIType once, as an unrecognized attribute.
        /// </summary>
        public TypeUIElement GetUIElementType(string sName)
        {
            try
            {
                if (sdUIElementTypes.ContainsKey(sName) == true)
                {
                    return ( sdUIElementTypes[sName]);
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Type [{0}] was not found.  Exception: {1}", sName, ex.Message), false, false, true);
            }
            return (null);
        }


        /// <summary>
        /// Name lookup used by ParseOperationInstance; a missing name is reported as critical and
        /// yields null.
        /// </summary>
        public TypeOperation GetOperationType(string sName)
        {
            try
            {
                return (sdOperationTypes[sName]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Operation Type [{0}] was not found.  Exception: {1}", sName, ex.Message), false, false, true);
            }
            return (null);
        }

        /// <summary>
        /// Looks up the ID-keyed dictionary filled in the same pass as the name dictionary; a
        /// missing ID is reported and yields null.
        /// </summary>
        public TypeOperation GetOperationType(long lOperationID)
        {
            try
            {
                return(sdOperationTypesByID[lOperationID]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Operation Type ID [{0}] was not found.  Exception: {1}", lOperationID, ex.Message), false, false, true);
            }
            return (null);
        }


        /// <summary>
        /// GetSetType
        /// 
        /// Returns a TypeSet based on the name of the set.
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public TypeSet GetSetType(string sName)
        {
            try
            {
                // A missing name throws inside the try and comes back as a reported critical error
                // plus null.
                return (sdSetTypes[sName]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Set Type [{0}] was not found.  Exception: {1}", sName, ex.Message), false, false, true);
            }
            return (null);
        }

        /// <summary>
        /// Used by ParseMemberTypes to accept a GroupSetType attribute. A missing group set is
        /// reported here, and the member parser then reports the attribute as unrecognized too, so
        /// one bad reference gives two messages.
        /// </summary>
        public TypeGroupSet GetGroupSetType(string sName)
        {
            try
            {
                return (sdGroupSetTypes[sName]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Group Set Type [{0}] was not found.  Exception: {1}", sName, ex.Message), false, false, true);
            }
            return (null);
        }

        /// <summary>
        /// GetGroupType
        /// 
        /// Returns a TypeGroup based on the name of the group.
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public TypeGroup GetGroupType(string sName)
        {
            TypeGroup tgTmp;
            // TryGetValue avoids the exception path, but a miss is still reported as critical.
            // ParseMemberTypes depends on the null result, both for operation members and for set
            // and group members in the definitions resource.
            if (sdGroupTypes.TryGetValue(sName, out tgTmp) == false)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("Group Type [{0}] was not found.  Exception: Index not found", sName), false, false, true);
                return (null);
            }
            return (tgTmp);
        }

        /// <summary>
        /// OperationsTypeManager
        /// 
        /// This is the object constructor that loads both the BPBT and the BPOD files into object memory.
        /// 
		/// This is the singleton implementation
		/// </summary>
		private OperationsTypeManager()
		{
            // Definitions must come first: operation members check DataType, GroupType,
            // GroupSetType and user-defined UIType against dictionaries that LoadDefinitionsFile
            // fills. An exception from either loader leaves the object half built and escapes the
            // accessor.
            LoadDefinitionsFile();
            LoadOperationsFile();
		}

        /// <summary>
        /// GetOperationsTypeManagerSingleton
        /// 
        /// This function gets the singleton.  It will create one on the first call.
        /// </summary>
        /// <returns></returns>
        public static OperationsTypeManager GetOperationsTypeManagerSingleton()
        {
            // Lazy creation: the first call runs both loaders, and later calls return the same
            // instance without reloading.
            if (otmSingleton == null)
            {
                otmSingleton = new OperationsTypeManager();
            }
            return (otmSingleton);
        }
        /// <summary>
        /// Reads the embedded DorvaDex.BPOD.xml resource into an XmlDocument and hands its first
        /// child to ParseOperationTypes. The reader and stream are closed in finally, so a parse
        /// exception such as a repeated operation name still releases them before propagating.
        /// </summary>
        public void LoadOperationsFile()
        {
             Stream myFile;
             // A missing resource gives a null stream, and XmlReader.Create then throws before the
             // try is entered.
             myFile = this.GetType().Assembly.GetManifestResourceStream("DorvaDex.BPOD.xml");
             XmlReader fileReader = XmlReader.Create(myFile);
            try
            {
                XmlDocument xmlOpXMLDocObject = new XmlDocument();
                xmlOpXMLDocObject.Load(fileReader);


                // FirstChild, not DocumentElement, is passed. The Operations root must be the
                // document's first node, because an XML declaration or leading comment would come
                // first and the name test would then load nothing.
                ParseOperationTypes(xmlOpXMLDocObject.FirstChild);
            }
            finally
            {
                fileReader.Close();
                myFile.Close();
            }
        }

        /// <summary>
        /// LoadDefinitionsFile
        /// 
        /// This function load the Definitions file in.
        /// 
        /// The Definitions file contains all of the lookups, units of measures, sets, types, etc.  It should be loaded before 
        /// loading any file that may refer to those elements.
        /// </summary>
        public void LoadDefinitionsFile()
        {
            Stream myFile;
            // StaticListManager reads this same resource separately to collect its List elements;
            // the parsers called from here skip List elements.
            myFile = this.GetType().Assembly.GetManifestResourceStream("DorvaDex.BPBT.xml");
            XmlReader fileReader = XmlReader.Create(myFile);
            try
            {
                XmlDocument xmlBPBTXMLDocObject = new XmlDocument();
                xmlBPBTXMLDocObject.Load(fileReader);

                // ParseDefinitions takes the document's FirstChild, so BatchPlusTypes must be the
                // first node or every definitions parser skips the whole resource.
                ParseDefinitions(xmlBPBTXMLDocObject);
            }
            finally
            {
                fileReader.Close();
                myFile.Close();
            }
        }


        /// <summary>
        /// ParseOperationTypes
        /// 
        /// This function loads for every operation line defined all of the attributes.  For each line found, it creates the hierarchy
        /// within the defined structure.
        /// </summary>
        public void ParseOperationTypes(XmlNode xmlnParent)
        {
            TypeOperation toTmp = null;

            // Only direct Operation children of the Operations root are read; other element names
            // are skipped silently.
            if (xmlnParent != null && xmlnParent.Name == "Operations")
            {
                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    if (xmln.Name == "Operation")
                    {
                        // We are building a hierarchy here.
                        toTmp = new TypeOperation();

                        // Unrecognized operation attributes are ignored without a report, unlike
                        // the definitions parsers. OperationID goes through Convert.ToInt32, so
                        // non-numeric text throws FormatException and ends the load.
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            if (xmlaName.Name == "Category")
                            {
                                toTmp.Category = xmlaName.Value;
                            }
                            else if (xmlaName.Name == "OperationID")
                            {
                                toTmp.OperationID = Convert.ToInt32(xmlaName.Value);
                            }
                            else if (xmlaName.Name == "Name")
                            {
                                toTmp.Name = xmlaName.Value;
                            }
                            else if (xmlaName.Name == "HelpID")
                            {
                                toTmp.HelpId = xmlaName.Value;
                            }
                        }


                        // Sections and members are parsed after the definitions are cached, which
                        // is what lets their type references resolve.
                        ParseSectionAndCommandTypes(toTmp, xmln);

                        // Now cache it by name and by operation ID.
                        sdOperationTypes.Add(toTmp.Name, toTmp);
                        sdOperationTypesByID.Add(toTmp.OperationID, toTmp);

                    }
                }
            }
        }

        /// <summary>
        /// ParseSectionAndCommandTypes
        /// 
        /// This function loads a section definition for the operation.  A section defines how the items within it
        /// are laid out.  Where members define the individual element attachment and how it used.
        /// 
        /// Note: A section can have both members and subsections.
        /// </summary>
        /// <param name="to"></param>
        /// <param name="xmlnParent"></param>
        public void ParseSectionAndCommandTypes(TypeOperation to, XmlNode xmlnParent)
        {
            TypeSection ts = null;

            // Sections are read only when the operation's first child is a Section element, so an
            // operation whose first child is anything else, even a comment, gets none. Once the
            // test passes, every Section child is read, not only the first.
            if (xmlnParent != null && xmlnParent.FirstChild.Name == "Section")
            {
                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    if (xmln.Name == "Section")
                    {
                        ts = new TypeSection();

                        // Only Name, Type and Layout are taken; other section attributes are
                        // ignored without a report.
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            if (xmlaName.Name == "Name")
                            {
                                ts.Name = xmlaName.Value;
                            }
                            else if (xmlaName.Name == "Type")
                            {
                                ts.Type = xmlaName.Value;
                            }
                            else if (xmlaName.Name == "Layout")
                            {
                                ts.Layout = xmlaName.Value;
                            }
                        }

                        // The section is attached to the operation before its children are parsed.
                        // Its name becomes the context string in member and subsection error
                        // messages.
                        to.Sections.Add(ts);

                        // Subsections only apply to a section not a member.
                        ParseSubsectionTypes(ts.Subsections, xmln, ts.Name);

                        // Members only apply to a section.
                        ParseMemberTypes(ts.Members, xmln,ts.Name);
                    }
                    else if (xmln.Name == "Command")
                    {
                        // No commands at this level.
                    }
                }
            }

        }

        /// <summary>
        /// ParseSubsectionTypes
        /// 
        /// This function loads a subsection definition.  A subsection and sections can define how the elements within
        /// them are loaded.  A subsection is like a section and can contain members.  However it's element is a LIST
        /// of selections, rather than having a single set of values to load into.
        /// </summary>
        /// <param name="lsst"></param>
        /// <param name="xmlnParent"></param>
        public void ParseSubsectionTypes(List<TypeSubsection> lsst, XmlNode xmlnParent, string sID)
        {
            TypeSubsection tss = null;

            bool IsAttributeConsumed = false;

            foreach (XmlNode xmln in xmlnParent.ChildNodes)
            {
                // The element name is compared in lower case, so Subsection, SubSection and
                // subsection all match, unlike the exact-case tests elsewhere.
                if (xmln.Name.ToLower() == "subsection")
                {
                    tss = new TypeSubsection();
                    // The Attributes check lets a subsection with no attributes through; its
                    // members are still parsed and it is still added.
                    if (xmln.Attributes != null)
                    {
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            // The flag restarts for each attribute, so every unrecognized
                            // attribute gets its own report naming the parent section.
                            IsAttributeConsumed = false;
                            if (xmlaName.Name == "DataType")
                            {
                                tss.DataType = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "GroupType")
                            {
                                tss.GroupType = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "IncludeResetEntry")
                            {
                                tss.IncludeResetEntry = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Layout")
                            {
                                tss.Layout = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Name")
                            {
                                tss.Name = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "HelpID")
                            {
                                tss.HelpId = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Value")
                            {
                                tss.Value = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "UIType")
                            {
                                // UIType accepts only the exact value MoveCopySubSection. Any
                                // other value leaves TypeUI unchanged and the attribute
                                // unconsumed, so it is reported.
                                if (string.Compare("MoveCopySubSection", xmlaName.Value) == 0)
                                {
                                    tss.TypeUI = TypeUIs.SubSectionMoveCopy;
                                    IsAttributeConsumed = true;
                                }
                            }


                            if (IsAttributeConsumed == false)
                            {
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing a member entry of SUBSECTION [{0}] the attribute [{1}] with a value of [{2}] was not recognized.", sID, xmlaName.Name, xmlaName.Value), false, true, false);
                            }
                        }

                    }

                    // Members only apply to a section.
                    ParseMemberTypes(tss.Members, xmln, tss.Name);

                    // Now cache it by name and object name.
                    lsst.Add(tss);


                }
            }
        }

        /// <summary>
        /// ParseDefinitions
        /// 
        /// This function loads all of the items including sets, elements, and other things BELOW the operation level.
        /// Incrementally from that which is depended upon to that which depends upon it.
        /// </summary>
        /// <param name="xmldBPBT"></param>
        public void ParseDefinitions(XmlDocument xmldBPBT)
        {
            // Order matters: set and group members look up DataType in the data element dictionary
            // and user-defined UIType in the UI element dictionary, so both must be filled before
            // ParseSetAndGroupTypes runs. Each parser scans all root children and picks out only
            // its own element names.
            ParseDataElementTypes(xmldBPBT.FirstChild);
            ParseUIElementTypes(xmldBPBT.FirstChild);
            ParseSetAndGroupTypes(xmldBPBT.FirstChild);
        }

        /// <summary>
        /// Fills the data element dictionary from DataElement children of the BatchPlusTypes root,
        /// after seeding two internal entries. Name, HelpID, Type and DataElementID are recognized.
        /// DataElementID must parse as Int32, or Convert throws and the definitions load stops.
        /// </summary>
        public void ParseDataElementTypes(XmlNode xmlnParent)
        {
            TypeDataElement ti = null;

            if (xmlnParent != null && xmlnParent.Name == "BatchPlusTypes")
            {

                // Two internal entries, built with the names Comments and StandardStatements and
                // the fixed IDs 129 and 130, are added first and keyed by their Name. Member
                // DataType references to them then pass the defined-type check.
                ti = new TypeDataElement("Comments");
                ti.Internal = true;
                ti.DataElementID = 129;
                sdDataElementTypes.Add(ti.Name, ti);

                ti = new TypeDataElement("StandardStatements");
                ti.Internal = true;
                ti.DataElementID = 130;
                sdDataElementTypes.Add(ti.Name, ti);

                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    bool IsAttributeConsumed = false;
                    if (xmln.Name == "DataElement")
                    {
                        ti = new TypeDataElement();
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            if (xmlaName.Name == "Name")
                            {
                                ti.Name = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            if (xmlaName.Name == "HelpID")
                            {
                                ti.HelpId = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Type")
                            {
                                ti.Type = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "DataElementID")
                            {
                                ti.DataElementID = Convert.ToInt32(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            if (IsAttributeConsumed == false)
                            {
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing DataElement [{0}] the attribute [{1}] was not recognized.", ti.Name, xmlaName.Name), false, true, false);
                            }
                        }

                        // Add throws on a repeated Name, which stops the definitions load and,
                        // through the constructor, the singleton creation.
                        sdDataElementTypes.Add(ti.Name, ti); // Keyed by string.
                    }
                }
            }
        }

        /// <summary>
        /// ParseUIElementTypes
        /// 
        /// This function loads the UI element definitions.
        /// </summary>
        /// <param name="xmlnParent"></param>
        public void ParseUIElementTypes(XmlNode xmlnParent)
        {
            TypeUIElement tui = null;

            if (xmlnParent != null && xmlnParent.Name == "BatchPlusTypes")
            {
                bool IsAttributeConsumed = false;
                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    if (xmln.Name == "UIElement")
                    {
                        tui = new TypeUIElement();
                        // Recognized attributes are Name, HelpID, Type, Data, Filter, PageSize and
                        // ReturnType. PageSize goes through Convert.ToInt32 and throws on
                        // non-numeric text.
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            IsAttributeConsumed = false;
                            if (xmlaName.Name == "Name")
                            {
                                tui.Name = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            if (xmlaName.Name == "HelpID")
                            {
                                tui.HelpId = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Type")
                            {
                                tui.Type = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Data")
                            {
                                tui.Data = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Filter")
                            {
                                tui.Filter = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "PageSize")
                            {
                                tui.PageSize = Convert.ToInt32(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "ReturnType")
                            {
                                tui.ReturnType = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            if (IsAttributeConsumed == false)
                            {
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing UIElement [{0}] the attribute [{1}] was not recognized.", tui.Name, xmlaName.Name), false, true, false);
                            }
                        }

                        // Keyed by Name; a member's UIType must carry this name when it is not one
                        // of the built-in kinds in ParseMemberTypes.
                        sdUIElementTypes.Add(tui.Name, tui); // Keyed by string.  
                    }
                }
            }
        }


        /// <summary>
        /// ParseSetAndGroupTypes
        /// 
        /// This function loads the set and groups
        /// </summary>
        /// <param name="xmlnParent"></param>
        public void ParseSetAndGroupTypes(XmlNode xmlnParent)
        {
            // TypeGroup and TypeGroupSet objects are both assigned to this TypeSet variable. The
            // kinds share one attribute loop and are told apart afterwards with is checks.
            TypeSet ts = null;

            if (xmlnParent != null && xmlnParent.Name == "BatchPlusTypes")
            {
                bool IsAttributeConsumed = false;

                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    if (xmln.Name == "Set" || 
                        xmln.Name == "Group" ||
                        xmln.Name == "GroupSet")
                    {
                        if (xmln.Name == "Set")
                        {
                            // Build the Set as a group.
                            ts = new TypeSet();
                            IsAttributeConsumed = true;
                        }
                        else if (xmln.Name == "Group")
                        {
                            // Build the Set as a group.
                            ts = new TypeGroup();
                            IsAttributeConsumed = true;
                        }
                        else if (xmln.Name == "GroupSet")
                        {
                            ts = new TypeGroupSet();
                            IsAttributeConsumed = true;
                        }


                        IsAttributeConsumed = false;

                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            if (xmlaName.Name == "DataType")
                            {
                                ts.DataType = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Name")
                            {
                                ts.Name = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "HelpID")
                            {
                                ts.HelpId = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "UIType")
                            {
                                // UIType must be one of four exact names mapped onto TypeUIs.
                                // Anything else is reported as an invalid UIType, with the wording
                                // chosen by whether the object is a group.
                                if (xmlaName.Value == "StandardStatements")
                                {
                                    ts.UIType = TypeUIs.StandardStatements;
                                    IsAttributeConsumed = true;
                                }
                                else if (xmlaName.Value == "Comments")
                                {
                                    ts.UIType = TypeUIs.Comments;
                                    IsAttributeConsumed = true;
                                }
                                else if (xmlaName.Value == "Grid")
                                {
                                    ts.UIType = TypeUIs.Grid;
                                    IsAttributeConsumed = true;
                                }
                                else if (xmlaName.Value == "RadioSelection")
                                {
                                    ts.UIType = TypeUIs.RadioSelection;
                                    IsAttributeConsumed = true;
                                }
                                else
                                {
                                    if (ts is TypeGroup)
                                    {
                                        ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("The GroupType [{0}] has an invlaid UIType [{1}] specified.", ts.Name, xmlaName.Value), false, false, true);
                                    }
                                    else
                                    {
                                        ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("The SetType [{0}] has an invlaid UIType [{1}] specified.", ts.Name, xmlaName.Value), false, false, true);
                                    }
                                }
                            }
                            else if (xmlaName.Name == "GroupID")
                            {
                                ((TypeGroup)ts).GroupID = Convert.ToInt32(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "MaximumRows")
                            {
                                // MaximumRows goes through Convert.ToInt32, so non-numeric text
                                // throws and stops the definitions load instead of being reported.
                                ts.MaximumRows = Convert.ToInt32(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Layout")
                            {
                                ts.Layout = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Title")
                            {
                                ((TypeGroup)ts).Title = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            if (IsAttributeConsumed == false)
                            {
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing the set/group [{0}] the attribute [{1}] was not recognized.", ts.Name, xmlaName.Name), false, true, false);
                            }
                        }

                        // Checks run from the most specific kind to the least. A TypeGroup is also
                        // a TypeSet, so testing TypeSet first would file every group under sets.
                        if (ts is TypeGroupSet)
                        {
                            sdGroupSetTypes.Add(ts.Name, (TypeGroupSet)ts);
                        }
                        else if (ts is TypeGroup)
                        {
                            sdGroupTypes.Add(ts.Name, (TypeGroup)ts);
                        }
                        else if (ts is TypeSet)
                        {
                            sdSetTypes.Add(ts.Name, ts);
                        }

                        // The object is cached before its members are parsed, so a member may
                        // refer to its own group. A group defined later in the resource is not yet
                        // known and is reported as undefined.
                        ParseMemberTypes(ts.Members, xmln, ts.Name);
                    }
                }
            }
        }

        /// <summary>
        /// ParseMemberTypes
        /// 
        /// This function loads the elements that were defined as a Member for the parent element.
        /// </summary>
        /// <param name="lmt"></param>
        /// <param name="xmlnParent"></param>
        public void ParseMemberTypes(List<TypeMember> lmt, XmlNode xmlnParent, string sID)
        {
            TypeMember tm = null;

            bool IsAttributeConsumed = false;
            // Only Member children are read. Each becomes one TypeMember appended to the caller's
            // list in document order, even when some of its attributes were rejected.
            foreach (XmlNode xmln in xmlnParent.ChildNodes)
            {
                if (xmln.Name == "Member")
                {
                    tm = new TypeMember();
                    if (xmln.Attributes != null)
                    {
                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {
                            // The flag restarts for each attribute. A reference attribute counts
                            // as consumed only when its target exists, but its raw value is stored
                            // on the member either way.
                            IsAttributeConsumed = false;
                            if (xmlaName.Name == "Name")
                            {
                                tm.Name = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            if (xmlaName.Name == "HelpID")
                            {
                                tm.HelpId = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Border")
                            {
                                tm.Border = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Button")
                            {
                                tm.ButtonName = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Collapsible")
                            {
                                tm.Collapsible = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "DataType")
                            {
                                // The attribute is only accepted if the data type is defined.
                                tm.DataType = xmlaName.Value;
                                // The lookup reports a missing data element itself, and the
                                // unconsumed flag then adds a second report naming the owning
                                // section, subsection or set.
                                if (GetDataElementType(xmlaName.Value) != null)
                                {
                                    IsAttributeConsumed = true;
                                }
                            }
                            else if (xmlaName.Name == "DataTypeSecond")
                            {
                                // The attribute is only accepted if the data type is defined.
                                tm.DataTypeSecond = xmlaName.Value;
                                if (GetDataElementType(xmlaName.Value) != null)
                                {
                                    IsAttributeConsumed = true;
                                }
                            }
                            else if (xmlaName.Name == "GroupIndex")
                            {
                                // GroupIndex uses Convert.ToInt32, so non-numeric text throws and
                                // aborts the whole load rather than being reported.
                                tm.GroupIndex = Convert.ToInt32(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "GroupType")
                            {
                                // The attribute is only accepted if the group type is defined.
                                tm.GroupType = xmlaName.Value;
                                if (GetGroupType(xmlaName.Value) != null)
                                {
                                    IsAttributeConsumed = true;
                                }
                            }
                            else if (xmlaName.Name == "Layout")
                            {
                                tm.Layout = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "GroupSetType")
                            {
                                // The attribute is only accepted if the group set type is defined.
                                tm.GroupSetType = xmlaName.Value;
                                if (GetGroupSetType(xmlaName.Value) != null)
                                {
                                    IsAttributeConsumed = true;
                                }
                            }
                            else if (xmlaName.Name == "PageManager")
                            {
                                tm.PageManager = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "RangeUOM")
                            {
                                tm.RangeUOM = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "ExcludeRange")
                            {
                                // Convert.ToBoolean accepts True or False in any letter case;
                                // other text throws FormatException and aborts the load.
                                tm.IsRangeExcluded = Convert.ToBoolean(xmlaName.Value);
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "ReadOnly")
                            {
                                tm.ReadOnly = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "ReferenceElement")
                            {
                                tm.ReferenceElement = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "SetType")
                            {
                                tm.SetType = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Title")
                            {
                                tm.Title = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Text")
                            {
                                tm.Text = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "UIType")
                            {
                                // The raw text is always kept in UITypeUserDefined. Built-in names
                                // map case-insensitively onto TypeUIs, so CheckBox and checkbox
                                // both give TypeUIs.CheckBox.
                                tm.UITypeUserDefined = xmlaName.Value;
                                switch (tm.UITypeUserDefined.ToLower())
                                {
                                    case "bitmap":
                                        tm.UITypeInternal = TypeUIs.Bitmap;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "checkbox":
                                        tm.UITypeInternal = TypeUIs.CheckBox;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "filepath":
                                        tm.UITypeInternal = TypeUIs.FilePath;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "label":
                                        tm.UITypeInternal = TypeUIs.Label;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "recipetext":
                                        tm.UITypeInternal = TypeUIs.RecipeText;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "radiochoice":
                                        tm.UITypeInternal = TypeUIs.RadioChoice;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "utilityloader":
                                        tm.UITypeInternal = TypeUIs.UtilityLoader;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "copyvalues":
                                        tm.UITypeInternal = TypeUIs.CopyValues;
                                        IsAttributeConsumed = true;
                                        break;
                                    case "streamseditor":
                                        tm.UITypeInternal = TypeUIs.StreamsEditor;
                                        IsAttributeConsumed = true;
                                        break;
                                    default:
                                        // Any other value marks the member as user-defined, and
                                        // the value must name a loaded UI element. A miss is
                                        // reported once, through the unconsumed flag, because
                                        // GetUIElementType stays silent.
                                        tm.UITypeInternal = TypeUIs.UserDefined;
                                        if (GetUIElementType(tm.UITypeUserDefined) != null)
                                        {
                                            IsAttributeConsumed = true;
                                        }
                                        break;
                                }
                            }
                            else if (xmlaName.Name == "UITypeSecond")
                            {
                                // UITypeSecond, unlike UIType and DataTypeSecond, is stored
                                // without any check.
                                tm.UITypeUserDefinedSecond = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "UIHeight")
                            {
                                tm.UIHeight = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "UIWidth")
                            {
                                tm.UIWidth = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }
                            else if (xmlaName.Name == "Value")
                            {
                                tm.Value = xmlaName.Value;
                                IsAttributeConsumed = true;
                            }


                            if (IsAttributeConsumed == false)
                            {
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing a member entry of [{0}] the [{1}] with a value of [{2}] was not recognized.", sID, xmlaName.Name, xmlaName.Value), false, true, false);
                            }
                        }
                    }
                    // The member is added before its commands are parsed, and tm refers to the
                    // stored object, so the commands land on the listed member.
                    lmt.Add(tm);
                    // Now if the member has children it is a group member.
                    if (xmln.ChildNodes.Count > 0)
                    {
                        // Any child node triggers command parsing. The context joins the parent ID
                        // and the member name, so member Temp in section Inputs reports errors as
                        // Inputs:Temp.
                        ParseCommands(tm.Commands, xmln, sID + ":" + tm.Name);
                    }
                }
            }
        }

        /// <summary>
        /// ParseCommands
        /// 
        /// This function loads all of the command elements into the list passed in.
        /// </summary>
        /// <param name="lstCommands"></param>
        /// <param name="xmlnParent"></param>
        public void ParseCommands(List<TypeCommand> lstCommands, XmlNode xmlnParent, string sID)
        {
            TypeCommand tc = null;

            bool IsAttributeConsumed = false;
            foreach (XmlNode xmln in xmlnParent.ChildNodes)
            {
                if (xmln.Name == "Command")
                {
                    tc = new TypeCommand();
                    // Each Command child becomes one TypeCommand with Action and Event. Other
                    // attributes are reported one by one, and child elements with other names are
                    // skipped.
                    foreach (XmlAttribute xmlaName in xmln.Attributes)
                    {
                        IsAttributeConsumed = false;
                        if (xmlaName.Name == "Action")
                        {
                            tc.Action = xmlaName.Value;
                            IsAttributeConsumed = true;
                        }
                        else if (xmlaName.Name == "Event")
                        {
                            tc.Event = xmlaName.Value;
                            IsAttributeConsumed = true;
                        }

                        if (IsAttributeConsumed == false)
                        {
                            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing Commands[{0}] the attribute [{1}] was not recognized.", sID, xmlaName.Name), false, true, false);
                        }
                    }
                    lstCommands.Add(tc);
                }
            }
        }


        /// <summary>
        /// Writes the group line, then recurses with five more spaces of indent: members naming a
        /// SetType go to ReportOperationSets, and members naming a GroupType come back here.
        /// SetType wins when a member has both. The indexer throws KeyNotFoundException for a group
        /// that was never loaded, and nothing here catches it.
        /// </summary>
        public void ReportOperationGroups(TypeMember tm, string sIndent)
        {
            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, sIndent + "Group: GroupType[" + tm.GroupType + "]", false, true, true);
            TypeSet ts = sdGroupTypes[tm.GroupType];
            foreach (TypeMember tmMember in ts.Members)
            {
                if (tmMember.SetType != null)
                {
                    ReportOperationSets(tmMember,sIndent + "     ");
                }
                else if (tmMember.GroupType != null)
                {
                    ReportOperationGroups(tmMember, sIndent + "     ");

                }
            }
        }

        /// <summary>
        /// Prints the set, then indents its members five more. Called with 10 spaces, it writes the
        /// Set line at 10 and member lines at 15. Each member's data element and user-defined UI
        /// element go at 20, and nested sets start their own Set line at 20.
        /// </summary>
        public void ReportOperationSets(TypeMember tm, string sIndent)
        {
            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, sIndent + "Set: SetType[" + tm.SetType + "]", false, true, true);
            TypeSet ts = sdSetTypes[tm.SetType];
            sIndent += "     ";
            foreach (TypeMember tmMember in ts.Members)
            {
                if (tmMember.SetType != null)
                {
                    ReportOperationSets(tmMember, sIndent + "     ");
                }
                else
                {
                    ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, sIndent + "Member: DataType[" + tmMember.DataType + "] UITypeInternal[" + tmMember.UITypeInternal + "] UITypeUserDefined[" + tmMember.UITypeUserDefined + "]", false, true, true);
                    if (tmMember.DataType != null)
                    {
                        // Only the data element lookup is guarded: a missing DataType is reported
                        // with the exception text and the walk continues. A missing user-defined
                        // UI element below throws out of the report.
                        try
                        {
                            ReportOperationDataTypes(sdDataElementTypes[tmMember.DataType], sIndent + "     ");
                        }
                        catch (Exception ex)
                        {
                            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, "The DataElementType [" + tmMember.DataType + "] had the following error: " + ex.Message, false, false, true);
                        }
                    }
                    if (tmMember.UITypeInternal == TypeUIs.UserDefined && tmMember.UITypeUserDefined != null)
                    {
                        // sdUIElementTypes yields TypeUIElement, so overload resolution picks the
                        // TypeUIElement version despite the shared method name.
                        ReportOperationDataTypes(sdUIElementTypes[tmMember.UITypeUserDefined], sIndent + "     ");
                    }
                }
            }
        }

        /// <summary>
        /// Both overloads write the element's own ReportLine text at ErrLvlThd; the element
        /// receives the indent and formats the line.
        /// </summary>
        public void ReportOperationDataTypes(TypeDataElement tde, string sIndent)
        {
            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, tde.ReportLine(sIndent), false, true, true);
        }
        public void ReportOperationDataTypes(TypeUIElement tuie, string sIndent)
        {
            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, tuie.ReportLine(sIndent), false, true, true);
        }

      
        /// <summary>
        /// Delegates to each loaded definition's own UnitTest, in this order: data elements, UI
        /// elements, sets, groups, group sets. Operations are not visited.
        /// </summary>
        public void UnitTest()
        {
            foreach (TypeDataElement tde in sdDataElementTypes.Values)
            {
                tde.UnitTest();
            }
            foreach (TypeUIElement tuie in sdUIElementTypes.Values)
            {
                tuie.UnitTest();
            }
            foreach (TypeSet ts in sdSetTypes.Values)
            {
                ts.UnitTest();
            }
            foreach (TypeGroup tg in sdGroupTypes.Values)
            {
                tg.UnitTest();
            }
            foreach (TypeGroupSet tgs in sdGroupSetTypes.Values)
            {
                tgs.UnitTest();
            }
        }

        /// <summary>
        /// Walks operations in name order, because the dictionary is sorted, and prints each
        /// section at five spaces. It descends only into members that carry a GroupType; other
        /// members and subsections are not printed.
        /// </summary>
        public void ReportOperations()
        {
            foreach (TypeOperation to in sdOperationTypes.Values)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, "Operation: Name[" + to.Name + "] Category[" + to.Category + "] DatabaseID[" + to.DatabaseID + "]", false, true, true);
                string sIndent = "     ";
                foreach (TypeSection ts in to.Sections)
                {
                    ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, sIndent + "Section: Name[" + ts.Name + "] Type[" + ts.Type + "] Layout[" + ts.Layout + "]", false, true, true);
                    foreach (TypeMember tm in ts.Members)
                    {
                        if (tm.GroupType != null)
                        {
                            ReportOperationGroups(tm, sIndent + "     ");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the same per-definition UnitTest calls as UnitTest, except that group sets are
        /// left out.
        /// </summary>
        public void ReportFieldTypes()
        {
            foreach (TypeDataElement tde in sdDataElementTypes.Values)
            {
                tde.UnitTest();
            }
            foreach (TypeUIElement tuie in sdUIElementTypes.Values)
            {
                tuie.UnitTest();
            }
            foreach (TypeSet ts in sdSetTypes.Values)
            {
                ts.UnitTest();
            }
            foreach (TypeGroup tg in sdGroupTypes.Values)
            {
                tg.UnitTest();
            }
        }

        /// <summary>
        /// Static lists loaded from the language database, merged with the lists defined in the BPBT resource.
        /// </summary>
        private class StaticListManager
        {
            /// <summary>
            /// One instance per language database path, created on first request by
            /// GetStaticListManager and never removed. The static constructor creates this pool.
            /// </summary>
            private static Dictionary<string, StaticListManager> objectPool;

            /// <summary>
            /// Database rows keep Key, DisplayName and the Value column separately. Items from the
            /// resource use the item name as both Key and DisplayName.
            /// </summary>
            private class ListItem
            {
                public ListItem(string key, string displayValue, string internalValue)
                {
                    this.Key = key;
                    this.DisplayName = displayValue;
                    this.InternalValue = internalValue;
                }

                public string Key { get; private set; }
                public string DisplayName { get; private set; }
                public string InternalValue { get; private set; }
            }

            /// <summary>
            /// Maps each list name to its items in load order; every lookup scans these lists
            /// linearly.
            /// </summary>
            private Dictionary<string, List<ListItem>> sdListsTypes = new Dictionary<string, List<ListItem>>();

            /// <summary>
            /// Loads every row of TblStaticListLibrary into lists grouped by ListName, then
            /// overlays the lists read from the BPBT resource.
            /// </summary>
            private StaticListManager(string databasePath)
            {
                try
                {
                    using (OleDbConnection connection = SQLCommandAdapter.CreateConnection(databasePath))
                    {
                        connection.Open();
                        string[] columns = new[] { "[ListName]",
                                                    "[Key]",
                                                    "[DisplayName]",
                                                    "[Value]"};

                        // The select is built from the table name and the bracketed columns. The
                        // reader ordinals are then looked up by name, so column order in the query
                        // does not matter.
                        using (OleDbCommand command = new OleDbCommand(SQLHelper.CreateSelectSQL("TblStaticListLibrary", columns), connection))
                        {
                            using (OleDbDataReader myReader = command.ExecuteReader())
                            {
                                int listNameOrdinal = myReader.GetOrdinal("ListName");
                                int keyOrdinal = myReader.GetOrdinal("Key");
                                int nameOrdinal = myReader.GetOrdinal("DisplayName");
                                int valueOrdinal = myReader.GetOrdinal("Value");

                                while (myReader.Read() == true)
                                {
                                    // GetString throws on a NULL cell. Like any failure here, this
                                    // ends the read, is reported by the catch, and leaves the rows
                                    // already added in place.
                                    var listName = myReader.GetString(listNameOrdinal);
                                    if (!sdListsTypes.ContainsKey(listName))
                                    {
                                        sdListsTypes.Add(listName, new List<ListItem>());
                                    }
                                    var item = new ListItem(myReader.GetString(keyOrdinal), myReader.GetString(nameOrdinal), myReader.GetString(valueOrdinal));
                                    // Rows sharing a ListName append to one list in reader order,
                                    // which is the order the lookups search.
                                    sdListsTypes[listName].Add(item);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //non-critical error: if we can't load the static list from DB, inform the user then move on
                    ErrorReporter.ErrorReporter.ReportError(null, ErrorLevel.ErrLvlMajErr, ex.ToString(), true, false, true);
                }

                // Resource lists replace database lists of the same name instead of merging with
                // them. For example, a database list Units with three rows and a resource list
                // Units with two items leaves exactly the two resource items, each keyed by its
                // own name.
                foreach (var kvp in operationModelListType)
                {
                    if (sdListsTypes.ContainsKey(kvp.Key))
                    {
                        sdListsTypes[kvp.Key].Clear();
                    }
                    else
                    {
                        sdListsTypes.Add(kvp.Key, new List<ListItem>());
                    }
                    foreach (var listValuesPair in kvp.Value)
                    {
                        sdListsTypes[kvp.Key].Add(new ListItem(listValuesPair.Key, listValuesPair.Key, listValuesPair.Value));
                    }
                }
            }

            /// <summary>
            /// The pool is keyed by the exact path string, so two spellings of one file create two
            /// instances, and each reads the database.
            /// </summary>
            public static StaticListManager GetStaticListManager(string databasePath)
            {
                if (!objectPool.ContainsKey(databasePath))
                {
                    objectPool.Add(databasePath, new StaticListManager(databasePath));
                }
                return objectPool[databasePath];
            }

            /// <summary>
            /// Runs once before the class is first used. It creates the pool and reads List
            /// elements from the embedded BPBT resource into operationModelListType, which every
            /// instance shares. An exception here, such as a repeated list name, surfaces as
            /// TypeInitializationException on every later use of the class.
            /// </summary>
            static StaticListManager()
            {
                objectPool = new Dictionary<string, StaticListManager>();

                if(null == operationModelListType)
                {
                    operationModelListType = new Dictionary<string, Dictionary<string, string>>();

                    Stream myStream = null;
                    XmlReader fileReader = null;
                    try
                    {
                        myStream = typeof(StaticListManager).Assembly.GetManifestResourceStream("DorvaDex.BPBT.xml");
                        fileReader = XmlReader.Create(myStream);

                        XmlDocument xmlBPBTXMLDocObject = new XmlDocument();
                        xmlBPBTXMLDocObject.Load(fileReader);

                        ParseModelListTypes(xmlBPBTXMLDocObject.FirstChild);
                    }
                    finally
                    {
                        if (myStream != null)
                        {
                            myStream.Close();
                        }
                        if (fileReader != null)
                        {
                            fileReader.Close();
                        }
                    }
                }

                
            }

            /// <summary>
            /// Reads each List element under the BatchPlusTypes root. Its Name attribute gives the
            /// list name, empty when absent. Each child's Name and Value attributes give one entry,
            /// and a missing attribute stays an empty string.
            /// </summary>
            private static void ParseModelListTypes(XmlNode xmlnParent)
            {
                if (xmlnParent == null || xmlnParent.Name != "BatchPlusTypes")
                {
                    return;
                }

                foreach (XmlNode xmln in xmlnParent.ChildNodes)
                {
                    if (xmln.Name == "List")
                    {
                        string listName = "";

                        foreach (XmlAttribute xmlaName in xmln.Attributes)
                        {

                            if (xmlaName.Name == "Name")
                            {
                                listName = xmlaName.Value;
                            }
                            else
                            {
                                // Any List attribute other than Name is reported. The message
                                // carries the list name only if Name came earlier in attribute
                                // order.
                                ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlCritErr, string.Format("While processing List Element [{0}] the attribute [{1}] was not recognized.", listName, xmlaName.Name), false, true, false);
                            }
                        }

                        Dictionary<string, string> listValuesPair = new Dictionary<string, string>();
                        foreach (XmlNode xmlLVNode in xmln.ChildNodes)
                        {
                            string listItemName = "";
                            string listItemValue = "";

                            foreach (XmlAttribute xmlaName in xmlLVNode.Attributes)
                            {
                                switch (xmlaName.Name)
                                {
                                    case "Name":
                                        listItemName = xmlaName.Value;
                                        break;
                                    case "Value":
                                        listItemValue = xmlaName.Value;
                                        break;
                                    default:
                                        var message = string.Format("While processing list entries of List [{0}] the " +
                                                                    "attribute [{1}] was not recognized.",
                                            listName, xmlaName.Name);
                                        ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager",
                                            ErrorLevel.ErrLvlCritErr, message, false, true, false);
                                        break;
                                }
                            }

                            // Dictionary.Add throws on a repeated item name within one list, and
                            // the Add after this loop throws the same way on a repeated list name.
                            listValuesPair.Add(listItemName, listItemValue);
                        }
                        operationModelListType.Add(listName, listValuesPair);
                    }
                }
            }

            /// <summary>
            /// Prefix that lets one argument name several lists, as in InternalID:A,B.
            /// </summary>
            private const string InternalIDPrefix = "InternalID:";
            /// <summary>
            /// Lists parsed from the resource, mapping each list name to item name and value pairs.
            /// Filled once by the static constructor and copied into each instance's lists.
            /// </summary>
            static Dictionary<string, Dictionary<string, string>> operationModelListType;

            /// <summary>
            /// Maps display name to internal value across all the named lists. A later list
            /// overwrites an earlier one on a shared display name: if A has X to 1 and B has X to
            /// 2, InternalID:A,B gives X to 2. Unknown list names add nothing.
            /// </summary>
            public Dictionary<string, string> GetListType(string listNameArg)
            {
                string[] listArray = GetListNameArray(listNameArg);

                Dictionary<string, string> rtnList = new Dictionary<string, string>();
                foreach (var listName in listArray)
                {
                    if (sdListsTypes.ContainsKey(listName))
                    {
                        foreach (var i in sdListsTypes[listName])
                            rtnList[i.DisplayName] = i.InternalValue;
                    }
                }
                return rtnList;
            }

            /// <summary>
            /// The first match wins, across lists in argument order and within a list in load
            /// order; null when nothing matches.
            /// </summary>
            public string GetKey(string listNameArg, string displayValue)
            {
                var nameArray = GetListNameArray(listNameArg);

                foreach (var listName in nameArray)
                {
                    if (sdListsTypes.ContainsKey(listName))
                    {
                        foreach (var i in sdListsTypes[listName])
                        {
                            if (i.DisplayName == displayValue)
                            {
                                return i.Key;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Same search order as GetKey, matching on Key and returning the display name, or
            /// null.
            /// </summary>
            public string GetDisplayValue(string listNameArg, string keyValue)
            {
                var nameArray = GetListNameArray(listNameArg);

                foreach (var listName in nameArray)
                {
                    if (sdListsTypes.ContainsKey(listName))
                    {
                        foreach (var i in sdListsTypes[listName])
                        {
                            if (i.Key == keyValue)
                            {
                                return i.DisplayName;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Unknown lists are skipped, so the result may be empty but is never null.
            /// </summary>
            public List<string> GetDisplayList(string listNameArg)
            {
                var list = new List<string>();

                var nameArray = GetListNameArray(listNameArg);

                foreach (var listName in nameArray)
                {
                    if (sdListsTypes.ContainsKey(listName))
                    {
                        foreach (var i in sdListsTypes[listName])
                        {
                            list.Add(i.DisplayName);
                        }
                    }
                }

                return list;
            }

            /// <summary>
            /// Splits only prefixed arguments: InternalID:A,B gives A and B, while Units gives just
            /// Units. String.Split always returns at least one element, so the fallback applies
            /// only to unprefixed names. Names are not trimmed, so InternalID:A, B looks up " B".
            /// The argument must not be null, because StartsWith is called on it.
            /// </summary>
            private string[] GetListNameArray(string listNameArg)
            {
                string[] listArray = null;

                if (listNameArg.StartsWith(InternalIDPrefix))
                {
                    listNameArg = listNameArg.Remove(0, InternalIDPrefix.Length);
                    listArray = listNameArg.Split(',');
                }

                if (listArray == null || listArray.Length == 0)
                {
                    listArray = new[] { listNameArg };
                }

                return listArray;
            }
        }
    }
}
