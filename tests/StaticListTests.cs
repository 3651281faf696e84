/*
 * Checks how OperationsTypeManager reads static lists from a SQLite language database and merges
 * them with lists from the definitions. A list is named either plainly or by "InternalID:"
 * followed by comma-separated list names. Each test gets its own database file: the constructor
 * writes it, and Dispose, which xUnit calls after every test, deletes it.
 */
using System;
using System.IO;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Mono.Data.Sqlite;
using Xunit;

namespace DorvaDex.Tests
{
    public class StaticListTests : IDisposable
    {
        private readonly OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
        private readonly ALTAVANProjectNamesLocations project = new ALTAVANProjectNamesLocations();

        /// <summary>
        /// Writes a language database with two lists, and one that BPBT.xml replaces.
        /// </summary>
        public StaticListTests()
        {
            // A new GUID file name per test keeps tests from sharing or overwriting a database.
            project.FullPathLanguageDatabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (var connection = new SqliteConnection("Data Source=" + project.FullPathLanguageDatabase))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE TblStaticListLibrary (ListName TEXT, Key TEXT, DisplayName TEXT, Value TEXT)";
                    command.ExecuteNonQuery();
                    // The same command is reused for each row, so its parameters are cleared
                    // before each insert.
                    command.CommandText = "INSERT INTO TblStaticListLibrary VALUES (@ListName, @Key, @DisplayName, @Value)";
                    foreach (string[] row in new[] {
                        new[] { "Solvents", "1", "Water", "H2O" }, new[] { "Solvents", "2", "Ethanol", "EtOH" },
                        new[] { "Cleaners", "7", "Water", "DI-Water" }, new[] { "Cleaners", "8", "Caustic", "NaOH" },
                        new[] { "TemperatureUnits", "9", "Kelvin", "K" } })
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@ListName", row[0]);
                        command.Parameters.AddWithValue("@Key", row[1]);
                        command.Parameters.AddWithValue("@DisplayName", row[2]);
                        command.Parameters.AddWithValue("@Value", row[3]);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public void Dispose()
        {
            File.Delete(project.FullPathLanguageDatabase);
        }

        [Fact]
        public void ListsComeFromTheDatabaseMergedWithTheDefinitions()
        {
            // Display names come in table order; GetKeyValue maps a display name to its key,
            // GetDisplayValue maps a key back, and GetListType maps a display name to the Value
            // column.
            Assert.Equal(new[] { "Water", "Ethanol" }, otm.GetDisplayList(project, "Solvents"));
            Assert.Equal("2", otm.GetKeyValue(project, "Solvents", "Ethanol"));
            Assert.Equal("Ethanol", otm.GetDisplayValue(project, "Solvents", "2"));
            Assert.Equal("EtOH", otm.GetListType(project, "Solvents")["Ethanol"]);

            // For TemperatureUnits the display list holds four units and "K" is its own key, so
            // "Kelvin" is not found as a display name, though GetListType maps "K" to "Kelvin".
            Assert.Equal(new[] { "C", "F", "K", "R" }, otm.GetDisplayList(project, "TemperatureUnits"));
            Assert.Equal("K", otm.GetKeyValue(project, "TemperatureUnits", "K"));
            Assert.Null(otm.GetKeyValue(project, "TemperatureUnits", "Kelvin"));
            Assert.Equal("Kelvin", otm.GetListType(project, "TemperatureUnits")["K"]);
            // PressureUnits has no rows in the database and comes only from the definitions.
            Assert.Equal(new[] { "bar(g)", "psig", "kPa" }, otm.GetDisplayList(project, "PressureUnits"));
        }

        [Fact]
        public void AnInternalIDNamesListsSearchedInOrder()
        {
            // The named lists are joined in order, duplicates kept; for "Water", present in both,
            // the key comes from the first list named, giving 1 or 7 depending on order.
            Assert.Equal(new[] { "Water", "Ethanol", "Water", "Caustic" }, otm.GetDisplayList(project, "InternalID:Solvents,Cleaners"));
            Assert.Equal("1", otm.GetKeyValue(project, "InternalID:Solvents,Cleaners", "Water"));
            Assert.Equal("7", otm.GetKeyValue(project, "InternalID:Cleaners,Solvents", "Water"));
            Assert.Equal("Caustic", otm.GetDisplayValue(project, "InternalID:Solvents,Cleaners", "8"));
            Assert.Equal("DI-Water", otm.GetListType(project, "InternalID:Solvents,Cleaners")["Water"]);
            // GetListType keys by display name, so the duplicate "Water" appears once, with the
            // Cleaners value, and the count is three.
            Assert.Equal(3, otm.GetListType(project, "InternalID:Solvents,Cleaners").Count);
            // Key 9 belongs to TemperatureUnits, outside the named lists, so it is not found, and
            // a list with no rows and no definition gives an empty display list.
            Assert.Null(otm.GetDisplayValue(project, "InternalID:Solvents,Cleaners", "9"));
            Assert.Empty(otm.GetDisplayList(project, "Vessels"));
        }

        [Fact]
        public void ADatabaseThatIsNotThereIsReported()
        {
            // Points at a path next to the real database that does not exist.
            var missing = new ALTAVANProjectNamesLocations { FullPathLanguageDatabase = project.FullPathLanguageDatabase + ".missing" };

            using (var trace = new TraceCapture())
            {
                Assert.Empty(otm.GetDisplayList(missing, "Solvents"));

                // The failure goes to the trace at a major error level, and an empty list comes
                // back instead of an exception.
                Assert.StartsWith("ErrLvlMajErr [] ", trace.Text);
            }
            // The failed lookup must not create the file, and later lookups against the real
            // database must still work.
            Assert.False(File.Exists(missing.FullPathLanguageDatabase));
            Assert.Equal(new[] { "Water", "Ethanol" }, otm.GetDisplayList(project, "Solvents"));
        }
    }
}
