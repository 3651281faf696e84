/*
 * Exercises a DataOperation parsed from the "Heat" definition by the shared OperationsTypeManager
 * singleton. It checks how groups and elements link, how values are found, listed and iterated,
 * and how an instance reports itself and survives a save and load. xUnit creates a new
 * OperationTests object for each test method, so the constructor runs again and every test works
 * on the instance parsed for it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class OperationTests
    {
        private readonly OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
        private readonly DataOperation dop;

        public OperationTests()
        {
            // Runs once per test, since xUnit builds a fresh class instance for every test method.
            dop = otm.ParseOperationInstance(0, "Heat");
        }

        private DataElement Element(string sType, int nGroupID, int nDataElementID)
        {
            // Operation type 1 and group index 0 are fixed, so this helper only reaches the first
            // instance of an element; for example Element("Double", 10, 101) is the Temperature
            // value.
            return dop.DataElements[new Key(sType, 1, 0, nGroupID, nDataElementID).EncodedKey];
        }

        [Fact]
        public void AnInstanceIsBuiltFromTheDefinitions()
        {
            // Groups are expected in this order, six of them, holding fifteen elements in all.
            Assert.Equal(new[] { "Materials", "EndConditionChoice", "TimeCondition", "TemperatureCondition", "ModeGroup", "HeatingConditions" },
                dop.DataGroups.Select(dg => dg.Name));
            Assert.Equal(15, dop.DataElements.Count);

            DataElement deTemperature = Element("Double", 10, 101);
            DataElement deUnit = Element("UOM", 10, 101);
            Assert.Equal("Temperature", deTemperature.Name);
            // A value and its unit share group and element IDs and differ only in key type (Double
            // against UOM), and they link to each other both ways.
            Assert.Same(deUnit, deTemperature.AssociatedUOM);
            Assert.Same(deTemperature, deUnit.AssociatedValue);
            Assert.Equal("InternalID:TemperatureUnits", deUnit.InternalListName);
            Assert.Equal("TemperatureUnitCombo", deUnit.AssociatedData);
            Assert.Same(Element("UOM", 10, 102), Element("Double", 10, 102).AssociatedUOM);

            DataElement deMode = Element("String", 12, 106);
            // Temperature depends on the Mode string element holding "Heat", and Mode lists nine
            // consequent elements under that value.
            Assert.Same(deMode, deTemperature.Predicate);
            Assert.Equal("Heat", deTemperature.PredicateValue);
            Assert.Equal(9, deMode.ConsequentElements["Heat"].Count);

            DataElement deEndCondition = Element("String", 20, 107);
            // Each end-condition choice has exactly one consequent, and each lives in its own
            // condition group (13 and 14).
            Assert.Same(Element("Double", 13, 112), deEndCondition.ConsequentElements["Time"].Single());
            Assert.Same(Element("Double", 14, 113), deEndCondition.ConsequentElements["Temperature"].Single());

            DataElement deMaterialName = Element("String", 11, 104);
            Assert.True(deMaterialName.IsColumn);
            // A column element's AssociatedElements lists the element itself first, then the other
            // element of group 11.
            Assert.Equal(new[] { deMaterialName, Element("Double", 11, 105) }, deMaterialName.AssociatedElements);

            PageManager pm = dop.dyPageManagers["Steps"];
            // The "Steps" page manager is driven by the Long element 109, pages only element 108,
            // and has a page size of 3.
            Assert.Same(Element("Long", 10, 109), pm.ManagerElement);
            Assert.True(pm.ManagerElement.IsPageController);
            Assert.Equal(new[] { Element("Double", 10, 108) }, pm.ManagedElements);
            Assert.Equal(3, pm.PageSize);

            Assert.Equal("InternalID:Solvents", Element("String", 10, 111).InternalListName);
            Assert.Equal("Yes", Element("String", 10, 110).TrueValue);
            Assert.Equal("r;gt[0];le[300]", deTemperature.Validation);
            // The le[300] term of the validation string is also exposed as
            // ValidationLessThanEqual, 300.
            Assert.Equal(300, deTemperature.ValidationLessThanEqual);
            Assert.Equal("reactor[temperature]", deTemperature.AffectsSimulation);
            Assert.Equal("ge[0]", Element("Double", 10, 108).Validation);
        }

        [Fact]
        public void AnUnknownOperationGivesNull()
        {
            Assert.Null(otm.ParseOperationInstance(0, "Cool"));
        }

        [Fact]
        public void ValuesAreFoundByTypeAndValue()
        {
            DataElement deCount = Element("Long", 10, 103);
            deCount.SetValue(5L);
            // A value set by SetValue alone is not found; only after IsUserValue is set does
            // HasLongValue report it.
            Assert.False(dop.HasLongValue(5));
            deCount.IsUserValue = true;
            Assert.True(dop.HasLongValue(5));
            Assert.False(dop.HasLongValue(6));

            DataElement deSolvent = Element("String", 10, 111);
            deSolvent.Value = "Water";
            DataElement deFound = null;
            Assert.True(dop.HasStringValue("Water", null, ref deFound));
            Assert.Same(deSolvent, deFound);
            // Passing 104 limits the search to that element ID; the solvent is 111, so nothing
            // matches and the ref argument is reset to null.
            Assert.False(dop.HasStringValue("Water", 104, ref deFound));
            Assert.Null(deFound);
            Assert.False(dop.HasStringValue("Acetone", null, ref deFound));
        }

        [Fact]
        public void IterationStopsWhenTheFunctionSaysSo()
        {
            var visited = new List<string>();
            // Four Double elements are visited when the callback returns true; returning false
            // stops after the first, and passing 112 limits the walk to that element.
            dop.IterateDataElements(de => { visited.Add(de.Name); return true; }, TypeValues.telDouble, null);
            Assert.Equal(4, visited.Count);

            visited.Clear();
            dop.IterateDataElements(de => { visited.Add(de.Name); return false; }, TypeValues.telDouble, null);
            Assert.Single(visited);

            visited.Clear();
            dop.IterateDataElements(de => { visited.Add(de.Name); return true; }, TypeValues.telDouble, 112);
            Assert.Equal(new[] { "Duration" }, visited);
        }

        [Fact]
        public void ElementsAreListedByGroup()
        {
            // Group 10 at index 0 holds nine elements, index 1 gives null, and the third argument
            // filters to user values, of which there are none yet.
            Assert.Equal(9, dop.GetDataElementsByGroup(10, 0, false, false).Count);
            Assert.Null(dop.GetDataElementsByGroup(10, 1, false, false));
            Assert.Empty(dop.GetDataElementsByGroup(10, 0, true, false));

            // One element is marked as a user value and another as loaded, so the third and fourth
            // arguments each pick out exactly one name.
            Element("Double", 10, 101).IsUserValue = true;
            Element("Double", 10, 102).IsLoadedValue = true;
            Assert.Equal(new[] { "Temperature" }, dop.GetDataElementsByGroup(10, 0, true, false).Select(de => de.Name));
            Assert.Equal(new[] { "Pressure" }, dop.GetDataElementsByGroup(10, 0, false, true).Select(de => de.Name));
            Assert.Single(dop.GetDataElementsByGroup(12, 0, false, false));

            // StepDuration as a member of a paged grid, as the factory builds one.
            DataElement deDuration = Element("Double", 10, 108);
            // Making the element a column and appending two pages gives it per-page values; it is
            // flagged on pages 0 and 1 and is still expected once, after Temperature.
            deDuration.IsColumn = true;
            Element("Long", 10, 109).PageAppend();
            Element("Long", 10, 109).PageAppend();
            foreach (int nPage in new[] { 0, 1 })
            {
                deDuration.PageManager.PageIndex = nPage;
                deDuration.IsUserValue = true;
            }
            Assert.Equal(new[] { "Temperature", "StepDuration" }, dop.GetDataElementsByGroup(10, 0, true, false).Select(de => de.Name));
        }

        [Fact]
        public void TheUnitElementIsFoundForAValue()
        {
            Assert.Same(Element("UOM", 10, 101), dop.GetAssociatedUOMElement(Element("Double", 10, 101)));
            Assert.Null(dop.GetAssociatedUOMElement(Element("Double", 10, 108)));
            Assert.Null(dop.GetAssociatedUOMElement(null));
        }

        [Fact]
        public void ReportWritesEveryGroupAndElement()
        {
            // The report pads the value, so "120" appears as "[120 ]", while an element with
            // nothing set shows "[No Value]".
            Element("Double", 10, 101).Value = "120";

            using (var trace = new TraceCapture())
            {
                dop.Report();

                Assert.Contains("Begin Dop Report", trace.Text);
                Assert.Contains("DataGroup Name[HeatingConditions] ID[10] DatabaseID[0]", trace.Text);
                Assert.Contains("DataElement Name[Temperature:1] [0] = Value [120 ]", trace.Text);
                Assert.Contains("DataElement Name[StepDuration:0] [0] = Value [No Value]", trace.Text);
                Assert.Contains("End Dop Report", trace.Text);
            }
        }

        [Fact]
        public void ASavedOperationLoadsWithItsElementsAndValues()
        {
            // Sets a value, a unit selection, a page and a row value, so the round trip has one of
            // each kind to restore.
            Element("Double", 10, 101).SetValue(120.5);
            Element("UOM", 10, 101).SelectedListItem = "C";
            DataElement deStepNumber = Element("Long", 10, 109);
            deStepNumber.PageAppend();
            // With one page appended, page 0 is selected before row 2 of the paged element
            // receives "15".
            deStepNumber.PageManager.PageIndex = 0;
            Element("Double", 10, 108).RowIndex = 2;
            Element("Double", 10, 108).Value = "15";

            // GetTempFileName creates the file, and the finally block deletes it even when an
            // assertion fails.
            string sFile = Path.GetTempFileName();
            try
            {
                dop.Serialize(sFile);
                DataOperation dopLoaded = DataOperation.Deserialize(sFile);

                // The loaded instance must have the same keys, link back to its own UOM, predicate
                // and page manager objects, and keep the values; the paged element is expected to
                // hold three entries.
                Assert.Equal(dop.DataElements.Keys, dopLoaded.DataElements.Keys);
                DataElement deTemperature = dopLoaded.DataElements[new Key("Double", 1, 0, 10, 101).EncodedKey];
                Assert.Equal("120.5", deTemperature.Value);
                Assert.Equal("C", deTemperature.AssociatedUOM.SelectedListItem);
                Assert.Equal("Heat", deTemperature.PredicateValue);
                DataElement deDuration = dopLoaded.DataElements[new Key("Double", 1, 0, 10, 108).EncodedKey];
                Assert.Equal(3, deDuration.Count);
                Assert.Same(dopLoaded.dyPageManagers["Steps"], deDuration.PageManager);
                Assert.Equal("15", deDuration.Value);
                Assert.Equal("Heat", dopLoaded.OperationType.Name);
                Assert.Equal(6, dopLoaded.DataGroups.Count);
            }
            finally
            {
                File.Delete(sFile);
            }
        }
    }
}
