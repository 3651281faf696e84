/*
 * Checks DataElement and PageManager behaviour on a Heat operation: values held in rows, grid rows
 * added and deleted across columns, validation rules, units and ranges, errors and warnings kept
 * per row, tool tips, and paging. xUnit creates a new instance of the class for each test, so the
 * constructor gives each test its own operation, while the catalogue singleton is shared. Elements
 * are found by name with Single, which fails the test if a name matches no element or more than
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class DataElementTests
    {
        private readonly OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
        private readonly DataOperation dop;

        public DataElementTests()
        {
            dop = otm.ParseOperationInstance(0, "Heat");
        }

        private DataElement Element(string sName)
        {
            // Single throws when the name is missing or appears twice, which turns a catalogue
            // change into a clear test failure.
            return dop.DataElements.Values.Single(de => de.Name == sName);
        }

        private static List<string> Messages(DataElement de)
        {
            return de.ErrorMessages_Messages().Select(e => e.Message).ToList();
        }

        [Fact]
        public void RowsHoldValues()
        {
            DataElement de = Element("Temperature");
            // A plain element starts with one row at index 0 holding null, while a grid column
            // such as MaterialName starts with no rows at all.
            Assert.Equal("DataElement:Temperature( Count = 1) [ Current Index = 0] = [null]", de.ToString());

            // Numbers are stored as text, so SetValue(2.5) reads back as "2.5"; GetValueLong gives
            // null for it, and GetValueDouble gives null for "hot".
            de.SetValue(2.5);
            Assert.Equal("2.5", de.Value);
            Assert.Equal(2.5, de.GetValueDouble());
            Assert.Null(de.GetValueLong());
            de.SetValue(7L);
            Assert.Equal(7L, de.GetValueLong());
            de.Value = "hot";
            Assert.Null(de.GetValueDouble());
            Assert.Equal("DataElement:Temperature( Count = 1) [ Current Index = 0] = [hot]", de.ToString());
            Assert.Equal("DataElement:MaterialName( Count = No Elements) [ Current Index = N/A ]", Element("MaterialName").ToString());
        }

        [Fact]
        public void AGridRowIsAddedToEveryColumnAndIterated()
        {
            DataElement deName = Element("MaterialName");
            DataElement deAmount = Element("MaterialAmount");

            // Adding a row to one column adds it to every column of the grid: starting from no
            // rows, deName.Add gives 1 row in each column and deAmount.Add gives 2 in each.
            deName.Add();
            deAmount.Add();
            Assert.Equal(2, deName.Count);
            Assert.Equal(2, deAmount.Count);

            // SetAssociatedIndex moves every column to the row, so "12" lands in MaterialAmount's
            // row 1 without setting that column's index directly.
            deName.SetAssociatedIndex(1);
            deName.Value = "Water";
            deAmount.Value = "12";
            deName.SetAssociatedIndex(0);
            deName.Value = "Ethanol";

            var values = new List<string>();
            // Iteration visits the rows in order, and afterwards the other column is back at row
            // 0, where it was before.
            deName.IterateItems(() => values.Add(deName.Value));
            Assert.Equal(new[] { "Ethanol", "Water" }, values);
            Assert.Equal(0, deAmount.RowIndex);
            deName.SetAssociatedIndex(1);
            Assert.Equal("12", deAmount.Value);
        }

        [Fact]
        public void ARowIsDeletedFromEveryColumnUnlessAListenerVetoes()
        {
            DataElement deName = Element("MaterialName");
            DataElement deAmount = Element("MaterialAmount");
            deName.Add();
            deName.Add();
            deName.SetAssociatedIndex(0);
            deName.Value = "Ethanol";

            var asked = new List<string>();
            bool bVeto = true;
            // Each column's listener is asked, in column order; a listener that sets the flag to
            // false vetoes the delete for every column, and ItemDeleted receives the value of the
            // deleted row.
            deName.CanBeDeleted += (DataElement de, ref bool b) => asked.Add(de.Name);
            deAmount.CanBeDeleted += (DataElement de, ref bool b) => { asked.Add(de.Name); b = !bVeto; };
            var deleted = new List<string>();
            deName.ItemDeleted += s => deleted.Add(s);

            deName.DeleteRow();
            Assert.Equal(new[] { "MaterialName", "MaterialAmount" }, asked);
            Assert.Equal(2, deName.Count);
            Assert.Equal(2, deAmount.Count);
            Assert.Empty(deleted);

            bVeto = false;
            deName.DeleteRow();
            Assert.Equal(1, deName.Count);
            Assert.Equal(1, deAmount.Count);
            Assert.Equal(new[] { "Ethanol" }, deleted);
        }

        [Fact]
        public void TheValidationRulesSetBoundsAndFlags()
        {
            DataElement de = new DataElement(otm.GetDataElementType("Duration"), false, false);

            // Rules are separated by semicolons and matched regardless of case; r sets IsRequired,
            // dp sets ValidationDeltaPressure, and a bound is taken from the brackets.
            de.Validation = "r;GT[1];ge[2.5];lt[10];le[9];dp";
            Assert.True(de.IsRequired);
            Assert.True(de.ValidationDeltaPressure);
            Assert.Equal(1, de.ValidationGreaterThan);
            Assert.Equal(2.5, de.ValidationGreaterThanEqual);
            Assert.Equal(10, de.ValidationLessThan);
            Assert.Equal(9, de.ValidationLessThanEqual);

            // Assigning a new rule string clears every earlier flag and bound, and "lt" without
            // brackets sets no bound.
            de.Validation = "lt";
            Assert.False(de.IsRequired);
            Assert.False(de.ValidationDeltaPressure);
            Assert.Null(de.ValidationGreaterThan);
            Assert.Null(de.ValidationLessThan);
        }

        [Fact]
        public void ATemperatureIsValidatedAgainstItsRulesAndUnit()
        {
            DataElement deTemperature = Element("Temperature");
            Element("Mode").Value = "Heat";
            deTemperature.AssociatedUOM.SelectedListItem = "C";

            // With the unit C, 120 passes, 350 breaks the upper bound of 300, 0 breaks the lower
            // bound of 0, text fails the format check, and the trailing zero in 1.50 is rejected
            // in favour of 1.5.
            deTemperature.Value = "120";
            deTemperature.ValidateValue();
            Assert.Equal(0, deTemperature.ErrorMessages_Count());

            deTemperature.Value = "350";
            deTemperature.ValidateValue();
            Assert.Equal(new[] { " The value 350 must be less than or equal to 300 ." }, Messages(deTemperature));

            deTemperature.Value = "0";
            deTemperature.ValidateValue();
            Assert.Equal(new[] { "The value 0 must be greater than 0 ." }, Messages(deTemperature));

            deTemperature.Value = "warm";
            deTemperature.ValidateValue();
            Assert.StartsWith("The format of the value entered is invalid", Messages(deTemperature).Single());

            deTemperature.Value = "1.50";
            deTemperature.ValidateValue();
            Assert.Equal(new[] { "The format is incorrect, please input like 1.5" }, Messages(deTemperature));

            // Changing the unit changes the allowed range: in K the floor is 1, so 0.5 fails.
            deTemperature.AssociatedUOM.SelectedListItem = "K";
            deTemperature.Value = "0.5";
            deTemperature.ValidateValue();
            Assert.Equal(new[] { "The value 0.5 is outside the allowable Kelvin range of 1 to 2000 ." }, Messages(deTemperature));
        }

        [Fact]
        public void APressureBelowItsUnitsFloorIsAnError()
        {
            DataElement dePressure = Element("Pressure");
            Element("Mode").Value = "Heat";
            dePressure.AssociatedUOM.SelectedListItem = "bar(g)";

            // In bar(g), -0.5 passes and -2 falls below the floor of -1.01325 bar(g); in kPa the
            // floor is 0.
            dePressure.Value = "-0.5";
            dePressure.ValidateValue();
            Assert.Equal(0, dePressure.ErrorMessages_Count());

            dePressure.Value = "-2";
            dePressure.ValidateValue();
            Assert.Equal(new[] { "The pressure -2 bar(g) must be greater than -1.01325 bar(g)." }, Messages(dePressure));

            dePressure.AssociatedUOM.SelectedListItem = "kPa";
            dePressure.ValidateValue();
            Assert.Equal(new[] { "The pressure -2 kPa must be greater than or equal to 0." }, Messages(dePressure));

            // With only the dp rule, the same -2 kPa gives no error.
            dePressure.Validation = "dp";
            dePressure.ValidateValue();
            Assert.Equal(0, dePressure.ErrorMessages_Count());
        }

        [Fact]
        public void AnElementWhosePredicateIsNotSelectedIsNotValidated()
        {
            DataElement deTemperature = Element("Temperature");
            deTemperature.Value = "warm";

            // While Mode holds Cool, even the text value "warm" gives no error, because the
            // element is not validated at all.
            Element("Mode").Value = "Cool";
            deTemperature.ValidateValue();
            Assert.Equal(0, deTemperature.ErrorMessages_Count());

            Element("Mode").Value = "Heat";
            deTemperature.ValidateValue();
            Assert.Equal(1, deTemperature.ErrorMessages_Count());
        }

        /// <summary>
        /// Format 2 warns outside LowValue to HighValue, format 5 outside minus LowValue to plus
        /// HighValue, format 6 above LowValue and format 7 below LowValue; for example -4 with
        /// bounds 3 and 5 in format 5 is outside -3 to +5.
        /// </summary>
        [Theory]
        [InlineData(2, "4", 20, 100, "The value 4 is outside the 'Band' range of 20 to 100.")]
        [InlineData(5, "-4", 3, 5, "The value -4 is outside the 'Band' range of  -3 to +5.")]
        [InlineData(6, "4", 3, 0, "The value 4 is outside the 'Band' range, which should not be more than 3.")]
        [InlineData(7, "2", 3, 0, "The value 2 is outside the 'Band' range, which should not be less than 3.")]
        public void ARangeGivesAWarning(int nFormat, string sOutside, double dLow, double dHigh, string sWarning)
        {
            DataElement de = new DataElement(otm.GetDataElementType("Duration"), false, false);
            de.Ranges.Add(1, new BPRange { RangeName = "Band", RangeFormat = nFormat, LowValue = dLow, HighValue = dHigh });

            de.Value = "3";
            // For format 2 the value 3 is itself below the low bound of 20, so 50 is used as the
            // in-range value.
            if (nFormat == 2)
            {
                de.Value = "50";
            }
            de.ValidateValue();
            Assert.False(de.HasWarnings);

            de.Value = sOutside;
            de.ValidateValue();
            Assert.Equal(new[] { sWarning }, de.WarningMessages_Messages().Select(w => w.Message));
            Assert.Equal(0, de.ErrorMessages_Count());
        }

        [Fact]
        public void ErrorsAreKeptPerRowAndPerElement()
        {
            DataElement deName = Element("MaterialName");
            // An element with no rows still holds errors, so errors are not tied to an existing
            // row.
            deName.ErrorMessages_Add("Load", CommandEvents.createrecipe, "no rows");
            Assert.True(deName.HasErrors);
            Assert.Equal(1, deName.ErrorMessages_Count());

            deName.ErrorMessages_Clear();
            deName.Add();
            deName.Add();
            var related = new List<DataElement> { deName };
            deName.RowIndex = 0;
            deName.ErrorMessages_Add("Check", CommandEvents.createrecipe, "row 0");
            deName.ErrorMessages_Add("Load", CommandEvents.createrecipe, "row 0 again", related);
            // AddCore adds an error shared by every row; it is listed before the row's own errors,
            // and the count by source "Check" counts it too.
            deName.ErrorMessages_AddCore("Check", CommandEvents.createrecipe, "every row");

            Assert.Equal(3, deName.ErrorMessages_Count());
            Assert.Equal(2, deName.ErrorMessages_Count("Check"));
            Assert.Equal(new[] { "every row", "row 0", "row 0 again" }, Messages(deName));
            deName.RowIndex = 1;
            Assert.True(deName.HasErrors);
            Assert.Equal(new[] { "every row" }, Messages(deName));

            deName.RowIndex = 0;
            // Clearing by source and event on row 0 removes both the row's Check error and the
            // shared one, leaving only the Load error.
            deName.ErrorMessages_Clear("Check", CommandEvents.createrecipe);
            Assert.Equal(new[] { "row 0 again" }, Messages(deName));

            // Clearing everything also empties the related list passed in with an error.
            deName.ErrorMessages_Clear();
            Assert.False(deName.HasErrors);
            Assert.Empty(related);
        }

        [Fact]
        public void WarningsAreKeptPerRow()
        {
            DataElement deName = Element("MaterialName");
            deName.Add();
            deName.Add();
            deName.RowIndex = 0;
            // Warnings are counted for the current row only: row 1 has one warning and row 0 keeps
            // its two after row 1 is cleared by source.
            deName.WarningMessages_Add("Check", CommandEvents.createrecipe, "row 0");
            deName.WarningMessages_Add("Load", CommandEvents.createrecipe, "row 0 again", new List<DataElement>());
            deName.RowIndex = 1;
            deName.WarningMessages_Add("Check", CommandEvents.createrecipe, "row 1");

            Assert.Equal(1, deName.WarningMessages_Count());
            deName.WarningMessages_Clear("Check", CommandEvents.createrecipe);
            Assert.False(deName.HasWarnings);
            deName.RowIndex = 0;
            Assert.Equal(2, deName.WarningMessages_Count());

            deName.WarningMessages_Clear();
            Assert.False(deName.HasWarnings);
        }

        [Fact]
        public void TheToolTipListsTheRanges()
        {
            DataElement de = Element("Temperature");
            // With no ranges the tool tip is the name alone; ranges follow in key order, each on
            // its own line, and a format 7 range still prints its unused high value, as in "5 to
            // 0".
            Assert.Equal("Temperature", de.GetToolTipText());

            de.Ranges.Add(2, new BPRange { RangeName = "Normal", RangeFormat = 2, LowValue = 20, HighValue = 100 });
            de.Ranges.Add(1, new BPRange { RangeName = "Safe", RangeFormat = 7, LowValue = 5 });
            Assert.Equal("Temperature\nSafe: 5 to 0\nNormal: 20 to 100\n", de.GetToolTipText());
        }

        [Fact]
        public void PagesAreAppendedAndDeletedOnEveryManagedElement()
        {
            DataElement deController = Element("StepNumber");
            DataElement deDuration = Element("StepDuration");
            PageManager pm = deController.PageManager;

            // With a page size of 3, two appends give the managed StepDuration six rows and two
            // pages, while the controller element itself keeps no rows.
            deController.PageAppend();
            deController.PageAppend();
            Assert.Equal(6, deDuration.Count);
            Assert.Equal(2, pm.PageCount);
            Assert.Equal(0, deController.Count);

            // The page offset is page index times page size, so page 1 starts at row 3 and
            // RowIndex 0 reaches absolute row 3.
            pm.PageIndex = 1;
            Assert.Equal(3, pm.PageOffset);
            deDuration.RowIndex = 0;
            deDuration.Value = "15";
            var values = new List<string>();
            deDuration.IterateItems(() => values.Add(deDuration.Value));
            // Iteration covers all six rows of every page, not just the current one, and leaves
            // the page index where it was.
            Assert.Equal(new string[] { null, null, null, "15", null, null }, values);
            Assert.Equal(1, pm.PageIndex);

            pm.PageIndex = 0;
            deDuration.RowIndex = 0;
            deDuration.Value = "10";
            // After the delete, row 0 still reads "10", so page 0's rows remain and three rows are
            // left.
            deController.PageDelete();
            Assert.Equal(3, deDuration.Count);
            Assert.Equal(1, pm.PageCount);
            Assert.Equal("10", deDuration.Value);
            deDuration.RowIndex = 2;
            Assert.Null(deDuration.Value);
        }

        [Fact]
        public void PageIndexesArePushedAndPopped()
        {
            PageManager pm = Element("StepNumber").PageManager;
            // GetPageManager creates a manager for an unknown name and returns the same manager
            // for later calls with that name.
            PageManager pmOther = dop.GetPageManager("Other");
            pmOther.PageSize = 10;
            pm.PageIndex = 2;
            pmOther.PageIndex = 1;

            // Push and pop cover every manager of the operation, not just the one called: both
            // page indexes come back, giving offsets of 2 × 3 = 6 and 1 × 10 = 10.
            pm.PushIndexes();
            pm.PageIndex = 0;
            pmOther.PageIndex = 0;
            pm.PopIndexes();

            Assert.Equal(2, pm.PageIndex);
            Assert.Equal(6, pm.PageOffset);
            Assert.Equal(10, pmOther.PageOffset);

            // Removing a manager takes it out of the operation's dictionary and empties its
            // managed elements, while other managers stay registered.
            pm.RemovePageManager();
            Assert.False(dop.dyPageManagers.ContainsKey("Steps"));
            Assert.Empty(pm.ManagedElements);
            Assert.Same(pmOther, dop.GetPageManager("Other"));
        }
    }
}
