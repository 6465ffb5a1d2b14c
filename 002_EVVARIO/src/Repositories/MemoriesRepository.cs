using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Resources;
using Google.Protobuf;
using SQLite;
using MITEVEX.Utility.Core;
using mitevex.j1grpc;
using static EVVARIO.Functions.Constants;

namespace EVVARIO.Repositories
{
    /// <summary>
    /// Each public method is a thin wrapper over the shared connection, and each is async except
    /// DeleteSamplesForChemist.
    /// </summary>
    public class MemoriesRepository : IMemoriesRepository
    {
        /// <summary>
        /// Opened once in the constructor after the backup and decryption checks, so those checks
        /// always see the files before this connection touches them.
        /// </summary>
        private readonly SQLiteAsyncConnection _connection;

        /// <summary>
        /// Source of DataBasePwd; it is set first in the constructor because both helper steps read
        /// the key before the connection exists.
        /// </summary>
        private ulong _keySeed;

        /// <summary>
        /// Any exception in the steps below is caught and thrown again, so a failed migration makes
        /// construction fail and no repository is returned.
        /// </summary>
        public MemoriesRepository(ISave fileMng)
        {
            _keySeed = 0UL;
            try
            {
                Logger.I(Res.Common_Entering + fileMng);
                var path = fileMng.DatabasePath;
               
                if (!Directory.Exists(path))
                {
                    var info = Directory.CreateDirectory(path);
                }

                // DataBase is the older file that BackUpDataBaseCrypt reads, while dbPath is the
                // file the connection opens.
                var DataBase = Path.Combine(path,DB_FILE_BAK);
                var dbPath = Path.Combine(path, DB_FILE);

                // Data Base Backup 
                BackUpDataBaseCrypt(DataBase, dbPath);
                // Data Base Decryption
                DeCrypDataBase(dbPath);

                // The same key builder is used here and in DeCrypDataBase, so the checked file and
                // the opened file use one key.
                _connection = new SQLiteAsyncConnection(ConnStringWithKey(dbPath));


                //table create
                if (!File.Exists(dbPath))
                {
                    // The script is split on semicolons and empty pieces are dropped, so "A;B;"
                    // runs two statements; a semicolon inside a literal in the script would also
                    // split it.
                    foreach (var query in Res.dbCreateSql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Table Created =" + n);
                    }
                    // Runs once, only when the file was found missing, right after the create
                    // statements.
                    _connection.GetConnection().Execute(Res.dbSample8DeleteSql);
                }


                // db version
                var version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I("User Version = " + version);

                // add InsideDimension column
                if (version < 1)
                {
                    // Each step runs only below its threshold and then reads user_version again,
                    // so the next check sees the value the script left; a database already at
                    // version 3 skips straight to the version 4 step.
                    foreach (var query in Res.dbInsideDimensionAddColumnV1Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }
               
                // add Software Version column
                if (version < 2)
                {
                    foreach (var query in Res.dbSoftVersionAddColumnV2Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }

                // add NeutralType column
                if (version < 3)
                {
                    foreach (var query in Res.dbNeutralTypeAddColumnV3Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }

                // add Correction column
                if (version < 4)
                {
                    foreach (var query in Res.dbCorrectionAddColumnV4Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }

                // change UV correction structure column
                if (version < 6)
                {
                    // No step has threshold 5, so a database at version 4 goes from the version 4
                    // script directly to this one.
                    foreach (var query in Res.dbChangeCorrectionAddColumnV6Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }

                // Insert customer type / Dimension in Sample8 table
                if (version < 7)
                {
                    foreach (var query in Res.dbCustomerDimensionAddColumnV7Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);
                }

                // Alter signed table
                // "Insert 'analyses' column (protobuf array of J1AnalysisElementList) in Customer table."
                if (version < 8)
                {
                    foreach (var query in Res.dbAlterColumnV8Sql.Split(";".ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        var n = _connection.GetConnection().Execute(query);
                        Logger.D("Alter TABLE =" + n);
                    }

                    version = _connection.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I("User Version = " + version);


                    // "Convert measure list into J1AnalysisElementList object in Customer table(internal ETL process)."
                    {
                        // Only customers whose Family is J1 are read, with the synchronous
                        // connection, before any async use.
                        List<TabCustomer> customerList = _connection.GetConnection().Table<TabCustomer>()
                            .Where(x => x.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.J1).ToList();

                        Logger.I($"Founded {customerList?.Count} memory to migrate measures to J1AnalysesList.");
                        foreach (TabCustomer customer in customerList)
                        {
                            // A fresh list is built per customer, so elements never carry over
                            // between customers.
                            var V8AnalysesList = new AnalysisDataElements();
                            // Customers with a null or empty AnalysesList are left untouched and
                            // are not rewritten.
                            if (customer.AnalysesList != null && customer.AnalysesList.Length > 0)
                            {
                                for (int i = 0; i < customer.AnalysesList.Length; i++)
                                {
                                    // Each stored value is cast to int and then to MeasureType,
                                    // keeping order; a list of three values gives three elements
                                    // with Ids in the same order.
                                    V8AnalysesList.List.Add(
                                        new AnalysisDataElement()
                                            { Id = (MeasureType)(int)customer.AnalysesList[i] });
                                }

                                // The old list is cleared before saving so the row keeps only the
                                // serialized form.
                                customer.AnalysesList = null;

                                // The element list is stored as protobuf bytes from ToByteArray.
                                customer.J1AnalysisElementListRaw = V8AnalysesList.ToByteArray();
                                // InsertOrReplace writes the whole row by primary key, replacing
                                // the existing customer.
                                int result_v8 = _connection.GetConnection().InsertOrReplace(customer);
                                Logger.I($"Migrated Customer Name={customer.Name}, Result={result_v8}");
                            }
                        }
                    }
                }

                Logger.I($"Exiting V=" + version);
            }
            catch (Exception ex)
            {
                Logger.E(ex, Res.Common_ExceptionG);
                throw ex;
            }
        }

        /// <summary>
        /// Dates are stored as ticks, and the key comes from DataBasePwd on every call.
        /// </summary>
        private SQLiteConnectionString ConnStringWithKey(string dbPath) =>
            new SQLiteConnectionString(dbPath, storeDateTimeAsTicks: true, key: DataBasePwd);

        /// <summary>
        /// Worked out again on each read through the Log extension on _keySeed, not cached.
        /// </summary>
        private string DataBasePwd => _keySeed.Log();

        /// <summary>
        /// Runs the queries in the list against curPath only when the keyed file is absent and
        /// curPath exists, then renames curPath so the step does not run again.
        /// </summary>
        private void BackUpDataBaseCrypt(string curPath,string encryptPath)
        {
            // The rename target is the older file's path with a different extension.
            string backupPath = Path.ChangeExtension(curPath, Res.backup_file_ext());
            try
            {
                // An existing keyed file means the step has already run, so nothing is done.
                if (File.Exists(encryptPath)) { 
                    return;
                }

                if (!File.Exists(curPath))   {
                    return;
                }

                // useNum counts queries for the messages, starting at 1 for the first query.
                int useNum = 0;
                // The first query embeds the keyed file path and the key between fixed strings;
                // the three queries must run in this order.
                var sqlQuery = new List<string>
                {
                    Res.Backup_Attach_Start_String() + encryptPath + Res.Backup_Attach_Middle_String() + DataBasePwd + Res.Backup_Attach_End_String(),
                    Res.Backup_Attach_Select_String(),
                    Res.Backup_Attach_Detach_String()
                };
                // Opens the older file with no key, with dates stored as ticks.
                using (SQLiteConnection conn = new SQLiteConnection(curPath,true))
                {
                    foreach (var query in sqlQuery)
                    {
                        // A failing query is caught here, so the remaining queries still run.
                        try
                        {
                            Logger.I(Res.Backup_Base_String() + (++useNum) + Res.BackUp_Search_String() + sqlQuery.Count + Res.BackUp_Execute_String());
                            conn.Execute(query);
                            Logger.I(Res.Backup_Base_String() + useNum + Res.BackUp_Search_String() + sqlQuery.Count +  Res.BackUp_Success_String());

                        }
                        catch (SQLiteException ex)
                        {
                            Logger.E(null,Res.Backup_Base_String() + useNum + Res.BackUp_Search_String() + sqlQuery.Count + Res.BackUp_Fail_String(), ex?.Result);
                        }
                    }
                }
                Logger.I(Res.BackUp_Success_String(),Res.BackUp_TAG());
                // The move happens even when a query above failed, and it is skipped when a file
                // already sits at the backup path, so an existing backup is never overwritten.
                if (!File.Exists(backupPath))   {
                    File.Move(curPath, backupPath); 
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including the move, is handled here and not rethrown, so the
                // constructor goes on.
                Logger.E(ex, Res.BackUp_BackUp_String());
            }
        }

        /// <summary>
        /// Opens the keyed file and reads user_version to prove the key fits; if SQLite reports
        /// NonDBFile it copies the file aside and runs recovery queries on it.
        /// </summary>
        private void DeCrypDataBase(string encryptPath)
        {
            try
            {
                // A missing file means nothing to check, as on a first run.
                if (!File.Exists(encryptPath)) return;

                // Reading user_version forces SQLite to read the file, which is where a wrong key
                // or an unkeyed file shows up.
                using var conn = new SQLiteConnection(ConnStringWithKey(encryptPath));
                {
                    var userVersion = conn.ExecuteScalar<int>("PRAGMA user_version");
                    Logger.I(Res.DeCrypDataBase_String() + userVersion, Res.Version_TAG());
                }
            }
            catch (SQLiteException ex)
            {
                // Only NonDBFile starts recovery; other SQLite errors fall to the else branch.
                if (ex.Result == SQLite3.Result.NonDBFile)
                {
                    try
                    {
                        // The copy is made once; a later failure keeps the first copy rather than
                        // overwriting it.
                        string backupPath = Path.ChangeExtension(encryptPath, Res.backup_not_encrypt_Sql());
                        if (!File.Exists(backupPath)) {
                            File.Copy(encryptPath, backupPath);
                        }

                        int useNum = 0;
                        // The first query embeds the key between fixed strings, and the second
                        // runs after it on the same connection.
                        var sqlQuery = new List<string>
                        {
                            Res.Recover_File_Name() + DataBasePwd + Res.Recover_File_Ext(),
                            Res.SELECT_COUNT_FROM_Logs_sql()
                        };


                        // Opened without a key, because the file did not open with one.
                        using (SQLiteConnection conn = new SQLiteConnection(encryptPath,true))
                        {
                            foreach (var query in sqlQuery)
                            {
                                try
                                {
                                    Logger.I(Res.Recover_Base_String() + (++useNum) + Res.BackUp_Search_String() + sqlQuery.Count + Res.BackUp_Execute_String());
                                    conn.Execute(query);
                                    Logger.I(Res.Recover_Base_String() + useNum + Res.BackUp_Search_String() + sqlQuery.Count + Res.Recover_String());
                                }
                                catch (SQLiteException ex2)
                                {
                                    // Per-query failures are caught, so the second query still
                                    // runs after the first fails.
                                    Logger.E(null,Res.Recover_Base_String() + useNum + Res.BackUp_Search_String() + sqlQuery.Count + Res.Recover_FAIL_String() , ex2?.Result);
                                }
                            }
                        }
                        Logger.I(Res.Recover_Success_String(), Res.Recover_TAG());
                    }
                    catch (Exception ex2)
                    {
                        Logger.E(ex2, Res.Recover_Fail_String());
                    }
                }
                else
                {
                    Logger.E(ex, Res.DB_Error_String());
                }
            }
            catch (Exception ex)
            {
                Logger.E(ex, Res.DB_Error_String());
            }
        }

        /// <summary>
        /// Deletes by the entity's primary key; the sample overload below works the same way.
        /// </summary>
        public Task Delete(TabCustomer memory) => _connection.DeleteAsync(memory);

        public Task Delete(TabSample sample) => _connection.DeleteAsync(sample);

        public Task<List<TabCustomer>> GetAll() =>
            _connection.Table<TabCustomer>().ToListAsync();


        /// <summary>
        /// Returns null when no customer has that Id.
        /// </summary>
        public Task<TabCustomer> GetMemory(uint memoryId) => _connection
            .Table<TabCustomer>()
            .FirstOrDefaultAsync(x => x.Id == memoryId);

        /// <summary>
        /// The filter compares MemoryId with the nullable slotId.
        /// </summary>
        public Task<List<TabSample>> GetSamplesBySlot(uint? slotId) => _connection.Table<TabSample>()
            .Where(x => x.MemoryId == slotId)
            .ToListAsync();

        public Task<List<TabSample>> GetSamplesByIntervento(uint? interventoId) => _connection.Table<TabSample>()
            .Where(x => x.InterventoId == interventoId)
            .ToListAsync();        

        /// <summary>
        /// Insert-or-replace by primary key, so one call both adds new rows and updates existing
        /// ones; the other Save overloads behave the same.
        /// </summary>
        public Task Save(TabCustomer memory) => _connection.InsertOrReplaceAsync(memory);

        public Task Save(TabSample sample) => _connection.InsertOrReplaceAsync(sample);


        public Task Save(TabSito sito) => _connection.InsertOrReplaceAsync(sito);

        public Task Delete(TabSito sito) => _connection.DeleteAsync(sito);

        /// <summary>
        /// memory must not be null, because its Id is read to build the filter.
        /// </summary>
        public Task<List<TabSito>> GetSitesFor(TabCustomer memory)
            => _connection.Table<TabSito>()
                .Where(x => x.Customer == memory.Id)
                .ToListAsync();

        public Task Save(TabIntervento inter) => _connection.InsertOrReplaceAsync(inter);

        public Task Delete(TabIntervento inter) => _connection.DeleteAsync(inter);

        /// <summary>
        /// site must not be null, because its Id is read to build the filter.
        /// </summary>
        public Task<List<TabIntervento>> GetInterventiFor(TabSito site)
            => _connection.Table<TabIntervento>()
                .Where(x => x.Site == site.Id)
                .ToListAsync();

        /// <summary>
        /// Cancella i campioni della memoria di chimica
        /// </summary>
        /// <param name="memorySlotId">Memory ID</param>
        public void DeleteSamplesForChemist(uint? memorySlotId)
        {
            // With no id nothing is deleted and the error branch at the end runs instead.
            if (memorySlotId is not null)
            {
                string sql =
                    @"DELETE FROM sample8 WHERE MemId = ?";
                // Runs on the synchronous connection under the async one, blocks the caller and
                // returns the number of deleted rows; the id is bound as a parameter to the
                // placeholder.
                int deleted = _connection.GetConnection().Execute(
                    sql, memorySlotId.Value);
                Logger.I(
                    $@"{deleted} chemist samples have been deleted {deleted}",
                    @"deleted number");
                return;
            }

            Logger.E($@"memorySlotId is null {memorySlotId} when deleting chemist samples");
        }
    }
}
