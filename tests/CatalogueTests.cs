/*
 * Checks the operation catalogue that the singleton loads from the shipped definition files. The
 * tests cover lookups by name and by ID, reloading after Reset, the reports for unknown names, the
 * report dumps, and the checking of member attributes while they are parsed. Every test shares the
 * singleton's state, so the reset test reloads both files before it ends. The reporting tests read
 * what was traced through TraceCapture's Text and match substrings of it.
 */
using System.Collections.Generic;
using System.Xml;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Each test instance gets the same singleton, so any change made to the catalogue here is
        /// seen by every other test class.
        /// </summary>
        private readonly OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();

        [Fact]
        public void LookupsAnswerFromTheShippedDefinitions()
        {
            TypeOperation to = otm.GetOperationType("Heat");

            // The lookups by name and by ID 1 must return the same object, so both indexes hold
            // the one definition rather than copies.
            Assert.Same(to, otm.GetOperationType(1L));
            Assert.Equal("Thermal", to.Category);
            Assert.Equal("Heating", to.Sections[0].Subsections[0].Name);
            Assert.Equal("Validate", to.Sections[0].Subsections[0].Members[0].Commands[0].Action);
            Assert.Equal(101, otm.GetDataElementType("Temperature").DataElementID);
            // This page size of 3 is what makes two page appends give six rows in
            // DataElementTests.
            Assert.Equal(3, otm.GetUIElementType("StepPager").PageSize);
            Assert.Equal(TypeUIs.Grid, otm.GetSetType("MaterialGrid").UIType);
            Assert.Equal(10, otm.GetGroupType("HeatingConditions").GroupID);
            Assert.Equal("EndCondition", otm.GetGroupSetType("EndConditionChoice").DataType);
            Assert.Equal(TypeUIs.RadioChoice, otm.GetGroupSetType("EndConditionChoice").Members[0].UITypeInternal);
            Assert.True(otm.GetOperationsDictionary().ContainsKey("Charge"));
            Assert.True(otm.GetSetsDictionary().ContainsKey("StepSet"));
            Assert.True(otm.GetGroupsDictionary().ContainsKey("Materials"));
            Assert.True(otm.GetGroupSetsDictionary().ContainsKey("EndConditionChoice"));
        }

        [Fact]
        public void TheCatalogueReloadsAfterAReset()
        {
            // After Reset the ID lookup answers null; reloading both files afterwards leaves the
            // catalogue as the other tests expect it.
            otm.Reset();
            Assert.Null(otm.GetOperationType(1L));

            otm.LoadDefinitionsFile();
            otm.LoadOperationsFile();
            Assert.Same(otm.GetOperationType("Heat"), otm.GetOperationType(1L));
        }

        [Fact]
        public void AnUnknownNameIsReportedAndGivesNull()
        {
            using (var trace = new TraceCapture())
            {
                // Every unknown name gives null and is reported at ErrLvlCritErr, except the UI
                // element lookup, which returns null without writing anything.
                Assert.Null(otm.GetOperationType("Cool"));
                Assert.Null(otm.GetOperationType(99L));
                Assert.Null(otm.GetDataElementType("Viscosity"));
                Assert.Null(otm.GetSetType("NoSet"));
                Assert.Null(otm.GetGroupType("NoGroup"));
                Assert.Null(otm.GetGroupSetType("NoGroupSet"));
                Assert.Null(otm.GetUIElementType("NoUI"));

                Assert.Contains("ErrLvlCritErr [OperationsTypeManager] Operation Type [Cool] was not found.", trace.Text);
                Assert.Contains("Operation Type ID [99] was not found.", trace.Text);
                Assert.Contains("DataElement Type [Viscosity] was not found.", trace.Text);
                Assert.Contains("Set Type [NoSet] was not found.", trace.Text);
                Assert.Contains("Group Type [NoGroup] was not found.", trace.Text);
                Assert.Contains("Group Set Type [NoGroupSet] was not found.", trace.Text);
                Assert.DoesNotContain("NoUI", trace.Text);
            }
        }

        [Fact]
        public void ReportsWriteTheirLines()
        {
            using (var trace = new TraceCapture())
            {
                otm.ReportOperations();

                // The indent grows by five spaces per level: the operation starts at 0, a section
                // at 5, a group at 10, a set at 15, and the set's data element at 25.
                Assert.Contains("Operation: Name[Heat] Category[Thermal]", trace.Text);
                Assert.Contains("     Section: Name[Conditions] Type[Main] Layout[Vertical]", trace.Text);
                Assert.Contains("          Group: GroupType[Materials]", trace.Text);
                Assert.Contains("               Set: SetType[MaterialGrid]", trace.Text);
                Assert.Contains("                         TypeDataElement: Name[MaterialAmount] HelpId[] Type[Double] DataElementID[105] Internal[False]", trace.Text);
            }

            using (var trace = new TraceCapture())
            {
                otm.UnitTest();

                // UnitTest dumps every definition through TypeBaseElement.UnitTest, so each line
                // carries the level and source prefix.
                Assert.Contains("ErrLvlThd [OperationsTypeManager] TypeDataElement: Name[Comments] HelpId[] Type[] DataElementID[129] Internal[True]", trace.Text);
                Assert.Contains("TypeUIElement: Name[StepPager] HelpId[] Type[PageController] Data[] Filter[] ReturnType[] PageSize[3]", trace.Text);
                Assert.Contains("TypeGroup: Name[HeatingConditions] HelpId[] DataType[] Layout[] UIType[Bitmap] MaximumRows[0] Members[6] GroupID[10] Title[Heating]", trace.Text);
                Assert.Contains("TypeGroupSet: Name[EndConditionChoice]", trace.Text);
            }

            using (var trace = new TraceCapture())
            {
                otm.ReportFieldTypes();

                Assert.Contains("TypeSet: Name[StepSet]", trace.Text);
                Assert.Contains("TypeGroup: Name[Materials]", trace.Text);
                // ReportFieldTypes covers sets and groups but writes no group set line.
                Assert.DoesNotContain("TypeGroupSet", trace.Text);
            }
        }

        [Fact]
        public void MemberAttributesAreCheckedAgainstTheCatalogue()
        {
            var doc = new XmlDocument();
            // The first member is fully recognized, including UITypeSecond and ExcludeRange; the
            // second has an unknown data type, an unknown UI type and an unknown attribute; the
            // third is a group whose command has an unknown attribute.
            doc.LoadXml("<Set>"
                + "<Member DataType=\"Temperature\" DataTypeSecond=\"TemperatureUOM\" UITypeSecond=\"TemperatureUnitCombo\" UIType=\"checkBOX\" ExcludeRange=\"true\" />"
                + "<Member DataType=\"Viscosity\" UIType=\"NoUI\" Colour=\"Red\" />"
                + "<Member GroupType=\"Materials\"><Command Action=\"Copy\" Event=\"OnLoad\" Delay=\"1\" /></Member>"
                + "</Set>");
            var lmt = new List<TypeMember>();

            using (var trace = new TraceCapture())
            {
                // The parsed members are appended to the list, and "Test" names the parent in each
                // report.
                otm.ParseMemberTypes(lmt, doc.FirstChild, "Test");

                Assert.Equal(3, lmt.Count);
                // "checkBOX" matches CheckBox regardless of case, and UITypeSecond is kept as the
                // user-defined second UI type.
                Assert.Equal(TypeUIs.CheckBox, lmt[0].UITypeInternal);
                Assert.Equal("TemperatureUnitCombo", lmt[0].UITypeUserDefinedSecond);
                Assert.True(lmt[0].IsRangeExcluded);
                // An unrecognized UIType is reported and the member still gets UserDefined, so
                // parsing continues.
                Assert.Equal(TypeUIs.UserDefined, lmt[1].UITypeInternal);
                Assert.Equal("OnLoad", lmt[2].Commands[0].Event);

                // Recognized values are never reported; only the unknown ones appear in the trace.
                Assert.DoesNotContain("[Temperature", trace.Text);
                Assert.DoesNotContain("UITypeSecond", trace.Text);
                Assert.Contains("While processing a member entry of [Test] the [DataType] with a value of [Viscosity] was not recognized.", trace.Text);
                Assert.Contains("the [UIType] with a value of [NoUI] was not recognized.", trace.Text);
                Assert.Contains("the [Colour] with a value of [Red] was not recognized.", trace.Text);
                Assert.Contains("While processing Commands[Test:] the attribute [Delay] was not recognized.", trace.Text);
            }
        }
    }
}
