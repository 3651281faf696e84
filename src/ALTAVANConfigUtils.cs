/*
 * Declares the contracts shared by the form layer: the calls a command control accepts, callbacks
 * for deleting rows, the services a scheme-node owner provides (list lookups, focus, notifications
 * and flags), adding and removing adornments per element and row, and the kinds of UI client. Only
 * signatures appear here, so behaviour comes from the classes that implement them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelneLia;
using BelneLia.BatchPlus.Types;
using System.Windows.Forms; 

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Row limits are given as strings, so each implementer parses them and decides what to do with
    /// bad text.
    /// </summary>
    public interface ALTAVANCommandControlInterface
    {
        bool CCISetValue(String sNewValue);
        void CCISetExclusionList(List<string> lstExclusions);
        bool CCIIsEnabled();
        /// <summary>
        /// Enabling and disabling are tied to a specific DataElement rather than to the control as
        /// a whole.
        /// </summary>
        void CCISetToEnabled(DataElement de);
        void CCISetToDisabled(DataElement de);
        /// <summary>
        /// Links a target element to the element that supplies its list of choices.
        /// </summary>
        void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList);
        void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows);
        void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows);
        int CCIGetNumberOfRows();
        int CCIGetCurrentIndex();
    }

    /// <summary>
    /// Because the flag is passed by ref, each handler in a multicast invocation sees the value the
    /// previous one left, so the caller reads the last value written.
    /// </summary>
    public delegate void CanBeDeleted(DataElement sender, ref bool bCanBeDeleted);

    /// <summary>
    /// Raised by DataElement.Delete with the value of the deleted row.
    /// </summary>
    public delegate void ItemDeleted(string sValue);

    /// <summary>
    /// A section header or control that releases itself when its SchemeNode is cleared.
    /// </summary>
    public interface ALTAVANUnwinder
    {
        void Unwind();
    }

    public interface OperationsUserInterfaceClientInterface
    {
        String Form_Edit(bool bAutoEnd);
        void Form_Finalize(DataOperation dop);
        bool Form_Close(DataOperation dop);
        void Form_Initialize(SchemeNode sn);
    }
    public interface ALTAVANSchemeNodeOwnerInterface
    {
        double FormatDouble(double d);
        double RecipeTextViewSize { get; set; }
        String Form_GetDefaultValue(DataElement de);
        /// <summary>
        /// These lookups translate between a list's value column and its display or root-name
        /// column for one row.
        /// </summary>
        String GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn);
        String GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue);
        String GetValueColumn(string sListName, string sRowWithThisDisplayColumn);
        System.Data.DataSet GetList(String sListName, DataOperation dop);
        System.Data.DataSet GetAllLists();
        System.Data.DataSet GetDynamicListFromDataElement(DataOperation DOP, string sKeyOfField, bool bMustReload);
        int GetListWidth(string sListName);
        DataOperation DOP
        {
            get;
        }
        SchemeNode FieldFocused
        {
            get;
            set;
        }
        bool RecipeTextGenerationBlock
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only here, unlike the other flags, which callers may set.
        /// </summary>
        bool FieldIndexesAreUpdating
        {
            get;
        }
        void Notification_EditOccurred(SchemeNode sn);
        void Notification_FocusedObject(SchemeNode sn);
        bool BlockCommandFunctions { get; set; }

        void Form_Perform_Validation();
        void Event_NotifyValueChanged();
        void Event_Streams_Click(System.Object sender, System.Windows.RoutedEventArgs e);
    }
    public interface ALTAVANDisplayModifier
    {
        /// <summary>
        /// Adornments are addressed by element, page index and row index.
        /// </summary>
        void ALTAVANDisplayModifier_Add(Adornments aToBeAdded, DataElement de, int nPageIndex, int nRowIndex);
        void ALTAVANDisplayModifier_Remove(Adornments aToBeRemoved, DataElement de, int nPageIndex, int nRowIndex);
        void ALTAVANDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex);
    }

    public enum OperationsUserInterfaceClientType { NetForm, WindowsPresentationFoundation };
}
