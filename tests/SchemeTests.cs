/*
 * Tests SchemeNode trees, which carry parent, child and predicate links plus UI objects. Also
 * covers RecipeNode labels and the PropertyChanged events of RecipeNode and DataStep. Trees are
 * built by hand with the Node helper; only AnEntityCreatesItsNode goes through the type
 * definitions.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class SchemeTests
    {
        /// <summary>
        /// Counts Unwind calls, so a test can see how many times Clear released each UI object.
        /// </summary>
        private class Unwinder : ALTAVANUnwinder
        {
            public int Count;

            public void Unwind()
            {
                Count++;
            }
        }

        private static SchemeNode Node(string sType, string sName, SchemeNode snParent)
        {
            // Each node wraps a new empty DataEntityBase, and the helper appends it to the
            // parent's Children as well as setting Parent.
            var sn = new SchemeNode(new DataEntityBase()) { Type = sType, Name = sName, Parent = snParent };
            if (snParent != null)
            {
                snParent.Children.Add(sn);
            }
            return sn;
        }

        [Fact]
        public void AnEntityCreatesItsNode()
        {
            var dg = new DataGroup(OperationsTypeManager.GetOperationsTypeManagerSingleton().GetGroupType("Materials"));

            // Building a DataGroup gives it a SchemeNode whose DataEGO points back to that group.
            Assert.Same(dg, dg.SchemeNode.DataEGO);
        }

        [Fact]
        public void ReportWritesTheTreeOneTildePerLevel()
        {
            SchemeNode snRoot = Node("Operation", "Heat", null);
            SchemeNode snGroup = Node("Group", "Materials", snRoot);
            Node("DataElement", "MaterialName", snGroup);
            Node("DataElement", "MaterialAmount", snGroup);

            // ToString shows type, name and child count in brackets; in the report, leaf lines
            // carry no count.
            Assert.Equal("[Group][Materials][2]", snGroup.ToString());
            using (var trace = new TraceCapture())
            {
                // Report takes a prefix, adds one tilde per level, and writes each line to the
                // trace with the DEBUG tag shown.
                snRoot.Report("");

                Assert.Equal(new[] { "DEBUG [OperationsTypeManager] [Operation][Heat][1]", "DEBUG [OperationsTypeManager] ~[Group][Materials][2]",
                    "DEBUG [OperationsTypeManager] ~~[DataElement][MaterialName]", "DEBUG [OperationsTypeManager] ~~[DataElement][MaterialAmount]" },
                    trace.Text.TrimEnd().Split('\n'));
            }
        }

        [Fact]
        public void ClearUnwindsOnceAndBreaksEveryLink()
        {
            SchemeNode snRoot = Node("Operation", "Heat", null);
            SchemeNode snGroup = Node("Group", "Materials", snRoot);
            SchemeNode snElement = Node("DataElement", "MaterialName", snGroup);
            SchemeNode snPredicate = Node("DataElement", "Mode", null);
            snElement.Predicate = snPredicate;
            var header = new Unwinder();
            var control = new Unwinder();
            snGroup.SectionHeader = header;
            snGroup.Control = control;
            snElement.Control = control;

            // Clear is called on the leaf, yet the whole tree, the root and the separate predicate
            // node included, is expected to lose its links. The shared control is unwound twice,
            // once for each node holding it, and the header once.
            snElement.Clear();

            Assert.Equal(1, header.Count);
            Assert.Equal(2, control.Count);
            foreach (SchemeNode sn in new[] { snRoot, snGroup, snElement, snPredicate })
            {
                Assert.Null(sn.Parent);
                Assert.Null(sn.Predicate);
                Assert.Null(sn.DataEGO);
                Assert.Null(sn.Control);
            }
            // Children lists end up null, not just emptied.
            Assert.Null(snRoot.Children);
            Assert.Null(snGroup.Children);
        }

        [Fact]
        public void RecipeNodeLabelsFollowTheType()
        {
            // An operation labels as "unit.operation" and a unit procedure as "unit.", while any
            // other type value gives an empty label.
            var rn = new RecipeNode { UnitProcedureSequenceNumber = 2, OperationSequenceNumber = 3, Type = TextRecipeType.Operation };
            Assert.Equal("2.3", rn.Label);
            rn.Type = TextRecipeType.UnitProcedure;
            Assert.Equal("2.", rn.Label);
            rn.Type = (TextRecipeType)7;
            Assert.Equal("", rn.Label);
        }

        [Fact]
        public void PropertyChangedIsRaisedByTheNotifyingProperties()
        {
            var changed = new List<string>();
            var rn = new RecipeNode();
            rn.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            rn.UnitProcedureSequenceNumber = 1;
            rn.OperationSequenceNumber = 2;
            rn.UnitProcedureName = "Reactor";
            // ResultIcon is expected to raise the event even when set to the enum's default value.
            rn.ResultIcon = default(RecipeIconStatus);
            // IsSelected, InputError and PlantID are set but are absent from the expected list, so
            // they raise no PropertyChanged.
            rn.IsSelected = true;
            rn.InputError = true;

            var step = new DataStep();
            step.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            step.Name = "Dissolve";
            step.Version = "2";
            step.PlantID = 4;

            // The expected names follow the order of assignment, so order matters here.
            Assert.Equal(new[] { "UnitProcedureSequenceNumber", "OperationSequenceNumber", "UnitProcedureName", "ResultIcon", "Name", "Version" }, changed);
        }
    }
}
