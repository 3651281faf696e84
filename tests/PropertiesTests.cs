/*
 * Reads per-element properties from OperationsPropertiesManager by encoded key. It uses one
 * element with every property set and one with none. For the empty case, text properties come back
 * as empty strings, simulation comes back null, and emissions come back false.
 */
using BelneLia.BatchPlus.Types;
using Xunit;

namespace DorvaDex.Tests
{
    public class PropertiesTests
    {
        private readonly OperationsPropertiesManager opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();

        [Fact]
        public void AnElementsPropertiesComeFromItsKey()
        {
            // The same Temperature key that OperationTests uses: operation type 1, group index 0,
            // group 10, element 101.
            ulong ulTemperature = new Key("Double", 1, 0, 10, 101).EncodedKey;

            Assert.Equal("ReactorTemperature", opm.GetDataElementDefaultValueMapping(ulTemperature));
            Assert.Equal("reactor[temperature]", opm.GetDataElementSimulation(ulTemperature));
            Assert.Equal("r;gt[0];le[300]", opm.GetDataElementValidation(ulTemperature));
            Assert.Equal("Batch temperature", opm.GetDataElementDisplayName(ulTemperature));
            Assert.Equal("1201", opm.GetDataElementHelpID(ulTemperature));
            // The help text keeps a newline after each line, the last one included.
            Assert.Equal("Temperature of the batch.\nHeld by the jacket.\n", opm.GetDataElementHelpText(ulTemperature));
            Assert.True(opm.GetDataElementHasEmmissions(ulTemperature));
        }

        [Fact]
        public void AKeyWithoutPropertiesGivesTheDefaults()
        {
            ulong ulPressure = new Key("Double", 1, 0, 10, 102).EncodedKey;

            Assert.Equal("", opm.GetDataElementDefaultValueMapping(ulPressure));
            Assert.Null(opm.GetDataElementSimulation(ulPressure));
            Assert.Equal("", opm.GetDataElementValidation(ulPressure));
            Assert.Equal("", opm.GetDataElementDisplayName(ulPressure));
            Assert.Equal("", opm.GetDataElementHelpID(ulPressure));
            Assert.Equal("", opm.GetDataElementHelpText(ulPressure));
            Assert.False(opm.GetDataElementHasEmmissions(ulPressure));
            // An element without emissions is left out of the dictionary rather than stored as
            // false, and element 108 also reports false.
            Assert.False(opm.GetDataElementsHasEmmissionsDictionary().ContainsKey(ulPressure));
            Assert.False(opm.GetDataElementHasEmmissions(new Key("Double", 1, 0, 10, 108).EncodedKey));
        }
    }
}
