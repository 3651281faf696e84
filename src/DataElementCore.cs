using System;
using System.Collections.Generic;
using System.Xml.Schema;

using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// Skeleton class for a DataElement
	/// </summary>
	[Serializable]
	public class DataElementCore
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public DataElementCore()
		{
		}

		#region Data Access Methods

		/// <summary>
		/// The recipe value formated as a double.
		/// </summary>
		/// <value>The double value.</value>
		public double Double { get; set; }

		/// <summary>
		/// Boolean flag indicating that the system JUST processed errors;
		/// this is mostly used to manage the clear-diffusion of messages.
		/// </summary>
		/// <value><c>true</c> if [errors processed]; otherwise, <c>false</c>.</value>
		public bool ErrorsProcessed { get; set; }

		/// <summary>
		/// Simple boolean indicating that the value was entered by 
		/// a user.
		/// </summary>
		/// <value><c>true</c> if [is user value]; otherwise, <c>false</c>.</value>
		public bool IsUserValue { get; set; }

		/// <summary>
		/// Flags whether the value came from loaded data. It is independent of the user and default
		/// flags, and nothing here keeps them mutually exclusive.
		/// </summary>
		public bool IsLoadedValue { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is default value.
		/// </summary>
		/// <value><c>true</c> if this instance is default value; otherwise, <c>false</c>.</value>
		public bool IsDefaultValue { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is processed.
		/// </summary>
		/// <value><c>true</c> if this instance is processed; otherwise, <c>false</c>.</value>
		public bool IsProcessed { get; set; }

		/// <summary>
		/// The recipe value formated as a long.
		/// </summary>
		/// <value>The long value.</value>
		public long Long { get; set; }

		/// <summary>
		/// This is the gettor/settor for the currently selected item when for the 
		/// case of a DataElementList.
		/// </summary>
		/// <value>The selected list item.</value>
		public string SelectedListItem { get; set; }

		/// <summary>
		/// This is the current value for processing. For example, for a DataElement
		/// of type double (i.e., XmlElementDouble), the raw value property would be
		/// 1.23, but the double value would always return the double at maximal resolution.
		/// For example, if raw value was 1.23, double value may be 1.2300000000001
		/// </summary>
		/// <value>The value.</value>
		public string Value { get; set; }

    /// <summary>
    /// overide method for displaying the object with its value
    /// </summary>
    /// <returns>value of the element created</returns>
    public override string ToString ()
    {
			// A null Value prints as "DataElementCore = " with nothing after it, since string
			// concatenation treats null as empty.
			return ("DataElementCore = " + Value);
    }
		#endregion

		#region Private Data

		/// <summary>
		/// can this element be deleted from the recipe
		/// </summary>
		public CanBeDeleted CanBeDeleted;

		/// <summary>
		/// tie in to the text within the Data Recipe for this object
		/// </summary>
		[NonSerialized]
		public object oAssociatedDataRecipeText;

		/// <summary>
		/// helper for Range (bounds) information.
		/// </summary>
		public SortedDictionary<int, BPRange> sdRanges = new SortedDictionary<int, BPRange> ();


		/// <summary>
		/// Errors associated with this DataElement.
		/// </summary>
		public List<DataElementError> lstErrors = new List<DataElementError>();

		/// <summary>
		/// Warnings associated with this DataElement.
		/// </summary>
		public List<DataElementWarning> lstWarnings = new List<DataElementWarning>();

		#endregion
	}
}
