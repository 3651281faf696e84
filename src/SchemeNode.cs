using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// Serializeable Node for Forming Operation History and Operation Definition Data Trees
	/// </summary>
	[Serializable]
	public class SchemeNode
	{
		/// <summary>
		/// Node in the operation history and definition trees. UI objects are marked NonSerialized,
		/// so they come back null after deserialization and must be reattached.
		/// </summary>
		private string sName;
		
		private string sType;

		private SchemeNode snParent;

		private DataEntityBase deb;

		private TypeBaseElement tbeData;
		private TypeBaseElement tbeUI;

		private Key k;

		[NonSerialized]
		private object oSectionHeader;

		private List<SchemeNode> lstsnChildren = new List<SchemeNode> ();

		[NonSerialized]
		private ToolTip tt;

		string sToolTipText = "";

		private SchemeNode snPredicate;

		[NonSerialized]
		private object oCtrl;

		[NonSerialized]
		private object oOwner;

		/// <summary>
		/// Default constructor
		/// </summary>
		public SchemeNode ()
		{
		}

		/// <summary>
		/// Creates a SchemeNode bound to the given data entity
		/// </summary>
		/// <param name="debArgument">The data entity for this node</param>
		public SchemeNode (DataEntityBase debArgument)
		{
			// Binds both directions so that the entity and the node point at each other. A null
			// argument throws here.
			deb = debArgument;
			deb.SchemeNode = this;
		}

		#region Data Access Methods

		/// <summary>
		/// The Section Header for a SchemeNode Child
		/// </summary>
		public object SectionHeader
		{
			get
			{
				return (oSectionHeader);
			}
			set
			{
				oSectionHeader = value;
			}
		}
		/// <summary>
		/// THe Predicate for a SchemeNode
		/// </summary>
		public SchemeNode Predicate
		{
			get
			{
				return (snPredicate);
			}
			set
			{
				snPredicate = value;
			}
		}

		/// <summary>
		/// THe ToolTip Text Assigned to a SchemeNode
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return (sToolTipText);
			}
			set
			{
				sToolTipText = value;
			}
		}

		/// <summary>
		/// THe ToolTip Control assigned to a SchemeNode
		/// </summary>
		public ToolTip ToolTip
		{
			get
			{
				return (tt);
			}
			set
			{
				tt = value;
			}
		}

		/// <summary>
		/// The Child Scheme Children Array
		/// </summary>
		public List<SchemeNode> Children
		{
			get
			{
				return (lstsnChildren);
			}
			set
			{
				lstsnChildren = value;
			}
		}


		/// <summary>
		/// The Data Element associated with a SchemeNode
		/// </summary>
		public DataElement DataElement
		{
			get
			{
				// Unchecked cast: it throws InvalidCastException when the entity is a
				// DataEntityBase that is not a DataElement.
				return ((DataElement)deb);
			}
			set
			{
				deb = value;
			}
		}

		/// <summary>
		/// The Data Entity Super Class of a SchemeNode
		/// </summary>
		public DataEntityBase DataEGO
		{
			get
			{
				return (deb);
			}
			set
			{
				deb = value;
			}
		}

		/// <summary>
		/// The SchemeNode Key
		/// <seealso cref="Key"/>
		/// </summary>
		public Key Key
		{
			get
			{
				return (k);
			}
			set
			{
				k = value;
			}
		}

		/// <summary>
		/// The SchemeNode Name (or EID)
		/// </summary>
		public string Name
		{
			get
			{
				return (sName);
			}
			set
			{
				sName = value;
			}
		}

		/// <summary>
		/// The SchemeNode Owner
		/// </summary>
		public object Owner
		{
			get
			{
				return (oOwner);
			}
			set
			{
				oOwner = value;
			}
		}

		/// <summary>
		/// The SchemeNode Parent
		/// </summary>
		public SchemeNode Parent
		{
			get
			{
				return (snParent);
			}
			set
			{
				snParent = value;
			}
		}

		/// <summary>
		/// The Type definition for the data associated with a SchemeNode
		/// </summary>
		public TypeBaseElement TypeDefinitionData
		{
			get
			{
				return (tbeData);
			}
			set
			{
				tbeData = value;
			}
		}

		/// <summary>
		/// The Type definition for the user intefrace associated with a SchemeNode
		/// </summary>
		public TypeBaseElement TypeDefintionUI
		{
			get
			{
				return (tbeUI);
			}
			set
			{
				tbeUI = value;
			}
		}

		/// <summary>
		/// The SchemeNode Node type (i.e., DataElement, list, range, etc.)
		/// </summary>
		public string Type
		{
			get
			{
				return (sType);
			}
			set
			{
				sType = value;
			}
		}

		/// <summary>
		/// The user control associated with a SchemeNode (non-null for display)
		/// </summary>
		public object Control
		{
			get
			{
				return (oCtrl);
			}
			set
			{
				oCtrl = value;
			}
		}

		#endregion

		/// <summary>
		/// Dumps the structure nodes. This method is for debugging the Scheme Tree
		/// </summary>
		/// <param name="sIndent">Indent characters</param>
		public void Report (string sIndent)
		{
			ErrorReporter.ErrorReporter.ReportError ("OperationsTypeManager", ErrorLevel.DEBUG, sIndent + ToString (), false, true, true);

			// Each level of depth adds one "~" to the prefix, so a grandchild is logged with "~~".
			sIndent += "~";

			// A cleared node has no children list.
			if (Children != null)
			{
				foreach (SchemeNode sn in Children)
				{
					sn.Report (sIndent);
				}
			}
		}

		/// <summary>
		/// This method breaks all the links for this Node and all of its children.
		/// That is, it removed all the Parent/Child links.
		/// </summary>
		public void Clear ()
		{
			//
			// Dump the section header if necessary
			//
			if (oSectionHeader is ALTAVANUnwinder)
			{
				((ALTAVANUnwinder)oSectionHeader).Unwind ();
			}

			// Nulled so that the displayed header is released and cannot be unwound a second time.
			oSectionHeader = null;

			//
			// Dump the control if nesseccary
			//
			if (oCtrl is ALTAVANUnwinder)
			{
				((ALTAVANUnwinder)oCtrl).Unwind ();
			}

			oCtrl = null;

			//
			// And then unwind parent
			//
			if (snParent != null)
			{
				// Clearing climbs to the parent and predicate as well as down to the children, so
				// calling it on any node tears down everything reachable from it.
				snParent.Clear ();
			}

			snParent = null;

			if (snPredicate != null)
			{
				snPredicate.Clear ();
			}

			snPredicate = null;

			//
			// dump the children
			//
			if (lstsnChildren != null)
			{
				if (lstsnChildren.Count > 0)
				{
					// Children are snapshotted and the list nulled before recursing. A child's
					// Clear calls back up into this node, which then sees null children and stops
					// instead of looping.
					List<SchemeNode> lst = new List<SchemeNode> ();

					lst.AddRange (lstsnChildren);

					lstsnChildren.Clear ();

					// After Clear, Children returns null. ToString and Report allow for that.
					lstsnChildren = null;

					//
					// call unwind on all the children
					//
					foreach (SchemeNode sn in lst)
					{
						sn.Clear ();
					}

					lst.Clear ();
				}
			}

			deb = null;

			tt = null;

			oOwner = null;
		}

		/// <summary>
		/// Overides the basic 'ToString' method
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			if (Children != null && Children.Count > 0)
			{
				return ("[" + Type + "][" + Name + "][" + Children.Count + "]");
			}

			return ("[" + Type + "][" + Name + "]");
		}
	}
}
