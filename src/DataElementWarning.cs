using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// Class to hold warnings raised at the DataElement level.
	/// </summary>
	[Serializable]
	public class DataElementWarning
	{
		/// <summary>
		/// Gets or sets the source of the warning.
		/// </summary>
		/// <value>The source.</value>
		public string Source { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the command event.
		/// </summary>
		/// <value>The command event.</value>
		public CommandEvents CommandEvent { get; set; }
		
		/// <summary>
		/// Gets or sets the data elements associated with this warning.
		/// </summary>
		/// <value>The associated data elements.</value>
		public List<DataElement> AssociatedDataElements { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="DataElementWarning"/> class.
		/// </summary>
		/// <param name="sSource">The warning source.</param>
		/// <param name="ceArg">The command event arg.</param>
		/// <param name="s">The warning message.</param>
		public DataElementWarning(string sSource, CommandEvents ceArg, string s)
		{
			// This overload has no related elements, so AssociatedDataElements starts null rather
			// than as an empty list. Callers must check for null before iterating.
			Source = sSource;
			CommandEvent = ceArg;
			Message = s;
			AssociatedDataElements = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataElementWarning"/> class.
		/// </summary>
		/// <param name="sSource">The warning source.</param>
		/// <param name="ceArg">The command event arg.</param>
		/// <param name="s">The warning message.</param>
		/// <param name="lstde">The associated data elements.</param>
		public DataElementWarning(string sSource, CommandEvents ceArg, string s, List<DataElement> lstde)
		{
			Source = sSource;
			CommandEvent = ceArg;
			Message = s;
			// Stores the caller's list reference, so later changes to that list show up in this
			// warning.
			AssociatedDataElements = lstde;
		}
	}
}
