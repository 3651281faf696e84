/*
 * Runs the library end to end as a console demo: it writes a temporary SQLite language database
 * with one static list, prints the operation catalogue, builds a Heat operation, validates a
 * temperature twice, appends a page, reads a static list, then saves, reloads and reports the
 * operation. The library reports only through Trace, so the console listener is added before
 * anything else runs. Both temporary files are deleted in the finally block, on success or
 * failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Mono.Data.Sqlite;

namespace DorvaDex.Example
{
    /// <summary>
    /// The caller's part, as the editor program does it: load the catalogue, build an operation,
    /// set, validate and page its values, read a static list, save, load and report.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // Every report of the library is a Trace line.
            Trace.Listeners.Add(new ConsoleTraceListener());

            // GetTempFileName creates an empty file, so the database path already exists when
            // WriteLanguageDatabase opens it and adds the table.
            var project = new ALTAVANProjectNamesLocations { FullPathLanguageDatabase = Path.GetTempFileName() };
            string sSaved = Path.GetTempFileName();
            try
            {
                WriteLanguageDatabase(project.FullPathLanguageDatabase);

                OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
                Console.WriteLine("Catalogue:");
                foreach (TypeOperation to in otm.GetOperationsDictionary().Values)
                {
                    Console.WriteLine("  Operation " + to.OperationID + " " + to.Name + " (" + to.Category + ")");
                }

                DataOperation dop = otm.ParseOperationInstance(0, "Heat");
                int nGroupID = otm.GetGroupType("HeatingConditions").GroupID;
                // The key is packed from the element's definition rather than found by name; with
                // operation ID 1, group 10, index 0 and element 101 of type Double it packs to
                // 100010000001012.
                DataElement deTemperature = dop.DataElements[new Key("Double", dop.OperationID, 0, nGroupID, otm.GetDataElementType("Temperature").DataElementID).EncodedKey];
                // Temperature is validated only while its predicate holds this selection; the
                // tests show that a predicate of Cool skips validation.
                deTemperature.Predicate.Value = "Heat";
                deTemperature.AssociatedUOM.SelectedListItem = "C";
                // With the unit set to C, 120 passes and 350 gives one error, because 300 is the
                // upper bound the tests expect.
                foreach (string sValue in new[] { "120", "350" })
                {
                    deTemperature.Value = sValue;
                    deTemperature.ValidateValue();
                    Console.WriteLine("Validate " + deTemperature.Name + " = " + sValue + " " + deTemperature.AssociatedUOM.SelectedListItem + ": " + deTemperature.ErrorMessages_Count() + " error(s)");
                    foreach (DataElementError dee in deTemperature.ErrorMessages_Messages())
                    {
                        Console.WriteLine("  " + dee.Message.Trim());
                    }
                }
                // A valid value is restored, so the saved copy does not carry the failing 350.
                deTemperature.Value = "120";

                PageManager pm = dop.dyPageManagers["Steps"];
                // Pages are appended through the manager's controller element; with StepPager's
                // page size of 3, each managed element gains three rows per page.
                pm.ManagerElement.PageAppend();
                Console.WriteLine("Page appended on " + pm.ManagerElement.Name + ": " + pm.PageCount + " page(s), " + pm.ManagedElements[0].Name + " has " + pm.ManagedElements[0].Count + " rows");

                DataElement deSolvent = dop.DataElements[new Key("String", dop.OperationID, 0, nGroupID, otm.GetDataElementType("Solvent").DataElementID).EncodedKey];
                Console.WriteLine("List " + deSolvent.InternalListName + ": " + string.Join(", ", otm.GetDisplayList(project, deSolvent.InternalListName)));

                dop.Serialize(sSaved);
                DataOperation dopLoaded = DataOperation.Deserialize(sSaved);
                // The loaded copy is indexed with the original element's key, so the packed key
                // has to survive the round trip through the file.
                Console.WriteLine("Saved and loaded: " + dopLoaded.Name + " with " + dopLoaded.DataElements.Count + " elements, " + dopLoaded.DataElements[deTemperature.Key.EncodedKey]);

                dopLoaded.Report();
                return 0;
            }
            finally
            {
                File.Delete(project.FullPathLanguageDatabase);
                File.Delete(sSaved);
            }
        }

        private static void WriteLanguageDatabase(string sPath)
        {
            using (var connection = new SqliteConnection("Data Source=" + sPath))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Both statements run in one ExecuteNonQuery call; the table is the one static
                    // lists are read from, and it gets three Solvents rows.
                    command.CommandText = "CREATE TABLE TblStaticListLibrary (ListName TEXT, Key TEXT, DisplayName TEXT, Value TEXT);"
                        + "INSERT INTO TblStaticListLibrary VALUES ('Solvents', '1', 'Water', 'H2O'), ('Solvents', '2', 'Ethanol', 'EtOH'), ('Solvents', '3', 'Toluene', 'C7H8')";
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
