/*
 * Builds the path of a per-name SQLite database file under the application's Databases folder. The
 * first time that file is missing, it creates the file, builds the full invoicing schema and fills
 * the lookup tables with fixed rows. The constructor decides whether seeding is needed by checking
 * File.Exists before anything opens the file. Only on that path does it open the single shared
 * connection, run InitFirstDefault and close it again. InitFirstDefault runs one batched CREATE
 * TABLE IF NOT EXISTS script, then inserts each lookup table from an in-memory list of small
 * private row classes, row by row, with parameterised commands on that same connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.IO;

namespace ObtaRex
{
    /// <summary>
    /// Owns exactly one SQLiteConnection per instance. The constructor never leaves it open, so
    /// callers must call OpenConnection before InitFirstDefault or any other command that uses it,
    /// and CloseConnection afterwards.
    /// </summary>
    public class NewDatabaseContext
    {
        /// <summary>
        /// The connection every command in this class runs on. The create branch of the constructor
        /// reassigns it. Whichever branch ran, it is closed when the constructor returns normally.
        /// </summary>
        private SQLiteConnection myConnection;
        /// <summary>
        /// databaseName becomes the file stem: for "shop" the file is
        /// BaseDirectory\Databases\shop.sqlite3. The existence check happens before any open, so a
        /// file that already exists is used as it is. Such a file is never checked for tables or
        /// reseeded, even if it is empty.
        /// </summary>
        public NewDatabaseContext(string databaseName) 
        {
            // The folder separator is a hard-coded backslash inside the second argument of
            // Path.Combine. Nothing here creates the Databases folder, so that folder has to be
            // present before CreateFile can make a new file in it.
            var DbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases\\" + databaseName + ".sqlite3");
            // Constructing a SQLiteConnection neither opens it nor touches the file. That is why
            // the File.Exists test below still reports whether the file existed before this
            // constructor ran.
            myConnection = new SQLiteConnection("Data Source=" + DbFile + "");
            // Only a missing file leads to schema creation and seeding. On the other branch the
            // connection built above is kept, unopened.
            if (!File.Exists(DbFile))
            {
                // CreateFile makes an empty database file with no tables; every table comes from
                // the script in InitFirstDefault.
                SQLiteConnection.CreateFile(DbFile);
                // The connection is rebuilt with the same connection string now that the file
                // exists. From here on this second instance is the one stored in myConnection.
                this.myConnection = new SQLiteConnection("Data Source=" + DbFile + "");
                // InitFirstDefault needs the connection open. Its schema command sits in a try
                // that discards errors, so a closed connection would surface only at the first
                // Vahed insert.
                OpenConnection();
                // Seeding runs once per new file. If an insert throws, the exception leaves the
                // constructor and CloseConnection below is not reached. The rows inserted before
                // the failure stay in the file, and a later construction sees the file and skips
                // seeding.
                InitFirstDefault();
                // Reached only when seeding finished without an exception; there is no finally
                // around these three calls.
                CloseConnection();
            }
        }
        /// <summary>
        /// Safe to call repeatedly: a call while the connection is already open does nothing, so
        /// callers need not track the state themselves.
        /// </summary>
        public void OpenConnection()
        {
            // The test is against Open rather than Closed, so any other state the connection
            // reports reaches the Open call.
            if (myConnection.State != ConnectionState.Open)
            {
                myConnection.Open();
            }
        }
        /// <summary>
        /// Mirrors OpenConnection: it closes only when the state is not already Closed, so it can
        /// follow a skipped or failed open without extra checks.
        /// </summary>
        public void CloseConnection()
        {
            if (myConnection.State != ConnectionState.Closed)
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// Row shape for the Vahed table. ID is kept as text and bound as a string parameter; the
        /// INTEGER key column turns well-formed digit strings such as "1627" into the integer 1627
        /// on insert.
        /// </summary>
        private class Vahed
        {
            public string ID { get; set; }
            public string VahedName { get; set; }
        }
        /// <summary>
        /// Row shape for KindKala; its IDs are the values the Kala.Kind column points at through
        /// the foreign key declared in the schema.
        /// </summary>
        private class KindKala
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Row shape for the Status table, which both Kala.Status and Customer.Status reference;
        /// the seeded IDs are 1 and 0.
        /// </summary>
        private class Status
        {
            public string ID { get; set; }
            public string StatusName { get; set; }
        }
        private class ApplicationSetting
        {
            public string ID { get; set; }
            public string Key { get; set; }
            public string VAlue { get; set; }
        }
        private class Setting
        {
            public int ID { get; set; }
            public string Key { get; set; }
            public string VAlue { get; set; }
        }
        /// <summary>
        /// Row shape for KindCustomer, the table that Customer.Kind references.
        /// </summary>
        private class KindCustomer
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Row shape for KindInvoice, the parent of both OlgooInvoice.IDKind and Invoice.Kind.
        /// </summary>
        private class KindInvoice
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Row shape for OlgooInvoice. Code is numbered within a KindInvoice, not across the table:
        /// the seed reuses Codes 1 and 3 under IDKind 2. Apart from ID, only the (IDKind, Code)
        /// pair tells rows apart.
        /// </summary>
        private class OlgooInvoice
        {
            public string ID { get; set; }
            public string IDKind { get; set; }
            public string Code { get; set; }
            public string OlgooName { get; set; }
        }
        /// <summary>
        /// Row shape for MozooInvoice, the table that Invoice.Mozoo references.
        /// </summary>
        private class MozooInvoice
        {
            public string ID { get; set; }
            public string MozooName { get; set; }
        }
        /// <summary>
        /// Its rows go into the KindTasvieInvoice table, and TasvieName fills the KindTasvieName
        /// column. The class and table names differ, so searching by class name will not find the
        /// table.
        /// </summary>
        private class TasvieInvoice
        {
            public string ID { get; set; }
            public string TasvieName { get; set; }
        }
        /// <summary>
        /// Fills KindParvazInvoice.ParvazName; the table name carries an Invoice suffix that the
        /// class lacks. Invoice.KindParvaz points at these rows.
        /// </summary>
        private class KindParvaz
        {
            public string ID { get; set; }
            public string ParvazName { get; set; }
        }
        /// <summary>
        /// Row shape for KindPardakht, the table that InvoicePay.KindPardakht references.
        /// </summary>
        private class KindPardakht
        {
            public string ID { get; set; }
            public string KindName { get; set; }
        }
        /// <summary>
        /// Row shape for StatusInvoice, which Invoice.Status references. Its seeded IDs start at 0,
        /// unlike most lookups here.
        /// </summary>
        private class StatusInvoice
        {
            public string ID { get; set; }
            public string StatusName { get; set; }
        }

        /// <summary>
        /// Creates the schema, then inserts every lookup row. It assumes myConnection is open and
        /// the lookup tables are empty. The INSERTs carry no OR IGNORE, so a second call on a
        /// seeded database throws a primary-key constraint error at the first Vahed row. Parent
        /// tables are filled before their children, for example KindInvoice before OlgooInvoice, so
        /// the seed order never needs a row that is not there yet.
        /// </summary>
        public void InitFirstDefault()
        {
            // One command holds every CREATE TABLE statement; System.Data.SQLite runs the
            // semicolon-separated statements one after another. IF NOT EXISTS lets the script run
            // against a file that already has some of the tables. Each table declares PRIMARY
            // KEY("ID") on an INTEGER column, which in SQLite makes ID an alias of the rowid. The
            // connection string does not turn foreign-key enforcement on, and SQLite leaves it off
            // by default, so the REFERENCES clauses are declared but not checked on insert.
            SQLiteCommand command = new SQLiteCommand(@" CREATE TABLE IF NOT EXISTS Vahed (
                        ID INTEGER NOT NULL,
                        VahedName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindKala (
                        ID INTEGER NOT NULL,
                        KindName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS Status (
                        ID INTEGER NOT NULL,
                        StatusName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS Kala (
                            ID INTEGER NOT NULL,
                            Code INTEGER,
                            CharName TEXT,
                            BgColor TEXT,
                            TaxId TEXT,
                            KalaName TEXT,
                            Kind INTEGER,
                            Vahed INTEGER,
                            NerkhArzesh REAL,
                            NerkhVojooh REAL,
                            MozooVojooh TEXT,
                            MozooSaierMaliat TEXT,
                            NerkhSaierMaliat REAL,
                            Status INTEGER,
                            Barcode TEXT,
                            NerkhPishfarzOjrat TEXT,
                            FOREIGN KEY (Vahed) REFERENCES Vahed(ID),
                            FOREIGN KEY (Kind) REFERENCES KindKala(ID),
                            FOREIGN KEY (Status) REFERENCES Status(ID),PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindCustomer (
                        ID INTEGER NOT NULL,
                        KindName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS Customer (
                        ID INTEGER NOT NULL,
                        Code INTEGER,
                        CharName TEXT,
                        BgColor TEXT,
                        CustomerName TEXT,
                        Kind INTEGER,
                        NationalCode TEXT,
                        CodeEghtesadi TEXT,
                        CodePosti TEXT,
                        Tell TEXT,
                        Address TEXT,
                        CodeShobe TEXT,
                        PassportId TEXT,
                        ShomareGharardad TEXT,
                        Status INTEGER,
                        FOREIGN KEY (Kind) REFERENCES KindCustomer(ID),FOREIGN KEY(Status) REFERENCES Status(ID),PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindInvoice (
                        ID INTEGER NOT NULL,
                        KindName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS OlgooInvoice (
                        ID INTEGER NOT NULL,
                        IDKind INTEGER NOT NULL,
                        Code INTEGER NOT NULL,
                        OlgooName TEXT,
                        FOREIGN KEY (IDKind) REFERENCES KindInvoice(ID),PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS MozooInvoice (
                        ID INTEGER NOT NULL,
                        MozooName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindTasvieInvoice (
                        ID INTEGER NOT NULL,
                        KindTasvieName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindParvazInvoice (
                        ID INTEGER NOT NULL,
                        ParvazName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS StatusInvoice (
                        ID INTEGER NOT NULL,
                        StatusName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS KindPardakht (
                        ID INTEGER NOT NULL,
                        KindName TEXT,PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS Invoice (
                        ID INTEGER NOT NULL,
                        Radif INTEGER NOT NULL,
                        CustomerCode INTEGER,
                        Code INTEGER,
                        Marja TEXT,
                        SabtGharardadId TEXT,
                        CodeGomrokEzharForooshande TEXT,
                        DateSodoorInvoice TEXT,
                        DateIjadInvoice TEXT,
                        DateSodoorInvoiceMiladi TEXT,
                        DateIjadInvoiceMiladi TEXT,
                        Kind INTEGER,
                        Olgoo INTEGER,
                        Mozoo INTEGER,
                        Tasvie INTEGER,
                        KindParvaz INTEGER,
                        Tax17 REAL,
                        CodeParvaneGomroki TEXT,
                        ShomareGhabz TEXT,
                        SumMabGhablTakhfif REAL,
                        SumTakhfif REAL,
                        SumMabBaadTakhfif REAL,
                        SumMaliat REAL,
                        SumSaierMaliat REAL,
                        SumInvoice REAL,
                        SumNaghd REAL,
                        SumNesie REAL,
                        SumMaliatAzPardakht REAL,
                        KootazhId TEXT,
                        KootazhDate TEXT,
                        SumVaznKhales REAL,
                        SumArzeshRiali REAL,
                        SumArzeshArzi REAL,
                        ShomareBarname TEXT,
                        ShomareBarnameMarja TEXT,
                        KeshvarMabda TEXT,
                        ShahrMabda TEXT,
                        KeshvarMaghsad TEXT,
                        ShahrMaghsad TEXT,
                        CodeMeliFrestande TEXT,
                        CodeMeliGirande TEXT,
                        NoeBarname INTEGER,
                        ShomareNavgan TEXT,
                        CodeMeliRanande TEXT,
                        KalaBarname TEXT,
                        Status INTEGER,
                        TaxId TEXT,
                        RefrenceId TEXT,
                        UId TEXT,
                        StatusTaxSite TEXT,
                        RuleOfSend INTEGER,
                        Note1 TEXT,
                        Note2 TEXT,
                        FOREIGN KEY (CustomerCode) REFERENCES Customer(Code),
                        FOREIGN KEY (Status) REFERENCES StatusInvoice(ID),
                        FOREIGN KEY (Kind) REFERENCES KindInvoice(ID),
                        FOREIGN KEY (Olgoo) REFERENCES OlgooInvoice(Code),
                        FOREIGN KEY (KindParvaz) REFERENCES KindParvazInvoice(ID),
                        FOREIGN KEY (Mozoo) REFERENCES MozooInvoice(ID),FOREIGN KEY(Tasvie) REFERENCES KindTasvieInvoice(ID),PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS InvoiceDetail (
                        ID INTEGER NOT NULL,
                        IDInvoice INTEGER NOT NULL,
                        Radif INTEGER NOT NULL,
                        IDKala INTEGER,
                        Tedad REAL,
                        VaznKhales REAL,
                        Mablagh REAL,
                        MizanArz REAL,
                        NoeArz TEXT,
                        NerkhArzBaRial REAL,
                        ArzeshRiali REAL,
                        ArzeshArzi REAL,
                        MabGhablTakhfif REAL,
                        MabTakhfif REAL,
                        MabBaadTakhfif REAL,
                        MabMaliat REAL,
                        MabSaierMaliat REAL,
                        MabSaierVojooh REAL,
                        OjratSakht REAL,
                        SoodForooshande REAL,
                        HagholAmal REAL,
                        SumOjrat REAL,
                        Naghd REAL,
                        SumMaliatAzPardakht REAL,
                        HagholAmalId TEXT,
                        SumMablagh REAL,
                        DiffBuySellArz REAL,
                        MakhazMaliatArz REAL,
                        AyarTala REAL,
                        NerkhMaliatSoodOjrat REAL,
                        FOREIGN KEY (IDInvoice) REFERENCES Invoice(ID),FOREIGN KEY(IDKala) REFERENCES Kala(Code),PRIMARY KEY(""ID"")); " +
                            @" CREATE TABLE IF NOT EXISTS InvoicePay (
                        ID INTEGER NOT NULL,
                        IDInvoice INTEGER NOT NULL,
                        Radif INTEGER NOT NULL,
                        NumSwich TEXT,
                        NumPazirande TEXT,
                        NumPayane TEXT,
                        KindPardakht INTEGER,
                        NumPeygiri TEXT,
                        NumKart TEXT,
                        NationalCode TEXT,
                        DatePay TEXT,
                        SumPay REAL,
                        FOREIGN KEY(KindPardakht) REFERENCES KindPardakht(ID),FOREIGN KEY(IDInvoice) REFERENCES Invoice(ID),PRIMARY KEY(""ID"")); " +
                        @" CREATE TABLE IF NOT EXISTS Setting (
                        ID INTEGER NOT NULL,
                        Key TEXT,
                        Value TEXT,PRIMARY KEY(""ID"")); ", myConnection);
            // Any exception from the schema script is caught and discarded, so execution always
            // goes on to the inserts. If a table was not created, the first INSERT into it raises
            // the error instead.
            try
            {
                command.ExecuteNonQuery();
            }
            catch (Exception)
            { }

            // Vahed rows are listed out of numeric order; only the uniqueness of each ID matters.
            // A repeated ID would fail its INSERT on the primary key and stop seeding partway
            // through the list.
            var vaheds = new List<Vahed>();
            vaheds.Add(new Vahed
            {
                ID = @"1627",
                VahedName = @"عدد",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1624",
                VahedName = @"کارتن",
            });
            vaheds.Add(new Vahed
            {
                ID = @"164",
                VahedName = @"کیلوگرم",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1613",
                VahedName = @"جعبه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1618",
                VahedName = @"توپ",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1619",
                VahedName = @"ست",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1620",
                VahedName = @"دست",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1628",
                VahedName = @"بسته",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1654",
                VahedName = @"ورق",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1646",
                VahedName = @"شاخه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1644",
                VahedName = @"قوطی",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1617",
                VahedName = @"جلد",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1629",
                VahedName = @"پاکت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1631",
                VahedName = @"دستگاه",
            });
            // IDs grow to five digits from here on. Stored as integers, they order numerically, so
            // 1613 sorts before 16114. Compared as text, "16114" would come first.
            vaheds.Add(new Vahed
            {
                ID = @"16114",
                VahedName = @"قطعه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16115",
                VahedName = @"سانتي متر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16116",
                VahedName = @"سانتي متر مربع",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1640",
                VahedName = @"تخته",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1641",
                VahedName = @"رول",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1642",
                VahedName = @"طاقه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1643",
                VahedName = @"جفت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1645",
                VahedName = @"مترمربع",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1611",
                VahedName = @"لنگه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1612",
                VahedName = @"عدل",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1649",
                VahedName = @"پالت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1661",
                VahedName = @"دوجین",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1668",
                VahedName = @"رینگ(حلقه)",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1673",
                VahedName = @"قراص",
            });
            // Names may mix scripts and include parentheses. They are stored exactly as written,
            // because VahedName is bound as a parameter rather than spliced into the SQL text.
            vaheds.Add(new Vahed
            {
                ID = @"1694",
                VahedName = @"قراصه (bundle)",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1637",
                VahedName = @"لیتر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1650",
                VahedName = @"ساشه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1683",
                VahedName = @"کپسول",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1656",
                VahedName = @"بندیل",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1630",
                VahedName = @"حلقه(رول)",
            });
            // Three-digit IDs such as 163 are separate keys from four-digit ones such as 1630 just
            // above; as integers they never collide.
            vaheds.Add(new Vahed
            {
                ID = @"163",
                VahedName = @"قالب",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1660",
                VahedName = @"شانه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1647",
                VahedName = @"مترمکعب",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1689",
                VahedName = @"ثوب",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1690",
                VahedName = @"نیم دوجین",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1635",
                VahedName = @"قرقره",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1638",
                VahedName = @"بطری",
            });
            vaheds.Add(new Vahed
            {
                ID = @"161",
                VahedName = @"برگ",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1625",
                VahedName = @"سطل",
            });
            vaheds.Add(new Vahed
            {
                ID = @"162",
                VahedName = @"تیوب",
            });
            vaheds.Add(new Vahed
            {
                ID = @"165",
                VahedName = @"متر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1610",
                VahedName = @"کلاف",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1615",
                VahedName = @"کیسه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1680",
                VahedName = @"طغرا",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1639",
                VahedName = @"بشکه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1614",
                VahedName = @"گالن",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1687",
                VahedName = @"فاقد بسته بندی",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1693",
                VahedName = @"کارتن (master case)",
            });
            vaheds.Add(new Vahed
            {
                ID = @"166",
                VahedName = @"صفحه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1666",
                VahedName = @"مخزن",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1626",
                VahedName = @"تانکر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1648",
                VahedName = @"دبه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1684",
                VahedName = @"سبد",
            });
            vaheds.Add(new Vahed
            {
                ID = @"169",
                VahedName = @"تن",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1651",
                VahedName = @"بانکه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1633",
                VahedName = @"سیلندر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1679",
                VahedName = @"فوت مربع",
            });
            vaheds.Add(new Vahed
            {
                ID = @"168",
                VahedName = @"حلب",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1665",
                VahedName = @"شیت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1659",
                VahedName = @"چلیک",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1636",
                VahedName = @"جام",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1622",
                VahedName = @"گرم",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1616",
                VahedName = @"نخ",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1652",
                VahedName = @"شعله",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1678",
                VahedName = @"قیراط",
            });
            // This run of five-digit IDs is also not contiguous: 16106, 16107 and 16109 do not
            // appear between 16105 and 16110. No code here relies on the IDs being consecutive.
            vaheds.Add(new Vahed
            {
                ID = @"16100",
                VahedName = @"میلی لیتر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16101",
                VahedName = @"میلی متر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16102",
                VahedName = @"میلی گرم",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16103",
                VahedName = @"ساعت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16104",
                VahedName = @"روز",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16105",
                VahedName = @"تن کیلومتر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1669",
                VahedName = @"تن کیلووات ساعت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1676",
                VahedName = @"نفر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16110",
                VahedName = @"ثانیه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16111",
                VahedName = @"دقیقه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16112",
                VahedName = @"ماه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16113",
                VahedName = @"سال",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1632",
                VahedName = @"فروند",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1653",
                VahedName = @"واحد",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16108",
                VahedName = @"لیوان",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16117",
                VahedName = @"نوبت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16118",
                VahedName = @"مگاوات ساعت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16119",
                VahedName = @"گیگا بایت بر ثانیه",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1681",
                VahedName = @"ویال",
            });
            vaheds.Add(new Vahed
            {
                ID = @"1667",
                VahedName = @"حلقه(دیسك)",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16120",
                VahedName = @"نسخه(جلد)",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16121",
                VahedName = @"نفر - ساعت",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16122",
                VahedName = @"کیلومتر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16125",
                VahedName = @"آمپر",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16126",
                VahedName = @"میلي آمپر",
            });

            // New units can be added the same way, by appending another Add with an ID that
            // appears nowhere above.
            vaheds.Add(new Vahed
            {
                ID = @"16127",
                VahedName = @"مثقال",
            });
            vaheds.Add(new Vahed
            {
                ID = @"16128",
                VahedName = @"سیر",
            });

            vaheds.Add(new Vahed
            {
                ID = @"16129",
                VahedName = @"دفعه",
            });

            // Each row runs on the shared open connection with no explicit transaction. Every
            // INSERT is therefore committed on its own, and a failure leaves the rows before it in
            // place.
            foreach (var item in vaheds)
            {
                // A new command is built for every item, so no parameter carries over between
                // rows. The string ID is stored as an integer; a non-numeric ID would be rejected,
                // because ID is the rowid alias.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO Vahed (ID,VahedName) VALUES (@ID,@VahedName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@VahedName", item.VahedName);
                insertCommand.ExecuteNonQuery();
            }

            // KindKala gets the consecutive IDs 1 to 5. These are the only values Kala.Kind can
            // hold once foreign keys are enforced.
            var kindKala = new List<KindKala>();
            kindKala.Add(new KindKala
            {
                ID = @"1",
                KindName = @"کالای عمومی",
            });
            kindKala.Add(new KindKala
            {
                ID = @"2",
                KindName = @"قرارداد پیمانکاری",
            });
            kindKala.Add(new KindKala
            {
                ID = @"3",
                KindName = @"صورتحساب طلا،جواهر و پلاتین",
            });
            kindKala.Add(new KindKala
            {
                ID = @"4",
                KindName = @"قبوض خدماتی",
            });
            kindKala.Add(new KindKala
            {
                ID = @"5",
                KindName = @"بلیط هواپیما",
            });
            
            foreach (var item in kindKala)
            {
                // Same two-parameter insert shape as Vahed. The parameter names must match the
                // placeholders in the SQL text; a name mismatch leaves that placeholder unbound.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindKala (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@KindName", item.KindName);
                insertCommand.ExecuteNonQuery();
            }
            // Status is seeded with 1 first and 0 second. The order of insertion does not matter,
            // because ID is the key, and 0 is a valid rowid value.
            var status = new List<Status>();
            status.Add(new Status
            {
                ID = @"1",
                StatusName = "فعال",
            });
            status.Add(new Status
            {
                ID = @"0",
                StatusName = "غیرفعال",
            });
            foreach (var item in status)
            {
                // Both Kala and Customer point at these two rows, so this table must be filled
                // before any Kala or Customer row that sets Status.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO Status (ID,StatusName) VALUES (@ID,@StatusName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@StatusName", item.StatusName);
                insertCommand.ExecuteNonQuery();
            }
            // KindCustomer gets the consecutive IDs 1 to 5, the values Customer.Kind can
            // reference.
            var kindCutomer = new List<KindCustomer>();
            kindCutomer.Add(new KindCustomer
            {
                ID = @"1",
                KindName = @"حقیقی",
            });
            kindCutomer.Add(new KindCustomer
            {
                ID = @"2",
                KindName = @"حقوقی",
            });
            kindCutomer.Add(new KindCustomer
            {
                ID = @"3",
                KindName = @"مشارکت مدنی",
            });
            kindCutomer.Add(new KindCustomer
            {
                ID = @"4",
                KindName = @"اتباع غیر ایرانی",
            });
            kindCutomer.Add(new KindCustomer
            {
                ID = @"5",
                KindName = @"مصرف کننده نهایی",
            });
            foreach (var item in kindCutomer)
            {
                // Same per-row command pattern; this loop runs only after the Status rows above
                // are inserted, though nothing in KindCustomer depends on them.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindCustomer (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@KindName", item.KindName);
                insertCommand.ExecuteNonQuery();
            }

            //kind invoice
            var kindinvoice = new List<KindInvoice>();
            // KindInvoice must be filled before OlgooInvoice, whose IDKind values 1 and 2 point at
            // the first two rows here.
            kindinvoice.Add(new KindInvoice
            {
                ID = @"1",
                KindName = @"نوع اول (با اطلاعات خریدار)",
            });
            kindinvoice.Add(new KindInvoice
            {
                ID = @"2",
                KindName = @"نوع دوم (بدون اطلاعات خریدار)",
            });
            kindinvoice.Add(new KindInvoice
            {
                ID = @"3",
                KindName = @"نوع سوم(رسید پرداخت)",
            });
            foreach (var item in kindinvoice)
            {
                // Writes IDs 1 to 3; ID 3 is not used by any OlgooInvoice row seeded below.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindInvoice (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@KindName", item.KindName);
                insertCommand.ExecuteNonQuery();
            }
            //olgoo invoice
            var olgooinvoice = new List<OlgooInvoice>();
            // Each OlgooInvoice row carries an ID, a Code and an IDKind. IDs run 1 to 10, while
            // Code is numbered per IDKind. Under IDKind 1 the Codes run 1 to 8, with ID 10 holding
            // Code 8. Under IDKind 2 only Codes 1 and 3 appear, in IDs 8 and 9.
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"1",
                Code = @"1",
                IDKind = @"1",
                OlgooName = @"فروش",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"2",
                Code = @"2",
                IDKind = @"1",
                OlgooName = @"فروش ارزی",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"3",
                Code = @"3",
                IDKind = @"1",
                OlgooName = @"صورتحساب طلا،جواهر و پلاتین",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"4",
                Code = @"4",
                IDKind = @"1",
                OlgooName = @"قرارداد پیمانکاری",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"5",
                Code = @"5",
                IDKind = @"1",
                OlgooName = @"قبوض خدماتی",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"6",
                Code = @"6",
                IDKind = @"1",
                OlgooName = @"بلیط هواپیما",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"7",
                Code = @"7",
                IDKind = @"1",
                OlgooName = @"صادرات",
            });
            // A Code of 1 alone matches both this row and ID 1; pairing it with IDKind 2 picks
            // this row.
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"8",
                Code = @"1",
                IDKind = @"2",
                OlgooName = @"فروش",
            });
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"9",
                Code = @"3",
                IDKind = @"2",
                OlgooName = @"صورتحساب طلا،جواهر و پلاتین",
            });
            // ID 10 is appended after the IDKind 2 rows but belongs to IDKind 1 with Code 8, so
            // list position does not follow Code order.
            olgooinvoice.Add(new OlgooInvoice
            {
                ID = @"10",
                Code = @"8",
                IDKind = @"1",
                OlgooName = @"بارنامه",
            });
            foreach (var item in olgooinvoice)
            {
                // The column list names OlgooName before IDKind and Code. Parameters are bound by
                // name, so the order of the AddWithValue calls below need not match it.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO OlgooInvoice (ID,OlgooName,IDKind,Code) VALUES (@ID,@OlgooName,@IDKind,@Code) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@IDKind", item.IDKind);
                insertCommand.Parameters.AddWithValue("@Code", item.Code);
                insertCommand.Parameters.AddWithValue("@OlgooName", item.OlgooName);
                insertCommand.ExecuteNonQuery();
            }
            //mozoo
            var mozooinvoice = new List<MozooInvoice>();
            // MozooInvoice gets the consecutive IDs 1 to 4, the values Invoice.Mozoo can
            // reference.
            mozooinvoice.Add(new MozooInvoice
            {
                ID = @"1",
                MozooName = @"اصلی (فروش)",
            });
            mozooinvoice.Add(new MozooInvoice
            {
                ID = @"2",
                MozooName = @"اصلاحی",
            });
            mozooinvoice.Add(new MozooInvoice
            {
                ID = @"3",
                MozooName = @"ابطالی",
            });
            mozooinvoice.Add(new MozooInvoice
            {
                ID = @"4",
                MozooName = @"برگشت از فروش",
            });
            foreach (var item in mozooinvoice)
            {
                // Same per-row insert; the table name here matches the row class name.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO MozooInvoice (ID,MozooName) VALUES (@ID,@MozooName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@MozooName", item.MozooName);
                insertCommand.ExecuteNonQuery();
            }
            //kindtashvie
            var tasvieinvoice = new List<TasvieInvoice>();
            // The list holds TasvieInvoice objects, but the loop below writes them to
            // KindTasvieInvoice.
            tasvieinvoice.Add(new TasvieInvoice
            {
                ID = @"1",
                TasvieName = @"نقد",
            });
            tasvieinvoice.Add(new TasvieInvoice
            {
                ID = @"2",
                TasvieName = @"نسیه",
            });
            tasvieinvoice.Add(new TasvieInvoice
            {
                ID = @"3",
                TasvieName = @"نقد/نسیه",
            });
            foreach (var item in tasvieinvoice)
            {
                // The parameter is named after the column, @KindTasvieName, and is filled from the
                // TasvieName property.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindTasvieInvoice (ID,KindTasvieName) VALUES (@ID,@KindTasvieName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@KindTasvieName", item.TasvieName);
                insertCommand.ExecuteNonQuery();
            }
            //kindparvaz
            var pavazinvoice = new List<KindParvaz>();
            // Two rows, IDs 1 and 2, for the KindParvazInvoice table that Invoice.KindParvaz
            // references.
            pavazinvoice.Add(new KindParvaz
            {
                ID = @"1",
                ParvazName = @"پرواز داخلی",
            });
            pavazinvoice.Add(new KindParvaz
            {
                ID = @"2",
                ParvazName = @"پرواز خارجی",
            });
            foreach (var item in pavazinvoice)
            {
                // The table name here is KindParvazInvoice, not the class name KindParvaz.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindParvazInvoice (ID,ParvazName) VALUES (@ID,@ParvazName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@ParvazName", item.ParvazName);
                insertCommand.ExecuteNonQuery();
            }
            //kind pardakht
            var kindpardakhtinvoice = new List<KindPardakht>();
            // KindPardakht gets the consecutive IDs 1 to 8. ID 4 has a Latin-script name and is
            // stored as written, like the others.
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"1",
                KindName = @"چک",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"2",
                KindName = @"تهاتر",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"3",
                KindName = @"وجه نقد",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"4",
                KindName = @"pos",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"5",
                KindName = @"درگاه پرداخت اینترنتی",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"6",
                KindName = @"کارت به کارت",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"7",
                KindName = @"انتقال به حساب",
            });
            kindpardakhtinvoice.Add(new KindPardakht
            {
                ID = @"8",
                KindName = @"سایر",
            });
            foreach (var item in kindpardakhtinvoice)
            {
                // These rows must exist before InvoicePay rows that set KindPardakht, if foreign
                // keys are enforced.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO KindPardakht (ID,KindName) VALUES (@ID,@KindName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@KindName", item.KindName);
                insertCommand.ExecuteNonQuery();
            }
            //StatusInvoice
            var statusinvoice = new List<StatusInvoice>();
            // StatusInvoice gets IDs 0 to 3. Starting at 0 is allowed because ID only has to be an
            // integer and unique.
            statusinvoice.Add(new StatusInvoice
            {
                ID = @"0",
                StatusName = @"نامشخص",
            });
            statusinvoice.Add(new StatusInvoice
            {
                ID = @"1",
                StatusName = @"رد شده",
            });
            statusinvoice.Add(new StatusInvoice
            {
                ID = @"2",
                StatusName = @"تایید شده",
            });
            statusinvoice.Add(new StatusInvoice
            {
                ID = @"3",
                StatusName = @"ارسال نشده",
            });

            foreach (var item in statusinvoice)
            {
                // Last lookup table filled; only the Setting rows follow.
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO StatusInvoice (ID,StatusName) VALUES (@ID,@StatusName) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@StatusName", item.StatusName);
                insertCommand.ExecuteNonQuery();
            }
            // Setting rows are identified by their text Key; ID is a plain int here, unlike the
            // string IDs of the other lists. Every value is stored as text, so a reader must parse
            // "1" back into a number.
            var setting = new List<Setting>();
            // invoice_radif_start starts at "1". Nothing in this class reads it back.
            setting.Add(new Setting
            {
                ID = 1,
                Key = @"invoice_radif_start",
                VAlue = "1",
            });
            setting.Add(new Setting
            {
                ID = 2,
                Key = @"invoice_Kind",
                VAlue = "1",
            });
            setting.Add(new Setting
            {
                ID = 3,
                Key = @"invoice_Olgoo",
                VAlue = "1",
            });

            // The last step of seeding. When this loop finishes without an exception, the
            // constructor closes the connection.
            foreach (var item in setting)
            {
                SQLiteCommand insertCommand = new SQLiteCommand(@" INSERT INTO Setting (ID,Key,Value) VALUES (@ID,@Key,@Value) ", myConnection);
                insertCommand.Parameters.AddWithValue("@ID", item.ID);
                insertCommand.Parameters.AddWithValue("@Key", item.Key);
                // item.VAlue feeds the @Value placeholder, which writes the Value column.
                insertCommand.Parameters.AddWithValue("@Value", item.VAlue);
                insertCommand.ExecuteNonQuery();
            }
        }
    }
}
