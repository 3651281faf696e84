/*
 * Holds the definitions parsed from the type and operation files as plain serializable classes: an
 * operation holds sections, sections hold subsections and members, and sets, groups and group sets
 * hold members, which may carry commands. Each definition reports itself as one line. ReportLine
 * writes the runtime kind, the name and the help id, then calls the virtual ReportFields, which
 * each subclass overrides to append its own fields. The constructors create every list, so a new
 * definition starts with empty lists rather than null.
 */
using System;
using System.Collections.Generic;

using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// What every definition parsed from BPBT.xml and BPOD.xml carries.
    /// </summary>
    [Serializable]
    public class TypeBaseElement
    {
        public string Name { get; set; }
        public string HelpId { get; set; }

        /// <summary>
        /// Reports this definition as one line.
        /// </summary>
        public void UnitTest()
        {
            // The source is always OperationsTypeManager and the indent is empty, so the line
            // reads like "ErrLvlThd [OperationsTypeManager] TypeDataElement: Name[Comments] ...".
            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.ErrLvlThd, ReportLine(""), false, true, true);
        }

        /// <summary>
        /// The definition's line: its kind, its name and the fields the parser filled.
        /// </summary>
        internal string ReportLine(string sIndent)
        {
            // GetType().Name gives the runtime class, so a TypeGroupSet reports itself as
            // TypeGroupSet even though it adds no fields of its own.
            return sIndent + GetType().Name + ": Name[" + Name + "] HelpId[" + HelpId + "]" + ReportFields();
        }

        /// <summary>
        /// The base adds nothing, so a plain TypeBaseElement reports only its name and help id.
        /// </summary>
        protected virtual string ReportFields()
        {
            return "";
        }
    }

    [Serializable]
    public class TypeDataElement : TypeBaseElement
    {
        public string Type { get; set; }
        public int DataElementID { get; set; }
        public bool Internal { get; set; }

        public TypeDataElement()
        {
        }

        public TypeDataElement(string name)
        {
            Name = name;
        }

        protected override string ReportFields()
        {
            return " Type[" + Type + "] DataElementID[" + DataElementID + "] Internal[" + Internal + "]";
        }
    }

    [Serializable]
    public class TypeUIElement : TypeBaseElement
    {
        public string Type { get; set; }
        public string Data { get; set; }
        public string Filter { get; set; }
        public string ReturnType { get; set; }
        public int PageSize { get; set; }

        protected override string ReportFields()
        {
            // String concatenation prints a null field as nothing, which is why unset fields show
            // as "Data[]" or "Filter[]".
            return " Type[" + Type + "] Data[" + Data + "] Filter[" + Filter + "] ReturnType[" + ReturnType + "] PageSize[" + PageSize + "]";
        }
    }

    [Serializable]
    public class TypeSet : TypeBaseElement
    {
        public string DataType { get; set; }
        public string Layout { get; set; }
        /// <summary>
        /// An unset UIType reads as Bitmap because Bitmap is the enum's zero value, so a report
        /// line shows "UIType[Bitmap]" when the parser filled nothing in.
        /// </summary>
        public TypeUIs UIType { get; set; }
        public int MaximumRows { get; set; }
        public List<TypeMember> Members { get; set; }

        public TypeSet()
        {
            Members = new List<TypeMember>();
        }

        protected override string ReportFields()
        {
            return " DataType[" + DataType + "] Layout[" + Layout + "] UIType[" + UIType + "] MaximumRows[" + MaximumRows + "] Members[" + Members.Count + "]";
        }
    }

    [Serializable]
    public class TypeGroup : TypeSet
    {
        public int GroupID { get; set; }
        public string Title { get; set; }

        protected override string ReportFields()
        {
            // The set's fields come first and the group's after them, giving for example "...
            // Members[6] GroupID[10] Title[Heating]".
            return base.ReportFields() + " GroupID[" + GroupID + "] Title[" + Title + "]";
        }
    }

    /// <summary>
    /// Has the same fields as TypeGroup; only the runtime type differs, and that difference shows
    /// in report lines and lets group sets be told apart.
    /// </summary>
    [Serializable]
    public class TypeGroupSet : TypeGroup
    {
    }

    /// <summary>
    /// A member of a section, subsection, set, group or group set.
    /// </summary>
    [Serializable]
    public class TypeMember : TypeBaseElement
    {
        public string Border { get; set; }
        public string ButtonName { get; set; }
        public string Collapsible { get; set; }
        public string DataType { get; set; }
        public string DataTypeSecond { get; set; }
        public string GroupType { get; set; }
        public string GroupSetType { get; set; }
        public string SetType { get; set; }
        public string Layout { get; set; }
        public string PageManager { get; set; }
        public string RangeUOM { get; set; }
        public string ReadOnly { get; set; }
        public string ReferenceElement { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string UITypeUserDefined { get; set; }
        public string UITypeUserDefinedSecond { get; set; }
        public string UIHeight { get; set; }
        public string UIWidth { get; set; }
        public string Value { get; set; }
        public int GroupIndex { get; set; }
        public bool IsRangeExcluded { get; set; }
        public TypeUIs UITypeInternal { get; set; }
        public List<TypeCommand> Commands { get; set; }

        public TypeMember()
        {
            Commands = new List<TypeCommand>();
        }

        /// <summary>
        /// "GroupSet", "Group", "Set" or "Data", from the first of GroupSetType, GroupType,
        /// SetType and DataType that is set; null when none is.
        /// </summary>
        public string MemberType
        {
            get
            {
                // The checks run in order, so a member that sets both GroupType and DataType
                // counts as a Group, and one with GroupSetType always counts as a GroupSet.
                if (GroupSetType != null)
                {
                    return "GroupSet";
                }
                if (GroupType != null)
                {
                    return "Group";
                }
                if (SetType != null)
                {
                    return "Set";
                }
                if (DataType != null)
                {
                    return "Data";
                }
                return null;
            }
        }

        /// <summary>
        /// A copy whose fields the factory may change without changing this definition.
        /// </summary>
        public TypeMember CreateCopy()
        {
            // MemberwiseClone is shallow: reassigning a field on the copy leaves this definition
            // alone, but Commands is the same list object in both, so adding to or removing from
            // it changes both.
            return (TypeMember)MemberwiseClone();
        }
    }

    [Serializable]
    public class TypeCommand
    {
        public string Action { get; set; }
        public string Event { get; set; }
    }

    [Serializable]
    public class TypeSection
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Layout { get; set; }
        public List<TypeSubsection> Subsections { get; set; }
        public List<TypeMember> Members { get; set; }

        public TypeSection()
        {
            Subsections = new List<TypeSubsection>();
            Members = new List<TypeMember>();
        }
    }

    /// <summary>
    /// A list of selections in a section: its DataType element is the predicate of its members,
    /// which apply when that element holds Value.
    /// </summary>
    [Serializable]
    public class TypeSubsection : TypeBaseElement
    {
        public string DataType { get; set; }
        public string GroupType { get; set; }
        public string IncludeResetEntry { get; set; }
        public string Layout { get; set; }
        public string Value { get; set; }
        public TypeUIs TypeUI { get; set; }
        public List<TypeMember> Members { get; set; }

        public TypeSubsection()
        {
            Members = new List<TypeMember>();
        }
    }

    [Serializable]
    public class TypeOperation : TypeBaseElement
    {
        /// <summary>
        /// These fields are filled by the parser; a section has no HelpId or report line because
        /// TypeSection does not derive from TypeBaseElement.
        /// </summary>
        public string Category { get; set; }
        public int OperationID { get; set; }
        public int DatabaseID { get; set; }
        public List<TypeSection> Sections { get; set; }

        public TypeOperation()
        {
            Sections = new List<TypeSection>();
        }
    }
}
