/*
 * Loads per-element properties keyed by a 64-bit EID from an embedded XML resource, then answers
 * lookups by that key. The constructor is private, so the first call to
 * GetOperationsPropertiesManagerSingleton parses the resource into eight sorted dictionaries, and
 * later calls return that same instance. The getters only read those dictionaries. When a key is
 * absent they return an empty string, or null for simulation and false for emissions.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace BelneLia.BatchPlus.Types
{
	/// <summary>
	/// Holder of Attribue/Properties for each DataElement in the Operation History Record
	/// </summary>
	public class OperationsPropertiesManager
	{
		private static OperationsPropertiesManager opmSingleton;

		/// <summary>
		/// Provides a means to access with the OperationsPropertiesManager
		/// </summary>
		/// <returns></returns>
		public static OperationsPropertiesManager GetOperationsPropertiesManagerSingleton ()
		{
			// The instance is created lazily on first request, so the resource is read once per
			// process.
			if (opmSingleton == null)
			{
				opmSingleton = new OperationsPropertiesManager();
			}

			return (opmSingleton);
		}

		#region Data Access Methods

		/// <summary>
		/// Gets the DataElement's default value mapping.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>Default Value Mapping as string</returns>
		public string GetDataElementDefaultValueMapping (UInt64 ulKey)
		{
			// An unknown key yields an empty string rather than null, so callers can use the
			// result without a null check.
			string sReturn = "";

			if (sdDefaultValueMapping.ContainsKey (ulKey))
			{
				sReturn = sdDefaultValueMapping [ulKey];
			}

			return (sReturn);
		}

		/// <summary>
		/// Gets the DataElement's Simulation value.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>Simulation value as string</returns>
		public string GetDataElementSimulation (UInt64 ulKey)
		{
			// Unlike the other string getters, a missing key gives null here, which lets callers
			// tell "no simulation value" apart from a stored one. Stored values are already
			// lower-cased by the constructor.
			if (sdFieldSimulation.ContainsKey (ulKey))
			{
				return (sdFieldSimulation [ulKey]);
			}

			return (null);
		}

		/// <summary>
		/// Gets the DataElement's validation markup.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>Validation String</returns>
		public string GetDataElementValidation (UInt64 ulKey)
		{
			string sReturn = "";

			// Validation text is lower-cased at load time, so comparisons against it must use
			// lower-case.
			if (sdFieldValidation.ContainsKey (ulKey))
			{
				sReturn = sdFieldValidation [ulKey];
			}

			return (sReturn);
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>display name</returns>
		public string GetDataElementDisplayName (UInt64 ulKey)
		{
			string sReturn = "";

			if (sdDisplayName.ContainsKey (ulKey))
			{
				sReturn = sdDisplayName [ulKey];
			}

			return (sReturn);
		}

		/// <summary>
		/// Gets the DataElement's Help ID.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>Help ID as numeric string</returns>
		public string GetDataElementHelpID (UInt64 ulKey)
		{
			string sReturn = "";

			if (sdHelpID.ContainsKey (ulKey))
			{
				sReturn = sdHelpID [ulKey];
			}

			return (sReturn);
		}

		/// <summary>
		/// Gets the DataElement's help context.
		/// </summary>
		/// <param name="ulKey">EID of the DataElement in question</param>
		/// <returns>help context as string</returns>
		public string GetDataElementHelpText (UInt64 ulKey)
		{
			string sReturn = "";

			if (sdFieldHelpContext.ContainsKey (ulKey))
			{
				sReturn = sdFieldHelpContext [ulKey];
			}

			// Each "{NL}" marker becomes a newline, and a newline is also appended after the last
			// part. For example, "A{NL}B" splits into "A" and "B" and becomes "A\nB\n". Text
			// without the marker is returned unchanged, with no trailing newline.
			if ((sReturn != null) && (sReturn.Contains ("{NL}") == true))
			{
				string [] sSeps = new string [] { "{NL}" };

				string [] sParts = sReturn.Split (sSeps, StringSplitOptions.None);

				sReturn = "";

				foreach (string s in sParts)
				{
					sReturn += s + "\n";
				}
			}

			return (sReturn);
		}

		/// <summary>
		/// Gets the data element has emmissions.
		/// </summary>
		/// <param name="ulKey">The ul key.</param>
		/// <returns></returns>
		public bool GetDataElementHasEmmissions (UInt64 ulKey)
		{
			bool bReturn=false;

			// Every Properties entry gets an emissions entry in the constructor, even without a
			// HasEmissions attribute. So false here means either "declared false" or "key not in
			// the resource".
			if(sdHasEmissions.ContainsKey(ulKey)==true)
			{
				bReturn=sdHasEmissions[ulKey];
			}

			return (bReturn);
		}

		/// <summary>
		/// Gets the data elements has emmissions dictionary.
		/// </summary>
		/// <returns></returns>
		public SortedDictionary<UInt64,bool> GetDataElementsHasEmmissionsDictionary()
		{
			// This returns the live dictionary, not a copy, so a caller that changes it changes
			// what GetDataElementHasEmmissions reports for everyone.
			return (sdHasEmissions);
		} 

		#endregion

		#region Private Members

		/// <summary>
		/// These dictionaries are filled only in the constructor. For each one, the first entry
		/// seen for a key wins.
		/// </summary>
		SortedDictionary<UInt64, string> sdName = new SortedDictionary<UInt64, string> ();

		SortedDictionary<UInt64, string> sdHelpID = new SortedDictionary<UInt64, string> ();

		SortedDictionary<UInt64, string> sdDisplayName = new SortedDictionary<UInt64, string> ();

		SortedDictionary<UInt64, string> sdFieldSimulation = new SortedDictionary<ulong, string> ();

		SortedDictionary<UInt64, string> sdDefaultValueMapping = new SortedDictionary<UInt64, string> ();

		SortedDictionary<UInt64, string> sdFieldHelpContext = new SortedDictionary<UInt64, string> ();

		SortedDictionary<UInt64, bool> sdHasEmissions = new SortedDictionary<ulong, bool>();

		SortedDictionary<ulong, string> sdFieldValidation = new SortedDictionary<ulong, string>();

		#endregion

		#region Constructors

		private OperationsPropertiesManager ()
		{
			Stream sr = GetType ().Assembly.GetManifestResourceStream ("DorvaDex.OperationsPropertiesContent.xml");
			XmlReader xr = XmlReader.Create (sr);
			XmlDocument xdTmp = new XmlDocument ();
			xdTmp.Load (xr);
			sr.Close ();

			// Parsing continues only when the document's first node is named
			// BatchPlusDataElementsProperties. Otherwise every dictionary stays empty and each
			// getter returns its default.
			XmlNode xmlTheData = xdTmp.FirstChild;

			// These accumulators are declared once but reset for each Properties element, so
			// values from one element never leak into the next.
			UInt64 ulCurrentKey = 0;
			string sHelpContext = null;
			string sName = null;
			string sHelpID = null;
			string sDefaultValueMapping = null;
			string sDisplayName = null;
			string sSimulation = null;
			bool bHasEmissions = false;
			string sValidation = null;

			if ((xmlTheData != null) && (xmlTheData.Name == "BatchPlusDataElementsProperties"))
			{
				foreach (XmlNode xmlNodeData in xmlTheData.ChildNodes)
				{
					// Child nodes with any other name are skipped.
					if (xmlNodeData.Name == "Properties")
					{
						//reset variables
						ulCurrentKey = 0;
						sHelpContext = null;
						sName = null;
						sHelpID = null;
						sDefaultValueMapping = null;
						sDisplayName = null;
						sSimulation = null;
						bHasEmissions = false;
						sValidation = null;

						foreach (XmlAttribute xInstanceAttributes in xmlNodeData.Attributes)
						{
							if (xInstanceAttributes.Name == "Key")
							{
								// Convert.ToUInt64 throws on non-numeric, negative or too-large
								// text, which aborts construction. An element with no Key
								// attribute is stored under key 0.
								ulCurrentKey = Convert.ToUInt64 (xInstanceAttributes.Value);
							}
							else if (xInstanceAttributes.Name == "Name")
							{
								// Empty attribute values are ignored, so the field stays null and
								// nothing is added to that dictionary.
								if (xInstanceAttributes.Value != "")
								{
									sName = xInstanceAttributes.Value;
								}
							}
							else if (xInstanceAttributes.Name == "DisplayName")
							{
								if (xInstanceAttributes.Value != "")
								{
									sDisplayName = xInstanceAttributes.Value;
								}
							}
							else if (xInstanceAttributes.Name == "HelpID")
							{
								if (xInstanceAttributes.Value != "")
								{
									sHelpID = xInstanceAttributes.Value;
								}
							}
							else if (xInstanceAttributes.Name == "DefaultValueMapping")
							{
								if (xInstanceAttributes.Value != "")
								{
									sDefaultValueMapping = xInstanceAttributes.Value;
								}
							}
							else if (xInstanceAttributes.Name == "TTHelp")
							{
								if (xInstanceAttributes.Value != "")
								{
									sHelpContext = xInstanceAttributes.Value;
								}
							}
							else if (xInstanceAttributes.Name == "Simulation")
							{
								if (xInstanceAttributes.Value != "")
								{
									sSimulation = xInstanceAttributes.Value.ToLower ();
								}
							}
							else if (xInstanceAttributes.Name == "HasEmissions")
							{
								 // Only the text "true", in any letter case, sets the flag. Any
								 // other value, including empty, gives false.
								 bHasEmissions=xInstanceAttributes.Value.ToLower()=="true";
							}
							else if (xInstanceAttributes.Name == "Validation")
							{
								if (xInstanceAttributes.Value != "")
								{
									sValidation = xInstanceAttributes.Value.ToLower();
								}
							}
						}

						if (sName != null)
						{
							// A duplicate key keeps the first element's value. Later Properties
							// entries with the same Key cannot overwrite it.
							if (sdName.ContainsKey (ulCurrentKey) == false)
							{
								sdName.Add (ulCurrentKey, sDisplayName);
							}
						}

						if (sHelpID != null)
						{
							if (sdHelpID.ContainsKey (ulCurrentKey) == false)
							{
								sdHelpID.Add (ulCurrentKey, sHelpID);
							}
						}

						if (sDisplayName != null)
						{
							if (sdDisplayName.ContainsKey (ulCurrentKey) == false)
							{
								sdDisplayName.Add (ulCurrentKey, sDisplayName);
							}
						}

						if (sDefaultValueMapping != null)
						{
							if (sdDefaultValueMapping.ContainsKey (ulCurrentKey) == false)
							{
								sdDefaultValueMapping.Add (ulCurrentKey, sDefaultValueMapping);
							}
						}

						if (sHelpContext != null)
						{
							if (sdFieldHelpContext.ContainsKey (ulCurrentKey) == false)
							{
								sdFieldHelpContext.Add (ulCurrentKey, sHelpContext);
							}
						}

						if (sSimulation != null)
						{
							if (sdFieldSimulation.ContainsKey (ulCurrentKey) == false)
							{
								sdFieldSimulation.Add (ulCurrentKey, sSimulation);
							}
						}

						if (sValidation != null)
						{
							if (sdFieldValidation.ContainsKey(ulCurrentKey) == false)
							{
								sdFieldValidation.Add(ulCurrentKey, sValidation);
							}
						}

						// This runs regardless of attributes, so the emissions map ends up with an
						// entry for every distinct key read.
						if (sdHasEmissions.ContainsKey(ulCurrentKey) == false)
						{
							sdHasEmissions.Add (ulCurrentKey, bHasEmissions);
						}
					}
				}
			}

			// The reader is closed after the whole tree has been walked; the underlying stream was
			// already closed once loading finished.
			xr.Close ();
		}

		#endregion
	}
}
