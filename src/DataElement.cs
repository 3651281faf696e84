using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelneLia.BatchPlus.Types
{
   /// <summary>
   /// Contains a value denoted by a string
   /// </summary>
   [Serializable]
   public class DataElement : DataEntityBase
   {
      private static OperationsPropertiesManager opm;

      private System.Globalization.CultureInfo CultureInfoInternal = new System.Globalization.CultureInfo("en-US", false);

      private Key key;                                                    // handle to the key object for this element
      private int nDatabaseID;                                            // the database record ID
      private TypeDataElement tde;                                        // handle to the type contained by this element

      private List<DataElementCore> lstDECore = new List<DataElementCore>();

      private TypeValues tvFieldType;                                     // the type of value contained by this element
      private object oUIControl = null;									 // stores the UIControl used by this data element.
      private DataGroup dgParent = null;									 // stores the DataGroup that contains this DataElement.
      private bool bIsColumn;                                             // indicates that this element is a list of elements

      // list of error messages from transfer to ProcessManagement
      private List<DataElementError> lstErrors = new List<DataElementError>();

      /// <summary>Indicates that this element has to be simulated: Format {ElementName[AttributeName[,AttributeValue],]*;}*</summary>
      private string sSimulation;                                         // stores a string
      /// <summary>
      /// The error message for validating string-integer and string-double conversion.
      /// </summary>
      private static string sInvalidFormatMessage = null;

      /// <summary>
      /// Stores true value of the value field.
      /// </summary>
      private string sTrueValue = null;  // Store the value of the 'true' parameter

      /// <summary>
      /// Used to determine if the value of the data element is the page controller's value. Page controllers do not
      /// have rows; instead they act as an aggregate or summary.
      /// </summary>
      public bool IsPageController { get; set; }

      /// <summary>
      /// Used to determine if the data element is paged. If the value is false, then the data element's row index will be manipulated directly and the paging logic will not be invoked.
      /// </summary>
      public bool IsPaged { get; set; }

      /// <summary>
      /// Gets the error status of the data element
      /// </summary>
      public bool ErrorsProcessed
      {
         get
         {
            // Every per-row member indexes the shared core list with RowIndex + PageOffset.
            // RowIndex is relative to the current page: with page size 10 and PageIndex 2 (offset
            // 20), row 3 reads core 23. RowIndex must be set to the wanted row before access, or
            // the list throws ArgumentOutOfRangeException.
            DataElementCore core = lstDECore[RowIndex + this.PageOffset];
            return core.ErrorsProcessed;
         }
         set
         {
            // The processed flag is kept per row.
            DataElementCore core = lstDECore[RowIndex + this.PageOffset];
            core.ErrorsProcessed = value;
         }
      }

      /// <summary>
      /// Gets the true value
      /// </summary>
      public string TrueValue
      {
         get { return this.sTrueValue; }
         set { this.sTrueValue = value; }
      }

      /// <summary>
      /// Gets the page offset for the data element. The page offset is calculated by the page index and the page size.
      /// </summary>
      public int PageOffset
      {
         get
         {
            if (this.IsPaged)
            {
              // PageManager must be set whenever IsPaged is true. Otherwise this line throws
              // NullReferenceException.
              return this.PageManager.PageOffset;
            }
            else
            {
               return 0;
            }
         }
      }

      /// <summary>
      /// Stores the page management data element
      /// </summary>
      public PageManager PageManager { get; set; }

      /// <summary>
      /// Appends a page or set of rows for all of the managed data elements.
      /// </summary>
      public void PageAppend()
      {
         // Adds PageSize rows to each managed element, one row per element per pass, so all
         // managed columns stay the same length. For example, page size 5 with 3 managed elements
         // adds 15 cores and raises PageCount by 1.
         for (int i = 0; i < this.PageManager.PageSize; i++)
         {
            foreach (DataElement de in this.PageManager.ManagedElements)
            {
               de.AddCore();
               // New cores are appended at the end, so resetting RowIndex does not select the new
               // rows. It only keeps the index within range.
               de.RowIndex = 0;
            }
         }

         this.PageManager.PageCount++;
      }

      /// <summary>
      /// Deletes the last page or set of rows from the data element list.
      /// </summary>
      public void  PageDelete()
      {
         for (int i = 0; i < this.PageManager.PageSize; i++)
         {
            foreach (DataElement de in this.PageManager.ManagedElements)
            {
               // Each pass removes the core at the last page's offset, whatever the current page.
               // The next core then shifts into that slot, so PageSize passes remove the last
               // page's rows. Every managed element is cut by the same amount, and its RowIndex
               // is left at 0 as before.
               de.RowIndex = (this.PageManager.PageCount - 1) * this.PageManager.PageSize - de.PageOffset;
               de.Delete();
               de.RowIndex = 0;
            }

            
         }  

         this.PageManager.PageCount--;
      }

      /// <summary>
      /// Stores the binding path to an element's associated data sub-element
      /// </summary>
      public string AssociatedData { get; set; }
      /// <summary>
      /// Gets the Recipe text of the element's associated data subelement
      /// </summary>
      public object AssociatedDataRecipeText
      {
         get
         {
            DataElementCore core = lstDECore[RowIndex + PageOffset];
            return core.oAssociatedDataRecipeText;
         }
         set
         {
            // The associated-data text is kept per row.
            DataElementCore core = lstDECore[RowIndex + PageOffset];
            core.oAssociatedDataRecipeText = value;
         }
      }

      /// <summary>
      /// Gets/Sets the associated elements of this element (when the DataElement is a column)
      /// </summary>
      private List<DataElement> lstAssociatedElements;

      public List<DataElement> AssociatedElements
      {
         get
         {
            return lstAssociatedElements;
         }
         set
         {
            lstAssociatedElements = value;
         }
      }

      /// <summary>
      /// Gets/Sets the consequent elements of this element, that is the elements that depend on the value of this element
      /// </summary>
      private Dictionary<string, List<DataElement>> dylstConsequentElements = new Dictionary<string, List<DataElement>>();

      public Dictionary<string, List<DataElement>> ConsequentElements
      {
         get
         {
            return dylstConsequentElements;
         }
         set
         {
            dylstConsequentElements = value;
         }
      }

      /// <summary>
      /// Adds a new DataElementCore to the List<DataElementCore>
      /// </summary>
      /// <returns></returns>
      public void Add()
      {
         // A column holds no cores of its own. A new row goes to each associated element, which
         // must be set and non-null for a column.
         if (IsColumn == true)
         {
            foreach (DataElement de in AssociatedElements)
            {
               de.AddCore();
            }
         }
         else
         {
            this.AddCore();
         }
      }
      
      protected void AddCore()
      {
         lstDECore.Add(new DataElementCore());
      }

      public DataElement AssociatedUOM { get; set; }
      public DataElement AssociatedValue { get; set; }

      public void Delete()
      {
          // The core is captured before removal so ItemDeleted receives the removed row's value.
          DataElementCore core = lstDECore[RowIndex + this.PageOffset];

          lstDECore.RemoveAt(RowIndex + this.PageOffset);

         if (this.ItemDeleted != null)
         {
             this.ItemDeleted(core.Value);
         }
      }

      public event ItemDeleted ItemDeleted;

      /// <summary>
      /// Listeners attach to the core of the current row, not to the element. RowIndex must point
      /// at the intended row when subscribing or unsubscribing. A listener leaves with its row when
      /// that row is deleted.
      /// </summary>
      public event CanBeDeleted CanBeDeleted
      {
         add
         {
            DataElementCore core = lstDECore[RowIndex + this.PageOffset];
            core.CanBeDeleted += value;
         }
         remove
         {
            DataElementCore core = lstDECore[RowIndex + this.PageOffset];
            core.CanBeDeleted -= value;
         }
      }



      /// <summary>
      /// canDelete starts true and is passed by ref, so each listener can veto by setting it to
      /// false. For a column, the first veto stops the scan of the remaining associated elements.
      /// </summary>
      public bool CanDeleteRow()
      {
         Boolean canDelete = true;

         if (IsColumn == true)
         {
            foreach (DataElement de in AssociatedElements)
            {
               // Aligns each associated element to this column's row. It is left there afterwards.
               de.RowIndex = this.RowIndex;

               DataElementCore core = de.lstDECore[de.RowIndex + de.PageOffset];

               if (core.CanBeDeleted != null)
               {
                  core.CanBeDeleted(de, ref canDelete);
               }

               if (canDelete == false)
               {
                  return false;
               }
            }
         }
         else
         {
            DataElementCore core = this.lstDECore[this.RowIndex + this.PageOffset];

            if (core.CanBeDeleted != null)
            {
               core.CanBeDeleted(this, ref canDelete);
            }

         }

         return canDelete;
      }

      public void DeleteRow()
      {
         // All listeners are asked before anything is removed, so a veto leaves every associated
         // column untouched. Without this, a late veto could leave the columns with different
         // lengths.
         if (CanDeleteRow() == false) return;

         if (IsColumn == true)
         {
            foreach (DataElement de in AssociatedElements)
            {
               de.RowIndex = this.RowIndex;
               de.Delete();
            }
         }
         else
         {
            Delete();
         }
      }

      /// <summary>
      /// Gets the count of core elements that are private to this sub-element instance.
      /// </summary>
      public int Count
      {
         get
         {
            return this.lstDECore.Count;
         }
      }

      /// <summary>
      /// Initializes the shared operations properties manager and the invalid format message.
      /// </summary>
      static DataElement()
      {
         // This runs once per process. The message lists the digits, signs and separators of the
         // culture current at that moment, and a later culture change is not reflected.
         opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();

         // the message lists the characters allowed in a number of the current culture
         sInvalidFormatMessage = "The format of the value entered is invalid, check the syntax and only use the following characters ";
         foreach (string sDigit in CultureInfo.CurrentCulture.NumberFormat.NativeDigits)
         {
            sInvalidFormatMessage += sDigit;
         }
         sInvalidFormatMessage += CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
         sInvalidFormatMessage += CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
         sInvalidFormatMessage += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
         sInvalidFormatMessage += CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
      }

      // constructor for single value element
      /// <summary>
      /// The constructor.
      /// </summary>
      /// <remarks>All the properties are initialized in this method.</remarks>
      /// <param name="tdeSource">The TypeDataElement as defined in the Configurator.</param>
      /// <param name="bIsColumnSource">Indicates if the DataElement will have multiple values in a mutliple-rows/single column format.</param>
      /// <param name="bIsPaged"></param>
      public DataElement(TypeDataElement tdeSource, bool bIsColumnSource, bool bIsPaged)
      {

         // store if this element is a list
         // create a parallel datalist to store this object's information
         if (bIsColumnSource == false)
         {
            // A single-value element starts with exactly one core. A column starts empty and gets
            // rows through Add or PageAppend.
            this.lstDECore.Add(new DataElementCore());
         }
         else
         {
            this.IsColumn = true;
         }

         // IsPaged starts false whatever bIsPaged is, and a page controller must set it
         // afterwards.
         this.IsPaged = false;    // only applies to page controllers. The rest are not paged.
         this.IsPageController = false;   // not used unless it is a page controller data element (the outermost controller for a managedlist)
         IsToBeValidated = true;   // this is used to not validate errors when in a validation loop.
         tde = tdeSource;
         // tdeSource must not be null, because its Name is read before the null test below.
         Name = tde.Name;

         // create a key for sorting the elements
         key = new Key();

         // set the element's data type
         if (this.tde != null && this.tde.Type != null)
         {
            // The type name is matched without regard to case. Any unknown name falls back to
            // string. A null type name leaves Type at its default value.
            switch (this.tde.Type.ToLower())
            {
               case "double":
                  this.Type = TypeValues.telDouble;
                  break;
               case "uom":
                  this.Type = TypeValues.telUOM;
                  break;
               case "long":
                  this.Type = TypeValues.telLong;
                  break;  
               default:
                  this.Type = TypeValues.telString;
                  break;
            }
         }
      }

      //---------------- Properties --------------------------
      /// <summary>
      /// Gets the the database record ID for this element
      /// </summary>
      public int DatabaseID
      {
         get
         {
            return nDatabaseID;
         }
         set
         {
            nDatabaseID = value;
         }
      }
      /// <summary>
      /// Gets the element identifier from the configurator
      /// </summary>
      public int DataElementID
      {
         get
         {
            return tde.DataElementID;
         }
      }
      /// <summary>
      /// Gets DataGroup which this element is a member of (may be a null reference).
      /// </summary>
      /// <value>The data group.</value>
      public DataGroup DataGroup
      {
         get { return dgParent; }
         set { dgParent = value; }
      }
      /// <summary>
      /// Determines if there are any defined errors
      /// </summary>
      public bool HasErrors
      {
         get
         {
            if (this.lstDECore.Count > 0)
            {
               // Element-level errors count on every row. Row errors count only for the current
               // row.
               return (lstDECore[RowIndex + this.PageOffset].lstErrors.Count + lstErrors.Count) > 0;
            }
            else
            {
               return lstErrors.Count > 0;
            }

         }
      }
      /// <summary>
      /// Determine if there are any defined warnings
      /// </summary>
      public bool HasWarnings
      {
         get
         {
            return (lstDECore[RowIndex + this.PageOffset].lstWarnings.Count > 0);
         }
      }
      // error messages
      public List<DataElementError> ErrorMessages_Messages()
      {
         if (this.lstDECore.Count > 0)
         {
            if (lstErrors.Count > 0)
            {
               // When both lists have entries, a new combined list is returned. Otherwise the live
               // internal list itself is returned, so a caller that edits it changes the stored
               // errors.
               List<DataElementError> listAll = new List<DataElementError>();
               listAll.AddRange(lstErrors);
               listAll.AddRange(lstDECore[RowIndex + this.PageOffset].lstErrors);
               return listAll;
            }
            else
            {
               return lstDECore[RowIndex + this.PageOffset].lstErrors;
            }
         }
         else
         {
            return lstErrors;
         }
      }
      /// <summary>
      /// gets a count of the error messages set on this element
      /// </summary>
      /// <returns></returns>
      public int ErrorMessages_Count()
      {
         if (this.lstDECore.Count > 0)
         {
            if (lstErrors.Count > 0)
            {
               return (lstDECore[RowIndex + this.PageOffset].lstErrors.Count + lstErrors.Count);
            }
            else
            {
               return lstDECore[RowIndex + this.PageOffset].lstErrors.Count;
            }
         }
         else
         {
            return lstErrors.Count;
         }
      }
      /// <summary>
      /// gets a count of the number of errors set by the specified source
      /// </summary>
      /// <param name="errorSource"></param>
      /// <returns></returns>
      public int ErrorMessages_Count(string errorSource)
      {
         Int32 nCount = 0;

         if (this.lstDECore.Count > 0)
         {
            foreach (DataElementError error in lstDECore[RowIndex + this.PageOffset].lstErrors)
            {

               if (string.Compare(errorSource, error.Source) == 0)
               {
                  nCount++;
               }
            }
         }


         foreach (DataElementError error in lstErrors)
         {

            if (string.Compare(errorSource, error.Source) == 0)
            {
               nCount++;
            }
         }

         return nCount;
      }

      /// <summary>
      /// Adds an error message to core element.
      /// </summary>
      /// <param name="sSource"></param>
      /// <param name="ce"></param>
      /// <param name="sMessage"></param>
      public void ErrorMessages_Add(string sSource, CommandEvents ce, string sMessage)
      {
         // Goes to the current row when rows exist, and to the element-level list only for an
         // element with no cores.
         if (this.lstDECore.Count > 0)
         {
            lstDECore[RowIndex + this.PageOffset].lstErrors.Add(new DataElementError(sSource, ce, sMessage));
         }
         else
         {
            lstErrors.Add(new DataElementError(sSource, ce, sMessage));
         }
      }
      /// <summary>
      /// Add method used to set an error on a core element
      /// </summary>
      /// <param name="sSource"></param>
      /// <param name="ce"></param>
      /// <param name="sMessage"></param>
      public void ErrorMessages_AddCore(string sSource, CommandEvents ce, string sMessage)
      {
         // Despite the name, this always writes to the element-level list, which is shown for
         // every row.
         lstErrors.Add(new DataElementError(sSource, ce, sMessage));
      }
      /// <summary>
      /// Adds an error message to the core element and sets a reference to the list of data elements that are related to the error.
      /// </summary>
      public void ErrorMessages_Add(string sSource, CommandEvents ce, string sMessage, List<DataElement> lstde)
      {
         // Unlike the three-argument overload, this has no empty-list fallback and needs a current
         // row to exist.
         lstDECore[RowIndex + this.PageOffset].lstErrors.Add(new DataElementError(sSource, ce, sMessage, lstde));
      }

      /// <summary>
      /// Clears the error messages for the core, or internal-core structures.
      /// </summary>
      public void ErrorMessages_Clear()
      {
         // clear out any internal erorrs
         foreach (DataElementError de in lstErrors)
         {
            if (de.AssociatedDataElements != null)
            {
               de.AssociatedDataElements.Clear();
            }
         }
         lstErrors.Clear();
         
         // iterate the core-errors
         foreach (DataElementCore dec in this.lstDECore)
         {
            if (dec.lstErrors != null)
            {
               foreach (DataElementError de in dec.lstErrors)
               {
                  if (de.AssociatedDataElements != null)
                  {
                     de.AssociatedDataElements.Clear();
                  }
               }
               dec.lstErrors.Clear();
            }
         }
      }

      /// <summary>
      /// clears any error messages for the specified source.
      /// </summary>
      /// <param name="sSource"></param>
      public void ErrorMessages_Clear(string sSource, CommandEvents ce)
      {
         // clear out any internal erorrs 
         List<DataElementError> lstTemp = new List<DataElementError>();
         // Matches are gathered first and removed afterwards, because removing from a List during
         // foreach throws InvalidOperationException. The match is an exact, case-sensitive source
         // comparison.
         foreach (DataElementError de in lstErrors)
         {
            if (sSource == de.Source)
               lstTemp.Add(de);
         }
         foreach (DataElementError de in lstTemp)
         {
            lstErrors.Remove(de);
         }
         lstTemp.Clear();   // reset array

         // blow out any column-core errors
         if (this.lstDECore.Count > 0)
         {
            lstTemp = new List<DataElementError>();
            // Only the current row's errors for this source are removed. Other rows keep theirs.
            foreach (DataElementError de in lstDECore[RowIndex + this.PageOffset].lstErrors)
            {
               if (sSource == de.Source)
                  lstTemp.Add(de);
            }
            foreach (DataElementError de in lstTemp)
            {
               lstDECore[RowIndex + this.PageOffset].lstErrors.Remove(de);
            }
         }
      }

      /// <summary>
      /// gets a count of the warning messages set on this element
      /// </summary>
      /// <returns></returns>
      public int WarningMessages_Count()
      {
         return lstDECore[RowIndex + this.PageOffset].lstWarnings.Count;
      }
      /// <summary>
      /// gets the currently set warning messages
      /// </summary>
      /// <returns></returns>
      public List<DataElementWarning> WarningMessages_Messages()
      {
         return lstDECore[RowIndex + this.PageOffset].lstWarnings;
      }
      /// <summary>
      /// sets a warning message on the data element
      /// </summary>
      /// <param name="sMessage"></param>
      public void WarningMessages_Add(string sSource, CommandEvents ce, string sMessage)
      {
         lstDECore[RowIndex + this.PageOffset].lstWarnings.Add(new DataElementWarning(sSource, ce, sMessage));
      }
      /// <summary>
      /// sets a warning messag eon the dataelement and sets a reference to other dataelements
      /// 
      /// </summary>
      /// <param name="sSource"></param>
      /// <param name="sMessage"></param>
      /// <param name="lstde"></param>
      public void WarningMessages_Add(string sSource, CommandEvents ce, string sMessage, List<DataElement> lstde)
      {
         lstDECore[RowIndex + this.PageOffset].lstWarnings.Add(new DataElementWarning(sSource, ce, sMessage, lstde));
      }
      /// <summary>
      /// cleans up warning messages.
      /// </summary>
      public void WarningMessages_Clear()
      {
         // Clears the warnings of every row, unlike the source overload, which touches only the
         // current row.
         foreach (DataElementCore dec in this.lstDECore)
         {
            if (dec.lstWarnings != null)
            {
               foreach (DataElementWarning de in dec.lstWarnings)
               {
                  if (de.AssociatedDataElements != null)
                  {
                     de.AssociatedDataElements.Clear();
                  }
               }
               dec.lstWarnings.Clear();
            }
         }
      }
      /// <summary>
      /// Clears the warning messages for the specified source.
      /// </summary>
      /// <param name="sSource"></param>
      public void WarningMessages_Clear(string sSource, CommandEvents ce)
      {

         if (this.lstDECore.Count > 0)
         {
            // The same two-step removal as for errors, limited to the current row.
            List<DataElementWarning> lstTemp = new List<DataElementWarning>();
            foreach (DataElementWarning de in lstDECore[RowIndex + this.PageOffset].lstWarnings)
            {
               if (de.Source == sSource)
                  lstTemp.Add(de);
            }
            foreach (DataElementWarning de in lstTemp)
            {
               lstDECore[RowIndex + this.PageOffset].lstWarnings.Remove(de);
            }
         }
      }
      /// <summary>
      /// Gets the name of the list from which the value of the selected item was fetched from.
      /// </summary>
      public string InternalListName { get; set; }
     
      /// <summary>
      /// Gets the value contained by this element as a double (if possible).
      /// </summary>
      /// <returns></returns>
      public double? GetValueDouble()
      {
         try
         {
            // Only FormatException is caught. An out-of-range number still throws
            // OverflowException, and a null value converts to 0 rather than null. Parsing uses the
            // current culture.
            return System.Convert.ToDouble(lstDECore[RowIndex + this.PageOffset].Value);
         }
         catch (FormatException)
         {
            return null;
         }
      }
      /// <summary>
      /// Gets the value contained by this element as an integer (if possible).
      /// </summary>
      /// <returns></returns>
      public long? GetValueLong()
      {
         try
         {
            // Same rules as GetValueDouble. Text with a fraction such as "2.5" is a format error,
            // not a rounded value.
            return System.Convert.ToInt64(lstDECore[RowIndex + this.PageOffset].Value);
         }
         catch (FormatException)
         {
            return null;
         }
      }
      /// <summary>
      /// Gets the string that will be used as a tool tip when this element is placed on a XAML form.
      /// </summary>
      /// <returns></returns>
      public string GetToolTipTextRanges()
      {
         string sTip = "";
         foreach (BPRange bpr in lstDECore[RowIndex + this.PageOffset].sdRanges.Values)
         {
            // Each range adds at least "\n", so any range makes the text longer than 1 below.
            sTip += bpr.ToString() + "\n";
         }
         return sTip;
      }
      public string GetToolTipText()
      {
         string sTip = this.GetToolTipTextRanges();

         // The name becomes the first line only when ranges exist. With no ranges, the tip is the
         // name alone.
         if (sTip.Length > 1)
         {
            sTip = Name + "\n" + sTip;
         }
         else
         {
            sTip = Name;
         }
         return sTip;
      }
      /// <summary>
      /// Gets if this element has data
      /// </summary>
      public Boolean HasData
      {
         get
         {
            return IsDefaultValue || IsLoadedValue || IsUserValue;
         }
      }
      /// <summary>
      /// Indicates that this element has to be simulated: Format {ElementName[AttributeName[,AttributeValue],]*;}*
      /// </summary>
      public string AffectsSimulation
      {
         get
         {
            return sSimulation;
         }
         set
         {
            sSimulation = value;
         }
      }
      /// <summary>
      /// Gets or sets the column index. This value should be non-negative if the data element is paged, and not used otherwise.
      /// </summary>
      public int ColumnIndex { get; set; }
      /// <summary>
      /// gets/sets  - if we are looking at a column element
      /// </summary>
      public bool IsColumn
      {
         get { return bIsColumn; }
         set { bIsColumn = value; }
      }
      /// <summary>
      /// gets  - if the default value is set on the element
      /// </summary>
      public bool IsDefaultValue
      {
         get
         {
            // The guard compares RowIndex alone with the count. An empty list returns false
            // instead of throwing.
            return (lstDECore.Count > RowIndex) && lstDECore[RowIndex + this.PageOffset].IsDefaultValue;
         }
         set
         {
            lstDECore[RowIndex + this.PageOffset].IsDefaultValue = value;
         }
      }
      public bool IsLoadedValue
      {
         get
         {
            return (RowIndex < lstDECore.Count) && lstDECore[RowIndex + this.PageOffset].IsLoadedValue;
         }
         set
         {
            lstDECore[RowIndex + this.PageOffset].IsLoadedValue = value;
         }
      }

      /// <summary>
      /// gets  - if the user has set a value on the element
      /// </summary>
      public bool IsUserValue
      {
         get
         {
            return (RowIndex < lstDECore.Count) && lstDECore[RowIndex + this.PageOffset].IsUserValue;
         }
         set
         {
            lstDECore[RowIndex + this.PageOffset].IsUserValue = value;
         }
      }
      /// <summary>
      /// gets/sets  - if this element has been marked as a member of the streams editor
      /// </summary>
      private bool bIsStreamsEditor;
      public bool IsStreamEditor
      {
         get
         {
            return bIsStreamsEditor;
         }
         set
         {
            bIsStreamsEditor = value;
         }
      }
      /// <summary>
      /// gets  - if the current predicate value has been selected (this is used
      /// to populate a radiobutton).
      /// </summary>
      public bool IsPredicateSelected
      {
         get
         {
            // No predicate means always selected. Otherwise the predicate's current row must exist
            // and its value must equal PredicateValue exactly, case included.
            return (Predicate == null || (Predicate.Count > 0 && Predicate.Value == PredicateValue));
         }
      }

      /// <summary>
      /// Gets if all of the predicates are selected
      /// </summary>
      public bool AllPredicatesSelected
      {
         get
         {
            bool bReturn = true;

            DataElement de = this;
            // Walks the predicate chain and aligns each link to this row when the row exists
            // there, leaving those indexes changed. The chain must end in null, because a cycle
            // would loop forever.
            while (de != null)
            {
               if (RowIndex < de.Count)
               {
                  de.RowIndex = RowIndex;
               }
               if (de.Predicate != null &&
                  RowIndex < de.Predicate.Count)
               {
                  de.Predicate.RowIndex = RowIndex;
               }
               if (de.IsPredicateSelected == false)
               {
                  bReturn = false;
                  break;
               }
               de = de.Predicate;
            }

            return bReturn;
         }
      }

      /// <summary>
      /// gets/sets  - if the current row of this element has been processed
      /// </summary>
      public bool IsProcessed
      {
         get
         {
            return lstDECore.Count > 0 && lstDECore[RowIndex + this.PageOffset].IsProcessed;
         }
         set
         {
            lstDECore[RowIndex + this.PageOffset].IsProcessed = value;
         }
      }
      /// <summary>
      /// gets - indicates of this element is required
      /// 
      /// <remarks>This is a required field, but does not have to be set if a default is applied.</remarks>
      /// </summary>
      public bool IsRequired { get; set; }
      /// <summary>
      /// gets/sets  - indicates that the element is a read only element
      /// </summary>
      public bool IsReadOnly { get; set; }
      /// <summary>
      /// gets  - the handle to the key for this element
      /// </summary>
      public Key Key
      {
         get
         {
            return key;
         }
      }
      /// <summary>
      /// Determines the name of this element
      /// </summary>
      public string Name { get; set; } 
      
      private DataElement dePredicate;
      /// <summary>
      /// Gets the handle to the predicate element for theis element (may be null if
      /// no predicate criteria exist for this element)
      /// </summary>
      public DataElement Predicate
      {
         get
         {
            return dePredicate;
         }
         set
         {
            dePredicate = value;
         }
      }
      
      private string sPredicateValue;
      /// <summary>
      /// The predicate value. This is a required value if predicate is not null.
      /// </summary>
      public string PredicateValue
      {
         get
         {
            return sPredicateValue;
         }
         set
         {
            sPredicateValue = value;
         }
      }

      /// <summary>
      /// Gets the ranges for this Data Element.
      /// </summary>
      public SortedDictionary<int, BPRange> Ranges
      {
         get
         {
            // Ranges are per row. Each core has its own dictionary, ordered by its int key.
            return lstDECore[RowIndex + this.PageOffset].sdRanges;
         }
      }
      /// <summary>
      /// gets/sets the current index on this element - for elements that are lists. This value should always be non-negative.
      /// </summary>
      public int RowIndex
      {
         get;
         set;
      }
      /// <summary>
      /// sets all associated elements of this element to the specified index value.
      /// </summary>
      /// <param name="nIndex"></param>
      public void SetAssociatedIndex(int nIndex)
      {
         // Only columns propagate the index. A single value has no associated elements to move.
         if (IsColumn == true)
         {
            foreach (DataElement de in AssociatedElements)
            {
               de.RowIndex = nIndex;
            }
         }
      }
      /// <summary>
      /// sets - an iteration function: delegate void IterateFunction();
      /// </summary>
      /// 
      public delegate void IterateFunction();
      /// <summary>
      /// gets/sets  - the value contained by this element
      /// </summary>
      public string Value
      {
         get
         {
            return lstDECore[RowIndex + this.PageOffset].Value;
         }
         set
         {
            lstDECore[RowIndex + this.PageOffset].Value = value;

            if (this.Type == TypeValues.telDouble)
            {
               try
               {
                  System.Convert.ToDouble(value);
               }
               catch
               {
               }
            }



         }
      }

      /// <summary>
      /// Iterates the action over the collection of items.
      /// </summary>
      /// <param name="action">The action.</param>
      public void IterateItems(DataElement.IterateFunction action)
      {
         if (action == null)
         {
            return;
         }

         // An element that is not paged iterates all Count rows as one page. A paged element
         // iterates PageSize rows on each of PageCount pages.
         int pageCountTemp = 1;
         int pageSizeTemp = this.Count;
         int pageIndexTemp = 0;

         if (this.IsPaged == true)
         {
            pageCountTemp = this.PageManager.PageCount;
            pageSizeTemp = this.PageManager.PageSize;
            pageIndexTemp = this.PageManager.PageIndex;
         }

         for (int i = 0; i < pageCountTemp; i++)
         {
            if (this.IsPaged == true)
            {
               this.PageManager.PageIndex = i;
            }

            for (int j = 0; j < pageSizeTemp; j++)
            {
               this.RowIndex = j;
               // The action reads the current row through RowIndex, so it must not change RowIndex
               // or the page itself.
               action();
            }
         }

         if (this.IsPaged == true)
         {
            // The page index is restored, but RowIndex is left at the last row visited.
            this.PageManager.PageIndex = pageIndexTemp;
         }

      }
      // Validations
      /// <summary>
      /// Determines if the pressure needs to be non-negative
      /// </summary>
      public bool ValidationDeltaPressure { get; set; }
      /// <summary>
      /// gets/sets  - a validation that this value must be greater than the set value
      /// </summary>
      public double? ValidationGreaterThan { get; set; }
      /// <summary>
      /// gets/sets  - a validation that this value must be greater than or equal to the set value
      /// </summary>
      public double? ValidationGreaterThanEqual { get; set; }
      /// <summary>
      /// Determines the instances where the validation routine should not be invoked. 
      /// </summary>
      public Boolean IsToBeValidated { get; set; }
      /// <summary>
      /// gets/sets  - a validation that this value must be less than the set value
      /// </summary>
      public double? ValidationLessThan { get; set; }
      /// <summary>
      /// gets/sets  - a validation that this value must be less than or equal to the set value
      /// </summary>
      public double? ValidationLessThanEqual { get; set; }

      public void ValidateValue()
      {
        // clear out previous errors
        ErrorMessages_Clear("DataElementValidateValue", CommandEvents.createrecipe);
        WarningMessages_Clear("DataElementValidateValue", CommandEvents.createrecipe);

        // check that we have values to validate
        if (IsToBeValidated == true && Count > 0 && Value != null)
        {
          ValidateSingleValue();
        }
      }

      private void ValidateSingleValue()
      {
         // No checks run unless the whole predicate chain is satisfied for this row. A field
         // hidden behind an unselected option is not validated.
         if (AllPredicatesSelected == true)
         {
            // setup a trial instance of the value
            double? dTrial = null;
            long nTrial;

            if (this.Type == TypeValues.telDouble)
            {
               try
               {
                  if (this.Value.Length > 0)
                  {
                     // try to convert string to double
                     dTrial = Convert.ToDouble(this.Value);
                  }
               }
               catch (Exception)
               {
                  ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, sInvalidFormatMessage);

               }
            }
            else if (this.Type == TypeValues.telLong && this.InternalListName == null)
            {
               try
               {
                  //trial of the conversion of the string to a numeral value
                  if (this.Value != null && this.Value.Length > 0)
                  {
                     nTrial = Convert.ToInt64(this.Value);
                     dTrial = Convert.ToDouble(nTrial);
                  }
               }
               catch (Exception)
               {
                  ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, sInvalidFormatMessage);
               }

            }
            if (dTrial != null)
            {
               // make sure the original string and the new value are the same, otherwise there
               // is a loss of information
               if (dTrial.ToString() != this.Value)
               {
                  String sMessage;
                  sMessage = String.Format("The format is incorrect, please input like {0}", dTrial.ToString());

                  ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, sMessage);
                  dTrial = null;
               }
            }

            // The range checks below compare a nullable double. When no number was parsed, dTrial
            // is null, every lifted comparison such as dTrial < x is false, and no bound error is
            // added. A blank, unparsable or reformatted entry therefore gets only its format error
            // and never a range error.
            if (dTrial != null)
            {
               // we have a valid numeric value in the value element. now
               // perform checks against validations if they are specified
               if (ValidationGreaterThan != null)
               {
                  if (dTrial <= ValidationGreaterThan)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        "The value " + dTrial + " must be greater than " + ValidationGreaterThan + " .");
                  }
               }
               if (ValidationGreaterThanEqual != null)
               {
                  if (dTrial < ValidationGreaterThanEqual)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        " The value " + dTrial + " must be greater than or equal to " + ValidationGreaterThanEqual + " .");
                  }
               }
               if (ValidationLessThan != null)
               {
                  if (dTrial >= ValidationLessThan)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        " The value " + dTrial + " must be less than " + ValidationLessThan + " .");
                  }
               }
               if (ValidationLessThanEqual != null)
               {
                  if (dTrial > ValidationLessThanEqual)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        " The value " + dTrial + " must be less than or equal to " + ValidationLessThanEqual + " .");
                  }
               }

            }

            // perform the task of checking the range based on the temperature units
            if (this.AssociatedUOM != null)
            {
               // The unit element is a parallel column, so it is aligned to this row before its
               // selection is read. This changes its RowIndex as a side effect.
               this.AssociatedUOM.RowIndex = this.RowIndex;

               if (this.AssociatedUOM.SelectedListItem == "C")
               {
                  // Each temperature unit gets the same physical band of 1 K to 2000 K. For
                  // example, 1 K = -272.15 C = -457.87 F = 1.8 R, and 2000 K = 1726.85 C = 3140.33
                  // F = 3600 R.
                  if (dTrial < -272.15 || dTrial > 1726.85)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The value " + dTrial + " is outside the allowable Celsius range of -272.15 to 1726.85 .");
                  }
               }
               else if (AssociatedUOM.SelectedListItem == "F")
               {
                  if (dTrial < -457.87 || dTrial > 3140.33)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The value " + dTrial + " is outside the allowable Fahrenheit range of -457.87 to 3140.33 .");
                  }
               }
               else if (AssociatedUOM.SelectedListItem == "K")
               {
                  if (dTrial < 1 || dTrial > 2000)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The value " + dTrial + " is outside the allowable Kelvin range of 1 to 2000 .");
                  }
               }
               else if (AssociatedUOM.SelectedListItem == "R")
               {
                  if (dTrial < 1.8 || dTrial > 3600)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The value " + dTrial + " is outside the allowable Rankine range of 1.8 to 3600 .");
                  }
               }

               // perform the task of checking the range based on the pressure units
               if (this.ValidationDeltaPressure == false)
               {
                  // only negative pressures need to be checked
                  if (dTrial < 0)
                  {
                     // check against the lowest pressure allowed by the pressure unit
                     if (AssociatedUOM.SelectedListItem == "bar(g)")
                     {
                        // 1.01325 bar is one standard atmosphere. The other gauge limits below are
                        // the same atmosphere in their own units: 1013.25 mbar, 14.696 psi,
                        // 1.03322 kg/sqcm, 406.782 in-water and 101.325 kPa.
                        if (dTrial < -1.01325)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " bar(g) must be greater than -1.01325 bar(g).");
                        }
                     }
                     else if (AssociatedUOM.SelectedListItem == "mbar(g)")
                     {
                        if (dTrial < -1013.25)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " mbar(g) must be greater than -1013.25 mbar(g).");
                        }
                     }
                     else if (AssociatedUOM.SelectedListItem == "psig")
                     {
                        if (dTrial < -14.696)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " psig must be greater than -14.696 psig.");
                        }
                     }
                     else if (AssociatedUOM.SelectedListItem == "kg/sqcm(g)")
                     {
                        if (dTrial < -1.03322)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " kg/sqcm(g) must be greater than -1.03322 kg/sqcm(g).");
                        }
                     }
                     else if (AssociatedUOM.SelectedListItem == "in-water(g)")
                     {
                        if (dTrial < -406.782)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " in-water(g) must be greater than -406.782 in-water(g).");
                        }
                     }
                     else if (AssociatedUOM.SelectedListItem == "kPa(g)")
                     {
                        if (dTrial < -101.325)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " kPa(g) must be greater than or equal to -101.325 kPa(g).");
                        }
                     }
                     else if (
                        AssociatedUOM.SelectedListItem == "bar" || AssociatedUOM.SelectedListItem == "in-water" || AssociatedUOM.SelectedListItem == "kPa" ||
                        AssociatedUOM.SelectedListItem == "torr" || AssociatedUOM.SelectedListItem == "atm" || AssociatedUOM.SelectedListItem == "in-Hg" ||
                        AssociatedUOM.SelectedListItem == "psi" || AssociatedUOM.SelectedListItem == "psia" || AssociatedUOM.SelectedListItem == "Pa" ||
                        AssociatedUOM.SelectedListItem == "mm-water" || AssociatedUOM.SelectedListItem == "mm-Hg" || AssociatedUOM.SelectedListItem == "mbar(a)" ||
                        AssociatedUOM.SelectedListItem == "kg/sqcm"
                        )
                     {
                        if (dTrial < 0)
                        {
                           ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The pressure " + dTrial + " " + AssociatedUOM.SelectedListItem + " must be greater than or equal to 0.");
                        }
                     }
                  }
               }

               // Validate agitator speed in % Max
               if (AssociatedUOM.SelectedListItem == "% Max")
               {
                  if (dTrial > 100)
                  {
                     ErrorMessages_Add("DataElementValidateValue", CommandEvents.createrecipe, "The agitator speed " + dTrial + "% Max must be less than or equal to 100% of the maximum.");
                  }
               }

            }

            // validate the warning ranges
            foreach (BPRange bpr in this.Ranges.Values)
            {
               // checks the LOW, HIGH value ranges of TYPE = 2
               if (bpr.RangeFormat == 2)
               {
                  if ((dTrial < bpr.LowValue || dTrial > bpr.HighValue))
                  {
                     WarningMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        "The value " + dTrial + " is outside the '" + bpr.RangeName + "' range of " + bpr.LowValue + " to " + bpr.HighValue + ".");
                  }
                  //checks the -LOW, HIGH value ranges for type = 5
               }
               else if (bpr.RangeFormat == 5)
               {
                  // Format 5 negates LowValue, so LowValue holds a magnitude. For example,
                  // LowValue 3 and HighValue 5 allow -3 to 5.
                  if ((dTrial < -bpr.LowValue || dTrial > bpr.HighValue))
                  {
                     WarningMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        "The value " + dTrial + " is outside the '" + bpr.RangeName + "' range of  -" + bpr.LowValue + " to +" + bpr.HighValue + ".");
                  }
                  //checks for the highvalue warning for magnitude
               }
               else if (bpr.RangeFormat == 6)
               {
                  // For format 6, LowValue acts as an upper limit. Only values above it warn.
                  if ((dTrial > bpr.LowValue))
                  {
                     WarningMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        "The value " + dTrial + " is outside the '" + bpr.RangeName + "' range, which should not be more than " + bpr.LowValue + ".");
                  }
                  //checks for the lowvalue warning for magnitude
               }
               else if (bpr.RangeFormat == 7)
               {
                  // For format 7, LowValue is a lower limit. Only values below it warn.
                  if ((dTrial < bpr.LowValue))
                  {
                     WarningMessages_Add("DataElementValidateValue", CommandEvents.createrecipe,
                        "The value " + dTrial + " is outside the '" + bpr.RangeName + "' range, which should not be less than " + bpr.LowValue + ".");
                  }
               }
            }
         }
      }

      /// <summary>
      /// gets/sets  - the validation criteria read from configuration
      /// </summary>
      private string sValidations;

      public string Validation
      {
         get
         {
            return sValidations;
         }
         set
         {
            // clear out all existing validations
            IsRequired = false;
            ValidationDeltaPressure = false;
            ValidationGreaterThan = null;
            ValidationGreaterThanEqual = null;
            ValidationLessThan = null;
            ValidationLessThanEqual = null;

            // set new validations
            sValidations = value;
            // The format is ';'-separated tokens, each with an optional bracketed number, for
            // example "r;gt[0];le[100.5]". Tokens are matched by prefix in order, so any token
            // starting with "r" sets IsRequired. A value of null throws here.
            string[] sDelimited = value.Split(';'); // each validation is delimited by a ;
            String sLower = "";
            foreach (string validation in sDelimited)
            {
               sLower = validation.ToLower();
               int nStart = validation.IndexOf('[');
               int nEnd = validation.IndexOf(']');
               double? t_testValue = null;
               if (nStart != -1)
               {
                  // The number is parsed with en-US rules so "." is the decimal separator whatever
                  // the user culture is. A '[' without a following ']' makes the Substring length
                  // negative and throws.
                  t_testValue = System.Convert.ToDouble(
                     sLower.Substring(nStart + 1, nEnd - nStart - 1), CultureInfoInternal);
               }
               // A comparison token without brackets sets its limit to null, which turns that
               // check off.
               if (sLower.StartsWith("r"))
               {
                  IsRequired = true;
               }
               else if (sLower.StartsWith("gt"))
               {
                  ValidationGreaterThan = t_testValue;
					}
               else if (sLower.StartsWith("ge"))
               {
                  ValidationGreaterThanEqual = t_testValue;
               }
               else if (sLower.StartsWith("lt"))
               {
                  ValidationLessThan = t_testValue;
               }
               else if (sLower.StartsWith("le"))
               {
                  ValidationLessThanEqual = t_testValue;
               }
               else if (sLower.StartsWith("dp"))
               {
                  ValidationDeltaPressure = true;
               }
            }
         }
      }
      /// <summary>
      /// Gets the value of the selected list item.
      /// </summary>
      public string SelectedListItem
      {
         get
         {
            return lstDECore[RowIndex + this.PageOffset].SelectedListItem;
         }
         set
         {
            // The selection is stored per row. Temperature and pressure validation read it from
            // the associated unit element.
            lstDECore[RowIndex + this.PageOffset].SelectedListItem = value;
         }
      }
      /// <summary>
      /// sets a double value on this element
      /// </summary>
      /// <param name="dValue"></param>
      public void SetValue(double dValue)
      {
         // The typed value is stored first. The text form uses the current culture, so it matches
         // the round-trip check in ValidateSingleValue for the same culture.
         lstDECore[RowIndex + this.PageOffset].Double = dValue;
         this.Value = dValue.ToString();
      }
      /// <summary>
      /// sets an integer value on this element
      /// </summary>
      /// <param name="lValue"></param>
      public void SetValue(long lValue)
      {
         // Stores the typed value and then its text form through Value.
         lstDECore[RowIndex + this.PageOffset].Long = lValue;
         this.Value = lValue.ToString();
      }

      /// <summary>
      /// gets/sets the UI Control used by this DataElemnt
      /// </summary>
      public object UIControl
      {
         set
         {
            oUIControl = value;
         }
         get
         {
            return oUIControl;
         }
      }

      /// <summary>
      /// utility used to quickly dump the value of the element
      /// </summary>
      /// <returns>The string to output to file or screen</returns>
      public override string ToString()
      {
         // With no rows, Value is not read, since it would index an empty list.
         if (Count > 0)
         {
            if (Value == null)
            {
               return "DataElement:" + Name + "( Count = " +
                  Count + ") [ Current Index = " + RowIndex + "] = [null]";
            }
            else
            {
               return "DataElement:" + Name + "( Count = " +
                  Count + ") [ Current Index = " + RowIndex + "] = [" + Value + "]";
            }
         }
         else
         {
            return "DataElement:" + Name + "( Count = No Elements) [ Current Index = N/A ]";
         }
      }

      /// <summary>
      /// Gets/sets the type data element
      /// </summary>
      public TypeDataElement TypeDataElement
      {
         get
         {
            return tde;
         }
         set
         {
            tde = value;
         }
      }


      /// <summary>
      /// Gets/Sets the type of the field.
      /// </summary>
      /// <value>The type of the field.</value>
      public TypeValues Type
      {
         get { return tvFieldType; }
         set { tvFieldType = value; }
      }
   }
}
