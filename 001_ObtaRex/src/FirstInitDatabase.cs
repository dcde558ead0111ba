using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace ObtaRex
{
    /// <summary>
    /// Creating an instance is what prepares both database levels, because the constructor runs all
    /// creation and migration before returning.
    /// </summary>
    public class FirstInitDatabase
    {
        /// <summary>
        /// Shared connection used only by the create-and-seed path. The constructor points it first
        /// at Maindb.sqlite3 and then, if needed, at Default.sqlite3, and OpenConnection,
        /// CloseConnection, InitFirstMain and InitFirstDefault act on whichever file it targets at
        /// the time. It stays null when both files already exist, because neither create branch
        /// runs.
        /// </summary>
        public SQLiteConnection myConnection;
        /// <summary>
        /// Main is handled before the company file because creating Main seeds the Company row
        /// whose DbName is Default, and UpdateCompanyDb finds company files by reading that table
        /// through GetDbNames.
        /// </summary>
        public FirstInitDatabase()
        {
            // BaseDirectory is the folder the application was loaded from, so the database paths
            // follow the install location rather than the current working directory.
            string baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            // The verbatim string keeps the backslash literal, so the result is the base folder
            // followed by Databases\Maindb.sqlite3.
            string dbMainName = Path.Combine(baseDirectory, $@"Databases\Maindb.sqlite3");
            string dbDefaultName = Path.Combine(baseDirectory, $@"Databases\Default.sqlite3");

            // A missing Main file gets the full current schema from InitFirstMain, so UpdateMainDb
            // is skipped on this branch: the table, column and settings rows it would add are
            // already part of that schema.
            if (!File.Exists(dbMainName))
            {
                // CreateFile only makes an empty database file; the tables come from InitFirstMain
                // on the connection opened next.
                SQLiteConnection.CreateFile(dbMainName);
                myConnection = new SQLiteConnection("Data Source=" + dbMainName);
                // InitFirstMain runs its commands on myConnection without opening it, so the
                // connection must be opened first.
                OpenConnection();
                InitFirstMain();
                // The Main connection is closed before myConnection is reassigned to the company
                // file below.
                CloseConnection();
            }
            else
            {
                // An existing Main file is migrated in place through a separate connection, and
                // myConnection is not assigned on this branch.
                UpdateMainDb();
            }

            // Default.sqlite3 is the company file named by the seeded Company row whose DbName is
            // Default.
            if (!File.Exists(dbDefaultName))
            {
                SQLiteConnection.CreateFile(dbDefaultName);
                // myConnection is repointed at the company file, replacing the Main connection
                // that was already closed above.
                myConnection = new SQLiteConnection("Data Source=" + dbDefaultName);
                OpenConnection();
                // InitFirstDefault creates the full current company schema, including every column
                // that UpdateCompanyDb would otherwise add.
                InitFirstDefault();
                CloseConnection();
            }
            else
            {
                // The per-company migration runs only when Default.sqlite3 already existed at
                // startup. It then visits every company file listed in Maindb, Default included.
                UpdateCompanyDb();
            }
        }

        /// <summary>
        /// Opens only when the state is not Open, so callers need not track state; an ADO.NET
        /// connection throws if Open is called while it is already open. myConnection must have
        /// been assigned by one of the constructor's create branches.
        /// </summary>
        public void OpenConnection()
        {
            if (myConnection.State != ConnectionState.Open)
            {
                myConnection.Open();
            }
        }

        /// <summary>
        /// Skips the call only when the state is already Closed; any other state, such as Open or
        /// Broken, leads to Close.
        /// </summary>
        public void CloseConnection()
        {
            if (myConnection.State != ConnectionState.Closed)
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Static, so it can be used without an instance. It opens Maindb.sqlite3 on a private
        /// connection and returns the DbName of every Company row, in the order SQLite yields them,
        /// since the query has no ORDER BY. An empty Company table gives an empty list, and a
        /// missing Company table makes ExecuteReader throw.
        /// </summary>
        public static List<string> GetDbNames()
        {
            List<string> items = new List<string>();
            var dbMainName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, $@"Databases\Maindb.sqlite3");
            // The using block disposes the connection even when the query throws.
            using (SQLiteConnection myConn = new SQLiteConnection("Data Source=" + dbMainName))
            {
                myConn.Open();
                using (SQLiteCommand myComm = myConn.CreateCommand())
                {
                    //#1
                    myComm.CommandText = "SELECT DbName FROM Company";
                    myComm.CommandType = CommandType.Text;
                    SQLiteDataReader DRead = myComm.ExecuteReader();
                    while (DRead.Read())
                    {
                        // Each DbName is read by column name and converted to a string, one list
                        // entry per Company row. Duplicate names therefore appear more than once.
                        items.Add(System.Convert.ToString(DRead["DbName"]));
                    }
                }
                myConn.Close();
            }
            return items;
        }

        /// <summary>
        /// Brings every company database up to the current schema. For each name from GetDbNames it
        /// opens Databases\{name}.sqlite3 and applies numbered steps, each adding a seed row or a
        /// column only when it is absent, so a file that is already current is left unchanged.
        /// Every step checks its own target, so a file several versions behind gets each missing
        /// piece in one pass. All steps for one file share a single command object, created anew
        /// for each file.
        /// </summary>
        public void UpdateCompanyDb()
        {
            var dbNames = GetDbNames();
            var baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            foreach (var dbName in dbNames)
            {
                // Example: a DbName of Default resolves to the base folder plus
                // Databases\Default.sqlite3, the same file the constructor creates.
                var dbDefaultName = Path.Combine(baseDirectory, $@"Databases\{dbName}.sqlite3");
                using (SQLiteConnection myConn = new SQLiteConnection("Data Source=" + dbDefaultName))
                {
                    myConn.Open();
                    using (SQLiteCommand myComm = myConn.CreateCommand())
                    {
                        //#1 StatusInvoice
                        myComm.CommandText = "INSERT INTO StatusInvoice (ID,StatusName) " +
                            "SELECT @ID,@StatusName " +
                            "WHERE NOT EXISTS (SELECT 1 FROM StatusInvoice WHERE ID = 3) ";
                        // The NOT EXISTS test has ID 3 written into the SQL, while the inserted ID
                        // comes from this parameter, so the two must stay equal. If they differed,
                        // the second run would insert the same parameter ID again and fail on the
                        // primary key.
                        myComm.Parameters.AddWithValue("@ID", 3);
                        // Parameters added here remain in myComm.Parameters for the rest of this
                        // file's steps, because the collection is never cleared on this command.
                        myComm.Parameters.AddWithValue("@StatusName", "ارسال نشده");
                        myComm.ExecuteNonQuery();

                        //#2 Setting
                        myComm.CommandText = " CREATE TABLE IF NOT EXISTS Setting (ID INTEGER NOT NULL,Key TEXT,Value TEXT,PRIMARY KEY(\"ID\")); ";
                        // CREATE TABLE IF NOT EXISTS does nothing for files that already have
                        // Setting. The three inserts below then add IDs 1 to 3 only where they are
                        // missing.
                        myComm.ExecuteNonQuery();
                        // For missing rows this inserts the values 1, 2 and 3 for IDs 1, 2 and 3,
                        // while InitFirstDefault seeds a new file with 1 for all three. Rows that
                        // already exist keep their current value.
                        myComm.CommandText = "INSERT INTO Setting (ID,Key,Value) " +
                            "SELECT 1,'invoice_radif_start','1' " +
                            "WHERE NOT EXISTS (SELECT 1 FROM Setting WHERE ID = 1) ";
                        myComm.ExecuteNonQuery();
                        myComm.CommandText = "INSERT INTO Setting (ID,Key,Value) " +
                           "SELECT 2,'invoice_Kind','2' " +
                           "WHERE NOT EXISTS (SELECT 1 FROM Setting WHERE ID = 2) ";
                        myComm.ExecuteNonQuery();
                        myComm.CommandText = "INSERT INTO Setting (ID,Key,Value) " +
                           "SELECT 3,'invoice_Olgoo','3' " +
                           "WHERE NOT EXISTS (SELECT 1 FROM Setting WHERE ID = 3) ";
                        myComm.ExecuteNonQuery();

                        //#3 SabtGharardadId,StatusTaxSite
                        myComm.CommandText = "PRAGMA table_info(Invoice)";
                        SQLiteDataReader drInvoice = myComm.ExecuteReader();
                        // Two flags because one scan checks two independent columns. Each column
                        // is added on its own, so a file with SabtGharardadId but without
                        // StatusTaxSite gets only StatusTaxSite.
                        bool found = false;
                        bool found2 = false;
                        while (drInvoice.Read())
                        {
                            string columnName = drInvoice.GetString(1);
                            // Case is ignored to match SQLite, which treats column names
                            // case-insensitively. An existing column spelled in another case is
                            // still recognised, so no ALTER is attempted that SQLite would reject
                            // as a duplicate.
                            if (columnName.Equals("SabtGharardadId", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found = true;
                            }
                            if (columnName.Equals("StatusTaxSite", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found2 = true;
                            }
                        }
                        // The reader is closed before myComm gets new text and runs again; the
                        // ALTER statements below reuse the same command.
                        drInvoice.Close();
                        if (!found)
                        {
                            // ADD COLUMN leaves existing rows NULL in the new column, and these
                            // two text columns get no default or backfill.
                            myComm.CommandText = "ALTER TABLE Invoice ADD COLUMN SabtGharardadId TEXT";
                            myComm.ExecuteNonQuery();
                        }
                        if (!found2)
                        {
                            myComm.CommandText = "ALTER TABLE Invoice ADD COLUMN StatusTaxSite TEXT";
                            myComm.ExecuteNonQuery();
                        }

                        //#4 DiffBuySellArz
                        myComm.CommandText = "PRAGMA table_info(InvoiceDetail)";
                        // Every step runs its own table_info scan, so steps do not depend on
                        // another step's flags and can be read or changed one at a time.
                        SQLiteDataReader drDetail = myComm.ExecuteReader();
                        bool foundDetail = false;
                        while (drDetail.Read())
                        {
                            string columnNameDetail = drDetail.GetString(1);
                            if (columnNameDetail.Equals("DiffBuySellArz", System.StringComparison.OrdinalIgnoreCase))
                            {
                                foundDetail = true;
                                // break stops the scan at the first match; the scans without a
                                // break reach the same flag value after reading the remaining
                                // rows.
                                break;
                            }
                        }
                        drDetail.Close();
                        // The backfill sits inside the same branch as the ALTER, so it runs only
                        // once, when the column is first created, and never on later runs.
                        if (!foundDetail)
                        {
                            //DiffBuySellArz
                            myComm.CommandText = "ALTER TABLE InvoiceDetail ADD COLUMN DiffBuySellArz REAL";
                            myComm.ExecuteNonQuery();

                            // ifnull(x,0) = 0 matches both NULL and zero. Right after the ALTER
                            // every existing row is NULL, so a detail row with NULL becomes 0 and
                            // no detail row is left NULL in this column.
                            myComm.CommandText = "Update InvoiceDetail SET DiffBuySellArz = 0 WHERE ifnull(DiffBuySellArz,0) = 0";
                            myComm.ExecuteNonQuery();
                        }

                        //#5 AyarTala
                        myComm.CommandText = "PRAGMA table_info(InvoiceDetail)";
                        // Same scan-then-add pattern as the previous step, again on InvoiceDetail,
                        // checking for AyarTala.
                        SQLiteDataReader drDetail2 = myComm.ExecuteReader();
                        bool foundDetail2 = false;
                        while (drDetail2.Read())
                        {
                            string columnNameDetail = drDetail2.GetString(1);
                            if (columnNameDetail.Equals("AyarTala", System.StringComparison.OrdinalIgnoreCase))
                            {
                                foundDetail2 = true;
                                break;
                            }
                        }
                        drDetail2.Close();
                        if (!foundDetail2)
                        {
                            myComm.CommandText = "ALTER TABLE InvoiceDetail ADD COLUMN AyarTala REAL";
                            myComm.ExecuteNonQuery();

                            // Existing detail rows get 0 here, for example NULL becomes 0. Rows
                            // inserted later hold whatever the application writes.
                            myComm.CommandText = "Update InvoiceDetail SET AyarTala = 0 WHERE ifnull(AyarTala,0) = 0";
                            myComm.ExecuteNonQuery();
                        }

                        //#6 Barcode
                        myComm.CommandText = "PRAGMA table_info(Kala)";
                        // Kala gains a nullable Barcode text column, and no backfill follows, so
                        // existing products keep NULL.
                        SQLiteDataReader dr_kala = myComm.ExecuteReader();
                        bool found_kala = false;
                        while (dr_kala.Read())
                        {
                            string columnName = dr_kala.GetString(1);
                            if (columnName.Equals("Barcode", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_kala = true;
                                break;
                            }
                        }
                        dr_kala.Close();
                        if (!found_kala)
                        {
                            myComm.CommandText = "ALTER TABLE Kala ADD COLUMN Barcode TEXT";
                            myComm.ExecuteNonQuery();
                        }

                        //#7 CodeGomrokEzharForooshande,MakhazMaliatArz
                        myComm.CommandText = "PRAGMA table_info(Invoice)";
                        // Step 7 checks two tables separately: Invoice for
                        // CodeGomrokEzharForooshande here, and InvoiceDetail for MakhazMaliatArz
                        // below. Either column can be added without the other.
                        SQLiteDataReader dr_p1 = myComm.ExecuteReader();
                        bool found_p1 = false;
                        while (dr_p1.Read())
                        {
                            string columnName = dr_p1.GetString(1);
                            if (columnName.Equals("CodeGomrokEzharForooshande", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_p1 = true;
                            }
                        }
                        dr_p1.Close();
                        if (!found_p1)
                        {
                            myComm.CommandText = "ALTER TABLE Invoice ADD COLUMN CodeGomrokEzharForooshande TEXT";
                            myComm.ExecuteNonQuery();
                        }

                        myComm.CommandText = "PRAGMA table_info(InvoiceDetail)";
                        // Second half of step 7, scanning InvoiceDetail for MakhazMaliatArz.
                        SQLiteDataReader dr_p3 = myComm.ExecuteReader();
                        bool found_p3 = false;
                        while (dr_p3.Read())
                        {
                            string columnName = dr_p3.GetString(1);
                            if (columnName.Equals("MakhazMaliatArz", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_p3 = true;
                                break;
                            }
                        }
                        dr_p3.Close();
                        if (!found_p3)
                        {
                            //MakhazMaliatArz
                            myComm.CommandText = "ALTER TABLE InvoiceDetail ADD COLUMN MakhazMaliatArz REAL";
                            myComm.ExecuteNonQuery();

                            // As with DiffBuySellArz, existing detail rows with NULL or 0 end up
                            // holding 0.
                            myComm.CommandText = "Update InvoiceDetail SET MakhazMaliatArz = 0 WHERE ifnull(MakhazMaliatArz,0) = 0";
                            myComm.ExecuteNonQuery();
                        }

                        //#8 Baarnameh
                        myComm.CommandText = "INSERT INTO OlgooInvoice (ID, IDKind, Code, OlgooName ) " +
                            "SELECT @ID,@IDKind,@Code,@OlgooName  " +
                            "WHERE NOT EXISTS (SELECT 1 FROM OlgooInvoice WHERE ID = 10) ";
                        // Adds OlgooInvoice row 10 with IDKind 1 and Code 8 when it is missing.
                        // These are the same values InitFirstDefault seeds into a new file, so new
                        // and migrated files share the row.
                        myComm.Parameters.AddWithValue("@ID", 10);
                        myComm.Parameters.AddWithValue("@IDKind", 1);
                        myComm.Parameters.AddWithValue("@Code", 8);
                        myComm.Parameters.AddWithValue("@OlgooName", "بارنامه");
                        myComm.ExecuteNonQuery();

                        //#9 ShomareBarname,ShomareBarnameMarja,KeshvarMabda, ShahrMabda, KeshvarMaghsad, ShahrMaghsad, CodeMeliFrestande,
                        //CodeMeliGirande, NoeBarname, ShomareNavgan, CodeMeliRanande, KalaBarname
                        myComm.CommandText = "PRAGMA table_info(Invoice)";
                        // One column, ShomareBarname, stands for the whole group of twelve. If it
                        // is missing, all twelve columns are added in one batch; if it exists,
                        // none are.
                        SQLiteDataReader dr_p2 = myComm.ExecuteReader();
                        bool found_p2 = false;
                        while (dr_p2.Read())
                        {
                            string columnName = dr_p2.GetString(1);
                            if (columnName.Equals("ShomareBarname", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_p2 = true;
                                break;
                            }
                        }
                        dr_p2.Close();
                        if (!found_p2)
                        {
                            // Each ALTER ends with a semicolon, so the concatenated text is a
                            // batch of statements that a single ExecuteNonQuery runs in order.
                            myComm.CommandText = "ALTER TABLE Invoice ADD COLUMN ShomareBarname TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN ShomareBarnameMarja TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN KeshvarMabda TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN ShahrMabda TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN KeshvarMaghsad TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN ShahrMaghsad TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN CodeMeliFrestande TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN CodeMeliGirande TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN NoeBarname INTEGER ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN ShomareNavgan TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN CodeMeliRanande TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN KalaBarname TEXT ;\n";
                            myComm.ExecuteNonQuery();

                            //NoeBarname
                            myComm.CommandText = "Update Invoice SET NoeBarname = 1 WHERE ifnull(NoeBarname,0) = 0";
                            myComm.ExecuteNonQuery();
                        }


                        //#10 ShomareGharardad
                        myComm.CommandText = "PRAGMA table_info(Customer)";
                        // Customer gains ShomareGharardad as a text column, with no backfill of
                        // existing customers.
                        SQLiteDataReader drCustomer = myComm.ExecuteReader();
                        bool foundCustomer = false;
                        while (drCustomer.Read())
                        {
                            string columnName = drCustomer.GetString(1);
                            if (columnName.Equals("ShomareGharardad", System.StringComparison.OrdinalIgnoreCase))
                            {
                                foundCustomer = true;
                                break;
                            }
                        }
                        drCustomer.Close();
                        if (!foundCustomer)
                        {
                            myComm.CommandText = "ALTER TABLE Customer ADD COLUMN ShomareGharardad TEXT";
                            myComm.ExecuteNonQuery();
                        }

                        //#11 NerkhMaliatSoodOjrat,NerkhPishfarzOjrat
                        myComm.CommandText = "PRAGMA table_info(InvoiceDetail)";
                        // When this column is first added, existing rows are backfilled with 9: a
                        // NULL or 0 value becomes 9.
                        SQLiteDataReader drDetail3 = myComm.ExecuteReader();
                        bool foundDetail3 = false;
                        while (drDetail3.Read())
                        {
                            string columnNameDetail = drDetail3.GetString(1);
                            if (columnNameDetail.Equals("NerkhMaliatSoodOjrat", System.StringComparison.OrdinalIgnoreCase))
                            {
                                foundDetail3 = true;
                                break;
                            }
                        }
                        drDetail3.Close();
                        if (!foundDetail3)
                        {
                            //NerkhMaliatSoodOjrat
                            myComm.CommandText = "ALTER TABLE InvoiceDetail ADD COLUMN NerkhMaliatSoodOjrat REAL";
                            myComm.ExecuteNonQuery();

                            myComm.CommandText = "Update InvoiceDetail SET NerkhMaliatSoodOjrat = 9 WHERE ifnull(NerkhMaliatSoodOjrat,0) = 0";
                            myComm.ExecuteNonQuery();
                        }

                        myComm.CommandText = "PRAGMA table_info(Kala)";
                        // The second column of step 11 belongs to Kala and is added as TEXT, the
                        // same type InitFirstDefault gives NerkhPishfarzOjrat in a new file.
                        SQLiteDataReader dr_kala1 = myComm.ExecuteReader();
                        bool found_kala1 = false;
                        while (dr_kala1.Read())
                        {
                            string columnName = dr_kala1.GetString(1);
                            if (columnName.Equals("NerkhPishfarzOjrat", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_kala1 = true;
                            }
                        }
                        dr_kala1.Close();
                        if (!found_kala1)
                        {
                            //NerkhPishfarzOjrat
                            myComm.CommandText = "ALTER TABLE Kala ADD COLUMN NerkhPishfarzOjrat TEXT";
                            myComm.ExecuteNonQuery();
                        }

                        //12
                        myComm.CommandText = "PRAGMA table_info(Invoice)";
                        // Note1 is the marker for a group of three columns: RuleOfSend, Note1 and
                        // Note2 are added together when Note1 is absent.
                        SQLiteDataReader dr_p4 = myComm.ExecuteReader();
                        bool found_p4 = false;
                        while (dr_p4.Read())
                        {
                            string columnName = dr_p4.GetString(1);
                            if (columnName.Equals("Note1", System.StringComparison.OrdinalIgnoreCase))
                            {
                                found_p4 = true;
                            }
                        }
                        dr_p4.Close();
                        if (!found_p4)
                        {
                            // The three ALTER statements are joined into one batch, as in step 9,
                            // and run by a single ExecuteNonQuery.
                            myComm.CommandText = "ALTER TABLE Invoice ADD COLUMN RuleOfSend INTEGER ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN Note1 TEXT ;\n";
                            myComm.CommandText += "ALTER TABLE Invoice ADD COLUMN Note2 TEXT ;\n";
                            myComm.ExecuteNonQuery();

                            //RuleOfSend
                            myComm.CommandText = "Update Invoice SET RuleOfSend = 0 WHERE ifnull(RuleOfSend,0) = 0";
                            // Existing invoices get RuleOfSend 0, turning NULL into 0.
                            myComm.ExecuteNonQuery();
                        }
                    }
                    // Closes this company file before the loop moves on to the next DbName.
                    myConn.Close();
                }
            }
        }

        /// <summary>
        /// Migrates an existing Maindb.sqlite3 in place on its own connection. It inserts
        /// ApplicationSetting rows 7 and 8 when missing, adds CodeEghtesadiAzhans to Company when
        /// table_info does not list it, and creates Notification if it is absent. Each step does
        /// nothing on a file that already has what it adds.
        /// </summary>
        public void UpdateMainDb()
        {
            var dbMainName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, $@"Databases\Maindb.sqlite3");
            using (SQLiteConnection myConn = new SQLiteConnection("Data Source=" + dbMainName))
            {
                myConn.Open();
                using (SQLiteCommand myComm = myConn.CreateCommand())
                {
                    //#1 ApplicationSetting
                    myComm.CommandText = "INSERT INTO ApplicationSetting (ID,Key,Value) " +
                        "SELECT @ID,@Key,@Value " +
                        "WHERE NOT EXISTS (SELECT 1 FROM ApplicationSetting WHERE ID = 7) ";
                    // The NOT EXISTS clause uses the literal 7, matching this @ID value. A Main
                    // file created by InitFirstMain already has rows 7 and 8, so there these
                    // inserts add nothing.
                    myComm.Parameters.AddWithValue("@ID", 7);
                    myComm.Parameters.AddWithValue("@Key", "StoreState");
                    // The Value inserted for a missing StoreState row is the same literal
                    // InitFirstMain seeds, so old and new Main files hold the same value.
                    myComm.Parameters.AddWithValue("@Value", "afs1asd2v40xsl2hjgbd");
                    myComm.ExecuteNonQuery();

                    myComm.CommandText = "INSERT INTO ApplicationSetting (ID,Key,Value) " +
                        "SELECT @ID,@Key,@Value " +
                        "WHERE NOT EXISTS (SELECT 1 FROM ApplicationSetting WHERE ID = 8) ";
                    myComm.Parameters.AddWithValue("@ID", 8);
                    myComm.Parameters.AddWithValue("@Key", "Theme");
                    // Main files that do not yet have a Theme row get light.
                    myComm.Parameters.AddWithValue("@Value", "light");
                    myComm.ExecuteNonQuery();

                    //#2
                    myComm.CommandText = "PRAGMA table_info(Company)";
                    // Same table_info scan as in UpdateCompanyDb: column names are read at ordinal
                    // 1 and compared without regard to case.
                    SQLiteDataReader dr = myComm.ExecuteReader();
                    bool found = false;
                    while (dr.Read())
                    {
                        string columnName = dr.GetString(1);
                        if (columnName.Equals("CodeEghtesadiAzhans", System.StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                        }
                    }
                    // The reader must be closed before the same command runs the ALTER below.
                    dr.Close();
                    if (!found)
                    {
                        myComm.CommandText = "ALTER TABLE Company ADD COLUMN CodeEghtesadiAzhans TEXT";
                        myComm.ExecuteNonQuery();
                    }

                    //#3 Notification
                    myComm.CommandText = "CREATE TABLE IF NOT EXISTS Notification (\r\n" +
                        "                    ID INTEGER NOT NULL,\r\n" +
                        "                    Title TEXT,\r\n" +
                        "                    Description TEXT,\r\n" +
                        "                    Created_at TEXT,\r\n" +
                        "                    Expire_at TEXT,\r\n" +
                        "                    IdSystem INTEGER,\r\n" +
                        "                    Read INTEGER,PRIMARY KEY(\"ID\" AUTOINCREMENT)); ";
                    // CREATE TABLE IF NOT EXISTS leaves an existing Notification table untouched,
                    // including any columns that differ from this definition.
                    myComm.ExecuteNonQuery();


                }
                myConn.Close();
            }
        }

        /// <summary>
        /// Builds and seeds the Main schema on myConnection, which the caller must have pointed at
        /// Maindb.sqlite3 and opened. The first command creates User, Status, ApplicationSetting,
        /// Notification and Company, then inserts the single Company row whose DbName is Default.
        /// Later inserts add one User row, Status rows 1 and 0, and ApplicationSetting rows 1 to 8.
        /// </summary>
        public void InitFirstMain()
        {
            string sqlInit = "CREATE TABLE IF NOT EXISTS User (ID INTEGER NOT NULL, UserName TEXT NOT NULL, Password TEXT NOT NULL,PRIMARY KEY(\"ID\" AUTOINCREMENT)); " +
                " CREATE TABLE IF NOT EXISTS Status (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        StatusName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS ApplicationSetting (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        Key TEXT,\r\n" +
                        "                        Value TEXT,PRIMARY KEY(\"ID\")); " +
                        "CREATE TABLE IF NOT EXISTS Notification (\r\n" +
                        "                    ID INTEGER NOT NULL,\r\n" +
                        "                    Title TEXT,\r\n" +
                        "                    Description TEXT,\r\n" +
                        "                    Created_at TEXT,\r\n" +
                        "                    Expire_at TEXT,\r\n" +
                        "                    IdSystem INTEGER,\r\n" +
                       "                    Read INTEGER,PRIMARY KEY(\"ID\" AUTOINCREMENT)); " +
                         "CREATE TABLE IF NOT EXISTS Company (\r\n" +
                        "                    ID INTEGER NOT NULL,\r\n" +
                        "                    CompanyName TEXT,\r\n" +
                        "                    CharName TEXT,\r\n" +
                        "                    BgColor TEXT,\r\n" +
                        "                    CodeEghtesadi TEXT,\r\n" +
                        "                    IdTax TEXT,\r\n" +
                        "                    PvKey TEXT,\r\n" +
                        "                    PubKey TEXT,\r\n" +
                        "                    PubKeyOrg TEXT,\r\n" +
                        "                    PostalCode TEXT,\r\n" +
                        "                    Address TEXT,\r\n" +
                        "                    Tell TEXT,\r\n" +
                        "                    CodeShobe TEXT,\r\n" +
                        "                    SabtGharardadId TEXT,\r\n" +
                        "                    CodeGomrokEzhar TEXT,\r\n" +
                        "                    CodeEghtesadiAzhans TEXT,\r\n" +
                        "                    DbName TEXT,\r\n" +
                        "                    Status INTEGER,FOREIGN KEY(Status) REFERENCES Status(ID),PRIMARY KEY(\"ID\" AUTOINCREMENT)); " +
                        " INSERT INTO Company (CompanyName,CharName,Status,BgColor,DbName) VALUES (@CompanyName,@CharName,@Status,@BgColor,@DbName)";

            // One command carries every CREATE statement plus the Company INSERT at its end. The
            // five parameters are used only by that INSERT.
            SQLiteCommand setupCommand = new SQLiteCommand(sqlInit, myConnection);
            setupCommand.Parameters.AddWithValue("@CompanyName", "شرکت پیشفرض");
            setupCommand.Parameters.AddWithValue("@CharName", "ش");
            setupCommand.Parameters.AddWithValue("@Status", 1);
            setupCommand.Parameters.AddWithValue("@BgColor", "LightSeaGreen");
            // Default is the name GetDbNames later returns for this row and UpdateCompanyDb turns
            // into Databases\Default.sqlite3, the file the constructor creates next.
            setupCommand.Parameters.AddWithValue("@DbName", "Default");

            // The try covers the schema command and every seed insert. An exception stops the work
            // at that point and is discarded by the empty catch, leaving whatever succeeded before
            // it and writing nothing after it.
            try
            {
                setupCommand.ExecuteNonQuery();

                SQLiteCommand setupCommand1 = new SQLiteCommand(" INSERT INTO User (UserName,Password) VALUES (@UserName,@Password) ", myConnection);
                setupCommand1.Parameters.AddWithValue("@UserName", "مدیر سیستم");
                setupCommand1.Parameters.AddWithValue("@Password", "8");
                setupCommand1.ExecuteNonQuery();

                // Status IDs are held as strings. The INTEGER key column stores the numeric text 1
                // and 0 as integers.
                List<Status> statuses = new List<Status>();
                statuses.Add(new Status { ID = "1", StatusName = "فعال" });
                statuses.Add(new Status { ID = "0", StatusName = "غیرفعال" });
                foreach (var item in statuses)
                {
                    // Each row gets its own command and runs without an explicit transaction, so
                    // SQLite commits each INSERT on its own.
                    SQLiteCommand SC = new SQLiteCommand(" INSERT INTO Status (ID,StatusName) VALUES (@ID,@StatusName) ", myConnection);
                    SC.Parameters.AddWithValue("@ID", item.ID);
                    SC.Parameters.AddWithValue("@StatusName", item.StatusName);
                    SC.ExecuteNonQuery();
                }

                // IDs 7 and 8 here match the rows UpdateMainDb inserts when missing, so freshly
                // created and migrated Main files end up with the same ApplicationSetting IDs.
                List<ApplicationSetting> ApplicationSettings = new List<ApplicationSetting>() {
                    new ApplicationSetting {ID="1",Key="maximize_mainwindow",VAlue="true" },
                    new ApplicationSetting {ID="2",Key="tax_baseurl",VAlue="https://tp.tax.gov.ir/req/api/" },
                    new ApplicationSetting {ID="3",Key="tax_apiversion",VAlue="v1" },
                    new ApplicationSetting {ID="4",Key="tax_clienttype",VAlue="self_tsp" },
                    new ApplicationSetting {ID="5",Key="application_run",VAlue="2424" },
                    new ApplicationSetting {ID="6",Key="invoice_radif_start",VAlue="1" },
                    new ApplicationSetting {ID="7",Key="StoreState",VAlue="afs1asd2v40xsl2hjgbd" },
                    new ApplicationSetting {ID="8",Key="Theme",VAlue="light" },
                };
                foreach (var item in ApplicationSettings)
                {
                    // The helper's VAlue property feeds the table's Value column through the
                    // @Value parameter.
                    SQLiteCommand SC = new SQLiteCommand(" INSERT INTO ApplicationSetting (ID,Key,Value) VALUES (@ID,@Key,@Value) ", myConnection);
                    SC.Parameters.AddWithValue("@ID", item.ID);
                    SC.Parameters.AddWithValue("@Key", item.Key);
                    SC.Parameters.AddWithValue("@Value", item.VAlue);
                    SC.ExecuteNonQuery();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds a new company database on myConnection, which must already be open on that file.
        /// One multi-statement command creates the lookup tables, Kala, Customer, Invoice,
        /// InvoiceDetail, InvoicePay and Setting, already containing every column UpdateCompanyDb
        /// can add. The method then seeds the lookup tables and Setting with one command per row.
        /// </summary>
        public void InitFirstDefault()
        {
            string sqlInit = " CREATE TABLE IF NOT EXISTS Vahed (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        VahedName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindKala (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        KindName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS Status (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        StatusName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS Kala (\r\n" +
                        "                            ID INTEGER NOT NULL,\r\n" +
                        "                            Code INTEGER,\r\n" +
                        "                            CharName TEXT,\r\n" +
                        "                            BgColor TEXT,\r\n" +
                        "                            TaxId TEXT,\r\n" +
                        "                            KalaName TEXT,\r\n" +
                        "                            Kind INTEGER,\r\n" +
                        "                            Vahed INTEGER,\r\n" +
                        "                            NerkhArzesh REAL,\r\n" +
                        "                            NerkhVojooh REAL,\r\n" +
                        "                            MozooVojooh TEXT,\r\n" +
                        "                            MozooSaierMaliat TEXT,\r\n" +
                        "                            NerkhSaierMaliat REAL,\r\n" +
                        "                            Status INTEGER,\r\n" +
                        "                            Barcode TEXT,\r\n" +
                        "                            NerkhPishfarzOjrat TEXT,\r\n" +
                        "                            FOREIGN KEY (Vahed) REFERENCES Vahed(ID),\r\n" +
                        "                            FOREIGN KEY (Kind) REFERENCES KindKala(ID),\r\n" +
                        "                            FOREIGN KEY (Status) REFERENCES Status(ID),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindCustomer (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        KindName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS Customer (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        Code INTEGER,\r\n" +
                        "                        CharName TEXT,\r\n" +
                        "                        BgColor TEXT,\r\n" +
                        "                        CustomerName TEXT,\r\n" +
                        "                        Kind INTEGER,\r\n" +
                        "                        NationalCode TEXT,\r\n" +
                        "                        CodeEghtesadi TEXT,\r\n" +
                        "                        CodePosti TEXT,\r\n" +
                        "                        Tell TEXT,\r\n" +
                        "                        Address TEXT,\r\n" +
                        "                        CodeShobe TEXT,\r\n" +
                        "                        PassportId TEXT,\r\n" +
                        "                        ShomareGharardad TEXT,\r\n" +
                        "                        Status INTEGER,\r\n" +
                        "                        FOREIGN KEY (Kind) REFERENCES KindCustomer(ID),FOREIGN KEY(Status) REFERENCES Status(ID),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        KindName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS OlgooInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        IDKind INTEGER NOT NULL,\r\n" +
                        "                        Code INTEGER NOT NULL,\r\n" +
                        "                        OlgooName TEXT,\r\n" +
                        "                        FOREIGN KEY (IDKind) REFERENCES KindInvoice(ID),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS MozooInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        MozooName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindTasvieInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        KindTasvieName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindParvazInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        ParvazName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS StatusInvoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        StatusName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS KindPardakht (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        KindName TEXT,PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS Invoice (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        Radif INTEGER NOT NULL,\r\n" +
                        "                        CustomerCode INTEGER,\r\n" +
                        "                        Code INTEGER,\r\n" +
                        "                        Marja TEXT,\r\n" +
                        "                        SabtGharardadId TEXT,\r\n" +
                        "                        CodeGomrokEzharForooshande TEXT,\r\n" +
                        "                        DateSodoorInvoice TEXT,\r\n" +
                        "                        DateIjadInvoice TEXT,\r\n" +
                        "                        DateSodoorInvoiceMiladi TEXT,\r\n" +
                        "                        DateIjadInvoiceMiladi TEXT,\r\n" +
                        "                        Kind INTEGER,\r\n" +
                        "                        Olgoo INTEGER,\r\n" +
                        "                        Mozoo INTEGER,\r\n" +
                        "                        Tasvie INTEGER,\r\n" +
                        "                        KindParvaz INTEGER,\r\n" +
                        "                        Tax17 REAL,\r\n" +
                        "                        CodeParvaneGomroki TEXT,\r\n" +
                        "                        ShomareGhabz TEXT,\r\n" +
                        "                        SumMabGhablTakhfif REAL,\r\n" +
                        "                        SumTakhfif REAL,\r\n" +
                        "                        SumMabBaadTakhfif REAL,\r\n" +
                        "                        SumMaliat REAL,\r\n" +
                        "                        SumSaierMaliat REAL,\r\n" +
                        "                        SumInvoice REAL,\r\n" +
                        "                        SumNaghd REAL,\r\n" +
                        "                        SumNesie REAL,\r\n" +
                        "                        SumMaliatAzPardakht REAL,\r\n" +
                        "                        KootazhId TEXT,\r\n" +
                        "                        KootazhDate TEXT,\r\n" +
                        "                        SumVaznKhales REAL,\r\n" +
                        "                        SumArzeshRiali REAL,\r\n" +
                        "                        SumArzeshArzi REAL,\r\n" +
                        "                        ShomareBarname TEXT,\r\n" +
                        "                        ShomareBarnameMarja TEXT,\r\n" +
                        "                        KeshvarMabda TEXT,\r\n" +
                        "                        ShahrMabda TEXT,\r\n" +
                        "                        KeshvarMaghsad TEXT,\r\n" +
                        "                        ShahrMaghsad TEXT,\r\n" +
                        "                        CodeMeliFrestande TEXT,\r\n" +
                        "                        CodeMeliGirande TEXT,\r\n" +
                        "                        NoeBarname INTEGER,\r\n" +
                        "                        ShomareNavgan TEXT,\r\n" +
                        "                        CodeMeliRanande TEXT,\r\n" +
                        "                        KalaBarname TEXT,\r\n" +
                        "                        Status INTEGER,\r\n" +
                        "                        TaxId TEXT,\r\n" +
                        "                        RefrenceId TEXT,\r\n" +
                        "                        UId TEXT,\r\n" +
                        "                        StatusTaxSite TEXT,\r\n" +
                        "                        RuleOfSend INTEGER,\r\n" +
                        "                        Note1 TEXT,\r\n" +
                        "                        Note2 TEXT,\r\n" +
                        "                        FOREIGN KEY (CustomerCode) REFERENCES Customer(Code),\r\n" +
                        "                        FOREIGN KEY (Status) REFERENCES StatusInvoice(ID),\r\n" +
                        "                        FOREIGN KEY (Kind) REFERENCES KindInvoice(ID),\r\n" +
                        "                        FOREIGN KEY (Olgoo) REFERENCES OlgooInvoice(Code),\r\n" +
                        "                        FOREIGN KEY (KindParvaz) REFERENCES KindParvazInvoice(ID),\r\n" +
                        "                        FOREIGN KEY (Mozoo) REFERENCES MozooInvoice(ID),FOREIGN KEY(Tasvie) REFERENCES KindTasvieInvoice(ID),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS InvoiceDetail (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        IDInvoice INTEGER NOT NULL,\r\n" +
                        "                        Radif INTEGER NOT NULL,\r\n" +
                        "                        IDKala INTEGER,\r\n" +
                        "                        Tedad REAL,\r\n" +
                        "                        VaznKhales REAL,\r\n" +
                        "                        Mablagh REAL,\r\n" +
                        "                        MizanArz REAL,\r\n" +
                        "                        NoeArz TEXT,\r\n" +
                        "                        NerkhArzBaRial REAL,\r\n" +
                        "                        ArzeshRiali REAL,\r\n" +
                        "                        ArzeshArzi REAL,\r\n" +
                        "                        MabGhablTakhfif REAL,\r\n" +
                        "                        MabTakhfif REAL,\r\n" +
                        "                        MabBaadTakhfif REAL,\r\n" +
                        "                        MabMaliat REAL,\r\n" +
                        "                        MabSaierMaliat REAL,\r\n" +
                        "                        MabSaierVojooh REAL,\r\n" +
                        "                        OjratSakht REAL,\r\n" +
                        "                        SoodForooshande REAL,\r\n" +
                        "                        HagholAmal REAL,\r\n" +
                        "                        SumOjrat REAL,\r\n" +
                        "                        Naghd REAL,\r\n" +
                        "                        SumMaliatAzPardakht REAL,\r\n" +
                        "                        HagholAmalId TEXT,\r\n" +
                        "                        SumMablagh REAL,\r\n" +
                        "                        DiffBuySellArz REAL,\r\n" +
                        "                        MakhazMaliatArz REAL,\r\n" +
                        "                        AyarTala REAL,\r\n" +
                        "                        NerkhMaliatSoodOjrat REAL,\r\n" +
                        "                        FOREIGN KEY (IDInvoice) REFERENCES Invoice(ID),FOREIGN KEY(IDKala) REFERENCES Kala(Code),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS InvoicePay (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        IDInvoice INTEGER NOT NULL,\r\n" +
                        "                        Radif INTEGER NOT NULL,\r\n" +
                        "                        NumSwich TEXT,\r\n" +
                        "                        NumPazirande TEXT,\r\n" +
                        "                        NumPayane TEXT,\r\n" +
                        "                        KindPardakht INTEGER,\r\n" +
                        "                        NumPeygiri TEXT,\r\n" +
                        "                        NumKart TEXT,\r\n" +
                        "                        NationalCode TEXT,\r\n" +
                        "                        DatePay TEXT,\r\n" +
                        "                        SumPay REAL,\r\n" +
                        "                        FOREIGN KEY(KindPardakht) REFERENCES KindPardakht(ID),FOREIGN KEY(IDInvoice) REFERENCES Invoice(ID),PRIMARY KEY(\"ID\")); " +
                        " CREATE TABLE IF NOT EXISTS Setting (\r\n" +
                        "                        ID INTEGER NOT NULL,\r\n" +
                        "                        Key TEXT,\r\n" +
                        "                        Value TEXT,PRIMARY KEY(\"ID\")); ";
            // Only the schema command is inside the try. The seed inserts below run outside it, so
            // an exception from any of them propagates out of the constructor.
            SQLiteCommand setupCommand = new SQLiteCommand(sqlInit, myConnection);
            try
            {
                setupCommand.ExecuteNonQuery();
            }
            catch (System.Exception)
            {
            }

            // Vahed IDs are not sequential and are kept exactly as listed. Each is bound as text
            // and stored as an integer by the INTEGER key column; for example, "1627" becomes
            // 1627. Because ID is the primary key, a repeated ID in this list would make its
            // INSERT throw.
            List<Vahed> vaheds = new List<Vahed>();
            vaheds.Add(new Vahed { ID = "1627", VahedName = "عدد" });
            vaheds.Add(new Vahed { ID = "1624", VahedName = "کارتن" });
            vaheds.Add(new Vahed { ID = "164", VahedName = "کیلوگرم" });
            vaheds.Add(new Vahed { ID = "1613", VahedName = "جعبه" });
            vaheds.Add(new Vahed { ID = "1618", VahedName = "توپ" });
            vaheds.Add(new Vahed { ID = "1619", VahedName = "ست" });
            vaheds.Add(new Vahed { ID = "1620", VahedName = "دست" });
            vaheds.Add(new Vahed { ID = "1628", VahedName = "بسته" });
            vaheds.Add(new Vahed { ID = "1654", VahedName = "ورق" });
            vaheds.Add(new Vahed { ID = "1646", VahedName = "شاخه" });
            vaheds.Add(new Vahed { ID = "1644", VahedName = "قوطی" });
            vaheds.Add(new Vahed { ID = "1617", VahedName = "جلد" });
            vaheds.Add(new Vahed { ID = "1629", VahedName = "پاکت" });
            vaheds.Add(new Vahed { ID = "1631", VahedName = "دستگاه" });
            vaheds.Add(new Vahed { ID = "16114", VahedName = "قطعه" });
            vaheds.Add(new Vahed { ID = "16115", VahedName = "سانتي متر" });
            vaheds.Add(new Vahed { ID = "16116", VahedName = "سانتي متر مربع" });
            vaheds.Add(new Vahed { ID = "1640", VahedName = "تخته" });
            vaheds.Add(new Vahed { ID = "1641", VahedName = "رول" });
            vaheds.Add(new Vahed { ID = "1642", VahedName = "طاقه" });
            vaheds.Add(new Vahed { ID = "1643", VahedName = "جفت" });
            vaheds.Add(new Vahed { ID = "1645", VahedName = "مترمربع" });
            vaheds.Add(new Vahed { ID = "1611", VahedName = "لنگه" });
            vaheds.Add(new Vahed { ID = "1612", VahedName = "عدل" });
            vaheds.Add(new Vahed { ID = "1649", VahedName = "پالت" });
            vaheds.Add(new Vahed { ID = "1661", VahedName = "دوجین" });
            vaheds.Add(new Vahed { ID = "1668", VahedName = "رینگ(حلقه)" });
            vaheds.Add(new Vahed { ID = "1673", VahedName = "قراص" });
            vaheds.Add(new Vahed { ID = "1694", VahedName = "قراصه (bundle)" });
            vaheds.Add(new Vahed { ID = "1637", VahedName = "لیتر" });
            vaheds.Add(new Vahed { ID = "1650", VahedName = "ساشه" });
            vaheds.Add(new Vahed { ID = "1683", VahedName = "کپسول" });
            vaheds.Add(new Vahed { ID = "1656", VahedName = "بندیل" });
            vaheds.Add(new Vahed { ID = "1630", VahedName = "حلقه(رول)" });
            vaheds.Add(new Vahed { ID = "163", VahedName = "قالب" });
            vaheds.Add(new Vahed { ID = "1660", VahedName = "شانه" });
            vaheds.Add(new Vahed { ID = "1647", VahedName = "مترمکعب" });
            vaheds.Add(new Vahed { ID = "1689", VahedName = "ثوب" });
            vaheds.Add(new Vahed { ID = "1690", VahedName = "نیم دوجین" });
            vaheds.Add(new Vahed { ID = "1635", VahedName = "قرقره" });
            vaheds.Add(new Vahed { ID = "1638", VahedName = "بطری" });
            vaheds.Add(new Vahed { ID = "161", VahedName = "برگ" });
            vaheds.Add(new Vahed { ID = "1625", VahedName = "سطل" });
            vaheds.Add(new Vahed { ID = "162", VahedName = "تیوب" });
            vaheds.Add(new Vahed { ID = "165", VahedName = "متر" });
            vaheds.Add(new Vahed { ID = "1610", VahedName = "کلاف" });
            vaheds.Add(new Vahed { ID = "1615", VahedName = "کیسه" });
            vaheds.Add(new Vahed { ID = "1680", VahedName = "طغرا" });
            vaheds.Add(new Vahed { ID = "1639", VahedName = "بشکه" });
            vaheds.Add(new Vahed { ID = "1614", VahedName = "گالن" });
            vaheds.Add(new Vahed { ID = "1687", VahedName = "فاقد بسته بندی" });
            vaheds.Add(new Vahed { ID = "1693", VahedName = "کارتن (master case)" });
            vaheds.Add(new Vahed { ID = "166", VahedName = "صفحه" });
            vaheds.Add(new Vahed { ID = "1666", VahedName = "مخزن" });
            vaheds.Add(new Vahed { ID = "1626", VahedName = "تانکر" });
            vaheds.Add(new Vahed { ID = "1648", VahedName = "دبه" });
            vaheds.Add(new Vahed { ID = "1684", VahedName = "سبد" });
            vaheds.Add(new Vahed { ID = "169", VahedName = "تن" });
            vaheds.Add(new Vahed { ID = "1651", VahedName = "بانکه" });
            vaheds.Add(new Vahed { ID = "1633", VahedName = "سیلندر" });
            vaheds.Add(new Vahed { ID = "1679", VahedName = "فوت مربع" });
            vaheds.Add(new Vahed { ID = "168", VahedName = "حلب" });
            vaheds.Add(new Vahed { ID = "1665", VahedName = "شیت" });
            vaheds.Add(new Vahed { ID = "1659", VahedName = "چلیک" });
            vaheds.Add(new Vahed { ID = "1636", VahedName = "جام" });
            vaheds.Add(new Vahed { ID = "1622", VahedName = "گرم" });
            vaheds.Add(new Vahed { ID = "1616", VahedName = "نخ" });
            vaheds.Add(new Vahed { ID = "1652", VahedName = "شعله" });
            vaheds.Add(new Vahed { ID = "1678", VahedName = "قیراط" });
            vaheds.Add(new Vahed { ID = "16100", VahedName = "میلی لیتر" });
            vaheds.Add(new Vahed { ID = "16101", VahedName = "میلی متر" });
            vaheds.Add(new Vahed { ID = "16102", VahedName = "میلی گرم" });
            vaheds.Add(new Vahed { ID = "16103", VahedName = "ساعت" });
            vaheds.Add(new Vahed { ID = "16104", VahedName = "روز" });
            vaheds.Add(new Vahed { ID = "16105", VahedName = "تن کیلومتر" });
            vaheds.Add(new Vahed { ID = "1669", VahedName = "تن کیلووات ساعت" });
            vaheds.Add(new Vahed { ID = "1676", VahedName = "نفر" });
            vaheds.Add(new Vahed { ID = "16110", VahedName = "ثانیه" });
            vaheds.Add(new Vahed { ID = "16111", VahedName = "دقیقه" });
            vaheds.Add(new Vahed { ID = "16112", VahedName = "ماه" });
            vaheds.Add(new Vahed { ID = "16113", VahedName = "سال" });
            vaheds.Add(new Vahed { ID = "1632", VahedName = "فروند" });
            vaheds.Add(new Vahed { ID = "1653", VahedName = "واحد" });
            vaheds.Add(new Vahed { ID = "16108", VahedName = "لیوان" });
            vaheds.Add(new Vahed { ID = "16117", VahedName = "نوبت" });
            vaheds.Add(new Vahed { ID = "16118", VahedName = "مگاوات ساعت" });
            vaheds.Add(new Vahed { ID = "16119", VahedName = "گیگا بایت بر ثانیه" });
            vaheds.Add(new Vahed { ID = "1681", VahedName = "ویال" });
            vaheds.Add(new Vahed { ID = "1667", VahedName = "حلقه(دیسك)" });
            vaheds.Add(new Vahed { ID = "16120", VahedName = "نسخه(جلد)" });
            vaheds.Add(new Vahed { ID = "16121", VahedName = "نفر - ساعت" });
            vaheds.Add(new Vahed { ID = "16122", VahedName = "کیلومتر" });
            vaheds.Add(new Vahed { ID = "16125", VahedName = "آمپر" });
            vaheds.Add(new Vahed { ID = "16126", VahedName = "میلي آمپر" });
            vaheds.Add(new Vahed { ID = "16127", VahedName = "مثقال" });
            vaheds.Add(new Vahed { ID = "16128", VahedName = "سیر" });
            vaheds.Add(new Vahed { ID = "16129", VahedName = "دفعه" });
            // Inserts one Vahed row per list entry, in list order.
            foreach (var item in vaheds)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO Vahed (ID,VahedName) VALUES (@ID,@VahedName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@VahedName", item.VahedName);
                SC.ExecuteNonQuery();
            }

            // KindKala IDs 1 to 5 are the values Kala.Kind refers to through its foreign key.
            List<KindKala> kindKalas = new List<KindKala>();
            kindKalas.Add(new KindKala { ID = "1", KindName = "کالای عمومی" });
            kindKalas.Add(new KindKala { ID = "2", KindName = "قرارداد پیمانکاری" });
            kindKalas.Add(new KindKala { ID = "3", KindName = "صورتحساب طلا،جواهر و پلاتین" });
            kindKalas.Add(new KindKala { ID = "4", KindName = "قبوض خدماتی" });
            kindKalas.Add(new KindKala { ID = "5", KindName = "بلیط هواپیما" });
            foreach (var item in kindKalas)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindKala (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@KindName", item.KindName);
                SC.ExecuteNonQuery();
            }

            // The company file gets its own Status table with the same two rows as Main, because
            // Kala and Customer in this file reference Status(ID).
            List<Status> statuses = new List<Status>();
            statuses.Add(new Status { ID = "1", StatusName = "فعال" });
            statuses.Add(new Status { ID = "0", StatusName = "غیرفعال" });
            foreach (var item in statuses)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO Status (ID,StatusName) VALUES (@ID,@StatusName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@StatusName", item.StatusName);
                SC.ExecuteNonQuery();
            }

            // KindCustomer IDs 1 to 5 are the values Customer.Kind refers to.
            List<KindCustomer> KindCustomers = new List<KindCustomer>();
            KindCustomers.Add(new KindCustomer { ID = "1", KindName = "حقیقی" });
            KindCustomers.Add(new KindCustomer { ID = "2", KindName = "حقوقی" });
            KindCustomers.Add(new KindCustomer { ID = "3", KindName = "مشارکت مدنی" });
            KindCustomers.Add(new KindCustomer { ID = "4", KindName = "اتباع غیر ایرانی" });
            KindCustomers.Add(new KindCustomer { ID = "5", KindName = "مصرف کننده نهایی" });
            foreach (var item in KindCustomers)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindCustomer (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@KindName", item.KindName);
                SC.ExecuteNonQuery();
            }

            // KindInvoice has IDs 1 to 3. The OlgooInvoice rows below point to it through IDKind
            // and use only 1 and 2.
            List<KindInvoice> KindInvoices = new List<KindInvoice>();
            KindInvoices.Add(new KindInvoice { ID = "1", KindName = "نوع اول (با اطلاعات خریدار)" });
            KindInvoices.Add(new KindInvoice { ID = "2", KindName = "نوع دوم (بدون اطلاعات خریدار)" });
            KindInvoices.Add(new KindInvoice { ID = "3", KindName = "نوع سوم(رسید پرداخت)" });
            foreach (var item in KindInvoices)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindInvoice (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@KindName", item.KindName);
                SC.ExecuteNonQuery();
            }

            // ID is the key, while Code repeats across kinds: ID 1 and ID 8 both carry Code 1,
            // with IDKind 1 and 2 respectively. Code together with IDKind therefore tells them
            // apart.
            List<OlgooInvoice> OlgooInvoices = new List<OlgooInvoice>();
            OlgooInvoices.Add(new OlgooInvoice { ID = "1", Code = "1", IDKind = "1", OlgooName = "فروش" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "2", Code = "2", IDKind = "1", OlgooName = "فروش ارزی" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "3", Code = "3", IDKind = "1", OlgooName = "صورتحساب طلا،جواهر و پلاتین" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "4", Code = "4", IDKind = "1", OlgooName = "قرارداد پیمانکاری" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "5", Code = "5", IDKind = "1", OlgooName = "قبوض خدماتی" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "6", Code = "6", IDKind = "1", OlgooName = "بلیط هواپیما" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "7", Code = "7", IDKind = "1", OlgooName = "صادرات" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "8", Code = "1", IDKind = "2", OlgooName = "فروش" });
            OlgooInvoices.Add(new OlgooInvoice { ID = "9", Code = "3", IDKind = "2", OlgooName = "صورتحساب طلا،جواهر و پلاتین" });
            // Row 10 matches the row UpdateCompanyDb step 8 inserts into older files, so new and
            // migrated files share it.
            OlgooInvoices.Add(new OlgooInvoice { ID = "10", Code = "8", IDKind = "1", OlgooName = "بارنامه" });

            foreach (var item in OlgooInvoices)
            {
                // The column order in the INSERT differs from the order of the AddWithValue calls.
                // Parameters bind by name, so that order does not matter.
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO OlgooInvoice (ID,OlgooName,IDKind,Code) VALUES (@ID,@OlgooName,@IDKind,@Code) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@IDKind", item.IDKind);
                SC.Parameters.AddWithValue("@Code", item.Code);
                SC.Parameters.AddWithValue("@OlgooName", item.OlgooName);
                SC.ExecuteNonQuery();
            }

            // MozooInvoice IDs 1 to 4 are the values Invoice.Mozoo refers to.
            List<MozooInvoice> MozooInvoices = new List<MozooInvoice>();
            MozooInvoices.Add(new MozooInvoice { ID = "1", MozooName = "اصلی (فروش)" });
            MozooInvoices.Add(new MozooInvoice { ID = "2", MozooName = "اصلاحی" });
            MozooInvoices.Add(new MozooInvoice { ID = "3", MozooName = "ابطالی" });
            MozooInvoices.Add(new MozooInvoice { ID = "4", MozooName = "برگشت از فروش" });
            foreach (var item in MozooInvoices)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO MozooInvoice (ID,MozooName) VALUES (@ID,@MozooName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@MozooName", item.MozooName);
                SC.ExecuteNonQuery();
            }

            // The helper property is TasvieName, but the table is KindTasvieInvoice with a
            // KindTasvieName column; the parameter below maps one to the other.
            List<TasvieInvoice> TasvieInvoices = new List<TasvieInvoice>();
            TasvieInvoices.Add(new TasvieInvoice { ID = "1", TasvieName = "نقد" });
            TasvieInvoices.Add(new TasvieInvoice { ID = "2", TasvieName = "نسیه" });
            TasvieInvoices.Add(new TasvieInvoice { ID = "3", TasvieName = "نقد/نسیه" });
            foreach (var item in TasvieInvoices)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindTasvieInvoice (ID,KindTasvieName) VALUES (@ID,@KindTasvieName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@KindTasvieName", item.TasvieName);
                SC.ExecuteNonQuery();
            }

            // Rows go into the KindParvazInvoice table, which Invoice.KindParvaz references.
            List<KindParvaz> KindParvazs = new List<KindParvaz>();
            KindParvazs.Add(new KindParvaz { ID = "1", ParvazName = "پرواز داخلی" });
            KindParvazs.Add(new KindParvaz { ID = "2", ParvazName = "پرواز خارجی" });
            foreach (var item in KindParvazs)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindParvazInvoice (ID,ParvazName) VALUES (@ID,@ParvazName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@ParvazName", item.ParvazName);
                SC.ExecuteNonQuery();
            }


            // KindPardakht IDs 1 to 8 are the values InvoicePay.KindPardakht refers to.
            List<KindPardakht> KindPardakhts = new List<KindPardakht>();
            KindPardakhts.Add(new KindPardakht { ID = "1", KindName = "چک" });
            KindPardakhts.Add(new KindPardakht { ID = "2", KindName = "تهاتر" });
            KindPardakhts.Add(new KindPardakht { ID = "3", KindName = "وجه نقد" });
            KindPardakhts.Add(new KindPardakht { ID = "4", KindName = "pos" });
            KindPardakhts.Add(new KindPardakht { ID = "5", KindName = "درگاه پرداخت اینترنتی" });
            KindPardakhts.Add(new KindPardakht { ID = "6", KindName = "کارت به کارت" });
            KindPardakhts.Add(new KindPardakht { ID = "7", KindName = "انتقال به حساب" });
            KindPardakhts.Add(new KindPardakht { ID = "8", KindName = "سایر" });
            foreach (var item in KindPardakhts)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO KindPardakht (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@KindName", item.KindName);
                SC.ExecuteNonQuery();
            }

            // StatusInvoice starts at ID 0. ID 3 is the same row UpdateCompanyDb step 1 inserts
            // into older files.
            List<StatusInvoice> StatusInvoices = new List<StatusInvoice>();
            StatusInvoices.Add(new StatusInvoice { ID = "0", StatusName = "نامشخص" });
            StatusInvoices.Add(new StatusInvoice { ID = "1", StatusName = "رد شده" });
            StatusInvoices.Add(new StatusInvoice { ID = "2", StatusName = "تایید شده" });
            StatusInvoices.Add(new StatusInvoice { ID = "3", StatusName = "ارسال نشده" });
            foreach (var item in StatusInvoices)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO StatusInvoice (ID,StatusName) VALUES (@ID,@StatusName) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@StatusName", item.StatusName);
                SC.ExecuteNonQuery();
            }
            // Setting IDs are ints here, so they bind as integers. The three keys match those
            // UpdateCompanyDb inserts when missing, and a new file starts with Value 1 for each.
            List<Setting> Sattings = new List<Setting>();
            Sattings.Add(new Setting { ID = 1, Key = "invoice_radif_start", VAlue = "1" });
            Sattings.Add(new Setting { ID = 2, Key = "invoice_Kind", VAlue = "1" });
            Sattings.Add(new Setting { ID = 3, Key = "invoice_Olgoo", VAlue = "1" });
            foreach (var item in Sattings)
            {
                SQLiteCommand SC = new SQLiteCommand(" INSERT INTO Setting (ID,Key,Value) VALUES (@ID,@Key,@Value) ", myConnection);
                SC.Parameters.AddWithValue("@ID", item.ID);
                SC.Parameters.AddWithValue("@Key", item.Key);
                SC.Parameters.AddWithValue("@Value", item.VAlue);
                SC.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Carrier for one Vahed seed row. Its string ID is turned into an integer by the table's
        /// INTEGER key on insert.
        /// </summary>
        class Vahed
        {
            public string ID { get; set; }
            public string VahedName { get; set; }
        }
        /// <summary>
        /// Carrier for KindKala seed rows, used only by InitFirstDefault.
        /// </summary>
        class KindKala
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Carrier for the two Status rows, used by both init methods because each database has its
        /// own Status table.
        /// </summary>
        class Status
        {
            public string ID { get; set; }
            public string StatusName { get; set; }
        }
        /// <summary>
        /// Carrier for Main's ApplicationSetting seed rows; VAlue is written to the Value column.
        /// </summary>
        class ApplicationSetting
        {
            public string ID { get; set; }
            public string Key { get; set; }
            public string VAlue { get; set; }
        }
        /// <summary>
        /// Same shape as ApplicationSetting, except that ID is an int; it feeds the company file's
        /// Setting table.
        /// </summary>
        class Setting
        {
            public int ID { get; set; }
            public string Key { get; set; }
            public string VAlue { get; set; }
        }
        /// <summary>
        /// Carrier for the KindCustomer rows that Customer.Kind refers to.
        /// </summary>
        class KindCustomer
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }

        /// <summary>
        /// Carrier for KindInvoice rows, whose IDs OlgooInvoice.IDKind points to.
        /// </summary>
        class KindInvoice
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Carries all four OlgooInvoice columns. Code and IDKind are strings, bound by parameter
        /// name in InitFirstDefault.
        /// </summary>
        class OlgooInvoice
        {
            public string ID { get; set; }
            public string IDKind { get; set; }
            public string Code { get; set; }
            public string OlgooName { get; set; }
        }
        /// <summary>
        /// Carrier for the MozooInvoice rows that Invoice.Mozoo refers to.
        /// </summary>
        class MozooInvoice
        {
            public string ID { get; set; }
            public string MozooName { get; set; }
        }
        /// <summary>
        /// Feeds the KindTasvieInvoice table; TasvieName is written to its KindTasvieName column.
        /// </summary>
        class TasvieInvoice
        {
            public string ID { get; set; }
            public string TasvieName { get; set; }
        }
        /// <summary>
        /// Feeds the KindParvazInvoice table; ParvazName maps to the column of the same name.
        /// </summary>
        class KindParvaz
        {
            public string ID { get; set; }
            public string ParvazName { get; set; }
        }
        /// <summary>
        /// Carrier for the KindPardakht rows that InvoicePay.KindPardakht refers to.
        /// </summary>
        class KindPardakht
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Carrier for the StatusInvoice rows 0 to 3 that Invoice.Status refers to.
        /// </summary>
        class StatusInvoice
        {
            public string ID { get; set; }
            public string StatusName { get; set; }
        }
    }
}
