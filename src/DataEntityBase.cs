using System;

using BelneLia;
using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// Super class for a serializable data structure (Nodes/child element)
	/// </summary>
	[Serializable]
	public class DataEntityBase
	{
		private SchemeNode sn;

		/// <summary>
		/// Default constructor for the body of the data structure
		/// </summary>
		public DataEntityBase ()
		{
			// Every entity creates its own node at construction, and that node links back to it
			// through the SchemeNode constructor.
			sn = new SchemeNode (this);
		}

		/// <summary>
		/// The Scheme node associated with the current DataEntity
		/// </summary>
		public SchemeNode SchemeNode
		{
			get { return (sn); }
			set { sn = value; }
		}

    }
}
