/*
 * Checks that Key packs a type name and four numeric IDs into one encoded value and unpacks it
 * again. Also covers how TypeMember picks its member type and how its copies behave. Each test
 * builds its own objects, so no state carries from one test to another.
 */
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class KeyTests
    {
        [Fact]
        public void EncodedKeyUnpacksToTheSameFields()
        {
            // Round trip: the five-argument constructor packs the fields, and the constructor
            // taking the encoded value unpacks them, so every field must come back unchanged.
            var k = new Key(new Key("Double", 7, 12, 345, 6789).EncodedKey);

            Assert.Equal("Double", k.Type);
            Assert.Equal(7, k.OperationTypeID);
            Assert.Equal(12, k.GroupIndex);
            Assert.Equal(345, k.GroupTypeID);
            Assert.Equal(6789, k.DataElementTypeID);
        }

        /// <summary>
        /// The second column is the spelling the type reads back in; a null type and an unlisted
        /// name such as "Date" both read back as "String".
        /// </summary>
        [Theory]
        [InlineData("group", "Group")]
        [InlineData("STRING", "String")]
        [InlineData("double", "Double")]
        [InlineData("Long", "Long")]
        [InlineData("uom", "UOM")]
        [InlineData(null, "String")]
        [InlineData("Date", "String")]
        public void TypeIsMatchedWithoutCaseAndReadBackInItsSpelling(string sType, string sReadBack)
        {
            var k = new Key();
            // SetKeyValue on a default Key is the second way to unpack, next to the constructor
            // used in the test above.
            k.SetKeyValue(new Key(sType, 1, 0, 10, 101).EncodedKey);

            Assert.Equal(sReadBack, k.Type);
        }

        [Fact]
        public void SegmentTypeLeavesGroupIndexOut()
        {
            var first = new Key("Double", 1, 1, 10, 101);
            var second = new Key("Double", 1, 2, 10, 101);

            Assert.NotEqual(first.EncodedKey, second.EncodedKey);
            Assert.Equal(first.EncodedKeySegmentType, second.EncodedKeySegmentType);
            Assert.NotEqual(first.EncodedKeySegmentType, new Key("Double", 1, 1, 10, 102).EncodedKeySegmentType);
            // The segment value equals the full encoded key with group index zero, so keys that
            // differ only in group index share it while a different element ID changes it.
            Assert.Equal(new Key("Double", 1, 0, 10, 101).EncodedKey, first.EncodedKeySegmentType);
        }

        [Fact]
        public void MemberTypeFollowsTheFirstTypeThatIsSet()
        {
            // Each assignment sets one more type, and the expected member type moves from Data
            // through Set and Group to GroupSet; with none set it stays null.
            var tm = new TypeMember { DataType = "Temperature" };
            Assert.Equal("Data", tm.MemberType);
            tm.SetType = "StepSet";
            Assert.Equal("Set", tm.MemberType);
            tm.GroupType = "Materials";
            Assert.Equal("Group", tm.MemberType);
            tm.GroupSetType = "EndConditionChoice";
            Assert.Equal("GroupSet", tm.MemberType);
            Assert.Null(new TypeMember().MemberType);
        }

        [Fact]
        public void ChangingACopyLeavesTheDefinition()
        {
            var tm = new TypeMember { DataType = "Temperature", DataTypeSecond = "TemperatureUOM", UITypeUserDefined = "A", GroupIndex = 0 };

            // The copy's string and int fields are changed afterwards, and the original must keep
            // every one of its values.
            var copy = tm.CreateCopy();
            copy.DataType = copy.DataTypeSecond;
            copy.UITypeUserDefined = "B";
            copy.GroupIndex = 3;

            Assert.Equal("Temperature", tm.DataType);
            Assert.Equal("A", tm.UITypeUserDefined);
            Assert.Equal(0, tm.GroupIndex);
            Assert.Equal("TemperatureUOM", copy.DataType);
        }
    }
}
