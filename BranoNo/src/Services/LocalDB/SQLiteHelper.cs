/*
 * Keeps one on-device SQLite database for inventory documents, their positions and a product list,
 * and reads it back as display rows for the screens. Read methods build SQL strings, run them with
 * RawQuery and map cursor columns by position into list objects, computing a Kolor code from
 * expected versus counted quantities. Some readers also store in static Parametry fields the list
 * index of the remembered document or code, so the screen can scroll to it. Position writes first
 * call GetLastDocOperationId, so each touched row gets the next Id1 in its document, and
 * GetAllDocPos later sorts on that number. Product imports drop and recreate Table1 and then
 * insert inside one transaction. Schema changes are made by the explicit UpdateToVersion_*
 * methods, which inspect the real columns, not by OnUpgrade.
 */
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.OS;
using Android.Util;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using JRetailCommon.Abstractions.DbAbstraction;
using JRetailCommon.Models.Documents;
using JRetailCommon.Models.Enums;
using JRetailCommon.Models.StockItems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BranoNo.Services.LocalDB
{
    /// <summary>
    /// A helper instance is bound to one database file, chosen by the constructor. Most methods
    /// fetch ReadableDatabase or WritableDatabase per call, and many close the handle before
    /// returning; SQLiteOpenHelper reopens it on the next property access, so a later call still
    /// works.
    /// </summary>
    public class SQLiteHelper : SQLiteOpenHelper
    {
        /// <summary>
        /// A relative name, so SQLiteOpenHelper places the file in the app's own database
        /// directory. Changing this string makes the app open a new, empty database and leave the
        /// old one where it is.
        /// </summary>
        private const string APP_DATABASENAME = @"BranoNoDatabase3.5v4.db";
        /// <summary>
        /// An absolute path. It is used both by the second constructor and by the File.Exists check
        /// in CopyProductFromDownloadedToLocal, so the helper opens exactly the file that was
        /// checked.
        /// </summary>
        private const string APP_DATABASENAME_DOWNLOADED = @"/storage/emulated/0/Download/JretailDownloadDatabase.db";
        /// <summary>
        /// Stays at 1 while OnUpgrade is empty. Raising it would call that empty method and change
        /// no schema, so new columns are added through the UpdateToVersion_* methods instead.
        /// </summary>
        private const int APP_DATABASE_VERSION = 1;

        /// <summary>
        /// Kept for string resource lookups (the missing-name text and the error message for empty
        /// tag lists) and for building the second helper that opens the downloaded file.
        /// </summary>
        private Context _ctx;

        public SQLiteHelper(Context ctx)
            : base(ctx, APP_DATABASENAME, null, APP_DATABASE_VERSION)
        {
            _ctx = ctx;
        }

        /// <summary>
        /// The bool only picks this overload. Its value is never read, and either value opens the
        /// file at APP_DATABASENAME_DOWNLOADED instead of the local database.
        /// </summary>
        public SQLiteHelper(Context ctx, bool isDownloaded)
            : base(ctx, APP_DATABASENAME_DOWNLOADED, null, APP_DATABASE_VERSION)
        {
            _ctx = ctx;
        }

        /// <summary>
        /// SQLiteOpenHelper calls this only when the file has no schema yet. All five statements
        /// run in order inside one try block. An exception at any of them ends the sequence there,
        /// and the empty catch keeps it from reaching the caller.
        /// </summary>
        public override void OnCreate(SQLiteDatabase db)
        {
            try
            {
                // DocOpis is NOT NULL UNIQUE, so a second document with an existing name is
                // rejected. InsertDocCCFromFileToLocal depends on this: it retries the header with
                // a numbered suffix. CreatedAt is filled with the insert time, and DocIsCC and
                // DocSendStatus start at 0.
                db.ExecSQL(@"CREATE TABLE IF NOT EXISTS DocTable1(
                            DocId INTEGER PRIMARY KEY AUTOINCREMENT,
                            DocOpis NVARCHAR(100) NOT NULL UNIQUE,
                            DocIlosc FLOAT(8),
                            DocTyp NVARCHAR(10),
                            DocIloscZad FLOAT(8),
                            DocDoEksportu BOOL,
                            CreatedAt TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL,
                            DocIsCC INTEGER DEFAULT 0,
                            DocSendStatus INTEGER DEFAULT 0)");

                // Positions belong to a document through DocId1, a plain column that SQLite does
                // not enforce. Table2Id is the row key. Ilosc holds the counted quantity and
                // IloscZad the expected one, which may be NULL. Id1 holds the per-document
                // sequence from GetLastDocOperationId, which GetAllDocPos sorts on.
                db.ExecSQL(@"CREATE TABLE [Table2] (
  [Id1] BIGINT(8), 
  [KodKreskowy1] NVARCHAR(25), 
  [Ilosc] FLOAT(8), 
  [DocId1] BIGINT(8), 
  [Table2Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
  [IloscZad] FLOAT(8))");

                // Keyed by KodKreskowy and declared WITHOUT ROWID, so the barcode is the storage
                // key and a second row with the same barcode is rejected. ClearProductTable
                // repeats this DDL word for word, so both copies must change together.
                db.ExecSQL(@"CREATE TABLE Table1(
  KodKreskowy NVARCHAR(25) NOT NULL, 
  Nazwa NVARCHAR(60), 
  CenaPC FLOAT(8), 
  CenaPC2 FLOAT(8), 
  IloscPC FLOAT(8), 
  Indeks NVARCHAR(40), 
  Jednostka NVARCHAR(10), 
  CenaZaJednostke NVARCHAR(14), 
  Gramatura NVARCHAR(10), 
  Dzielnik FLOAT(8),
  CenaPCMin FLOAT(8), 
  Par1 NVARCHAR(10), 
  Par2 NVARCHAR(10), 
  Kaucja FLOAT(8), 
  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID");

                // TowAlias maps each KodAlias (its primary key) to one Kod. A second row for the
                // same KodAlias is rejected.
                db.ExecSQL(@"CREATE TABLE [TowAlias] (
  [KodAlias] NVARCHAR(25) NOT NULL, 
  [Kod] NVARCHAR(25) NOT NULL, 
  CONSTRAINT [] PRIMARY KEY ([KodAlias]))");

                // Key/value table keyed by Parametr_Name. This class reads and writes fixed keys
                // such as info_last_product, info_weight_formats and info_last_share_usb. Values
                // may be up to 5000 characters by declaration, though SQLite does not enforce that
                // length.
                db.ExecSQL(@"CREATE TABLE [Table1Info] (
  [Parametr_Name] NVARCHAR(20), 
  [Wartosc] NVARCHAR(5000), 
  CONSTRAINT [] PRIMARY KEY ([Parametr_Name]))");
            }
            catch
            {
            }
        }

        /// <summary>
        /// base.OnOpen runs first, and then, only on API level P (Android 9), write-ahead logging
        /// is turned off each time the database opens. Other versions keep the default journal.
        /// UpdateToVersion_511_Android9 also changes the journal mode stored in the file.
        /// </summary>
        public override void OnOpen(SQLiteDatabase db)
        {
            base.OnOpen(db);
            if (Android.OS.Build.VERSION.SdkInt == BuildVersionCodes.P)
            {
                db.DisableWriteAheadLogging();
            }
        }

        /// <summary>
        /// Left empty. With the version fixed at 1 it is never triggered, and column additions for
        /// older files go through the UpdateToVersion_* methods.
        /// </summary>
        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
        }

        public override void OnConfigure(SQLiteDatabase db)
        {
        }

        /// <summary>
        /// Returns document headers with per-document totals from one grouped query. DocTable1 is
        /// LEFT JOINed to Table2, so a document with no positions still appears, with count 0 and
        /// NULL sums. Up to three optional filters are joined: the first present one opens WHERE
        /// and the later ones start with And.
        /// </summary>
        public IList<DocTable1> GetDocsAll(string filterDocOpis = null, DocsOnListEnum docsOnListEnum = DocsOnListEnum.All, DocsOnListBySendStatusEnum docsOnListBySendStatusEnum = DocsOnListBySendStatusEnum.All)
        {
            // Reset first, so the caller gets index 0 when the remembered document name is not in
            // the result.
            Parametry.Par06_last_docid = 0;
            string par06_last_docname = Parametry.Par06_last_docname;

            SQLiteDatabase db = this.ReadableDatabase;

            string filtr = "";
            string filtr2 = "";
            if (!string.IsNullOrEmpty(filterDocOpis))
            {
                // Only a placeholder goes into the SQL. The text is bound at RawQuery wrapped as
                // %text%, for example "abc" becomes "%abc%", so the match is a substring match.
                filtr = " where DocOpis like ?";
            }

            string filtrCC = "";
            if (docsOnListEnum == DocsOnListEnum.Only_CC)
            {
                // The prefix depends on whether the name filter already opened the WHERE clause.
                // Example: no name filter with Only_CC gives " where DocIsCC = 1 ".
                filtrCC = filtr == "" ? " where DocIsCC = 1 " : " And DocIsCC = 1 ";
            }
            else if (docsOnListEnum == DocsOnListEnum.Only_NoCC)
            {
                // Documents whose DocIsCC is NULL, as in older rows, count as not-CC together with
                // those holding 0.
                filtrCC = filtr == "" ? " where ( DocIsCC IS NULL OR DocIsCC = 0 )" : " And ( DocIsCC IS NULL OR DocIsCC = 0 ) ";
            }

            if (docsOnListBySendStatusEnum == DocsOnListBySendStatusEnum.Only_NoSended)
            {
                // String + binds tighter than ==, so this tests the joined filtr + filtrCC string.
                // Example: filterDocOpis "A" and All sets filtr to " where DocOpis like ?", so the
                // And form is chosen.
                filtr2 = filtr + filtrCC == "" ? @" where ( DocSendStatus IS NULL OR DocSendStatus <> 1 ) " : @" And ( DocSendStatus IS NULL OR DocSendStatus <> 1 ) ";
            }
            if (docsOnListBySendStatusEnum == DocsOnListBySendStatusEnum.Only_Sended)
            {
                filtr2 = filtr + filtrCC == "" ? @" where ( DocSendStatus = 1 ) " : @" And ( DocSendStatus = 1 ) ";
            }

            // The All case clears the third filter and adds no send-status condition.
            if (docsOnListBySendStatusEnum == DocsOnListBySendStatusEnum.All)
            {
                filtr2 = @"";
            }

            // The cursor reads below depend on this column order: 0 DocId, 1 DocOpis, 2 DocTyp, 3
            // DocDoEksportu, 4 position count, 5 SUM(Ilosc), 6 SUM(IloscZad), 7 PozZ, 8 PozN, 9
            // DocIsCC, 10 DocSendStatus. PozZ counts positions whose expected and counted
            // quantities are equal. PozN counts those that differ or have no expected quantity.
            // Rows are sorted newest DocId first.
            string sql = @"select DocId, DocOpis, DocTyp, DocDoEksportu, count(DocId1) as DocIloscPoz, SUM(Ilosc) As DocIloscSztuk,
SUM(IloscZad) As DocIloscZadSztuk, SUM(CASE WHEN IloscZad = Ilosc THEN 1 ELSE 0 END) AS PozZ,
SUM(CASE WHEN IloscZad <> Ilosc OR IloscZad IS NULL THEN 1 ELSE 0 END) AS PozN, DocIsCC, DocSendStatus 
from DocTable1
LEFT JOIN Table2 ON(DocId = DocId1)" + filtr + filtrCC + filtr2 + "GROUP BY DocId, DocOpis, DocTyp ORDER BY DocId DESC";

            // Arguments are passed only when a name filter exists, because only then does the SQL
            // contain a placeholder.
            ICursor cursor = db.RawQuery(sql, string.IsNullOrEmpty(filterDocOpis) ? null : new string[] { "%" + filterDocOpis + "%" });

            int kolor = 0;
            bool doeksportu = false;
            // _licznik is the zero-based row index and _lastPos the index of the remembered
            // document. DocOpis is unique, so at most one row can match.
            int _licznik = -1;
            int _lastPos = 0;

            List<DataStructures.DocTable1> all = new List<DataStructures.DocTable1>();

            while (cursor.MoveToNext())
            {
                _licznik++;

                if (cursor.GetString(1) == par06_last_docname)
                {
                    _lastPos = _licznik;
                }

                // Any nonzero DocDoEksportu means the document is marked for export. A NULL is
                // read as 0 by the Android cursor, so it means not marked.
                if (cursor.GetInt(3) == 0)
                    doeksportu = false;
                else
                    doeksportu = true;

                // Kolor 0 when no position has an expected quantity (SUM(IloscZad) is NULL, which
                // includes documents with no positions). Kolor 1 when PozN is 0, meaning every
                // position matches. Otherwise 2. Example: positions (expected 5, counted 5) and
                // (expected NULL, counted 2) give sum 5 and PozN 1, so Kolor 2.
                if (cursor.IsNull(6))
                    kolor = 0;
                else if (cursor.GetInt(8) == 0)
                    kolor = 1;
                else
                    kolor = 2;

                // The expected total comes from column 6 and the counted total from column 5. The
                // properties are filled in the reverse of the SELECT order, and a NULL sum becomes
                // 0.
                all.Add(new DataStructures.DocTable1
                {
                    DocId = cursor.GetInt(0),
                    DocName = cursor.GetString(1),
                    DocType = cursor.GetString(2),
                    DocDoEksportu = doeksportu,
                    DocIleRekordow = cursor.GetInt(4),
                    DocIleZadanychSztuk = cursor.GetFloat(6),
                    DocIleSpisanychSztuk = cursor.GetFloat(5),
                    Kolor = kolor,
                    DocIsCC = cursor.GetInt(9),
                    DocSendStatus = cursor.GetInt(10)
                });
            }

            // Both the cursor and the handle are closed before returning, so the list holds plain
            // values and nothing stays open.
            cursor.Close();
            db.Close();

            // Holds the row index in the returned list, not a DocId, so the screen can scroll to
            // that row.
            Parametry.Par06_last_docid = _lastPos;

            return all;
        }

        /// <summary>
        /// Same query and mapping as GetDocsAll, but without DocIsCC, DocSendStatus and their
        /// filters. It works on files that have not yet received those columns, and the two
        /// properties keep their defaults.
        /// </summary>
        public IList<DocTable1> GetDocsAll_Before54(string filterDocOpis = null)
        {
            Parametry.Par06_last_docid = 0;
            string par06_last_docname = Parametry.Par06_last_docname;

            SQLiteDatabase db = this.ReadableDatabase;

            string filtr = "";
            if (!string.IsNullOrEmpty(filterDocOpis))
            {
                filtr = " where DocOpis like ?";
            }

            string sql = @"select DocId, DocOpis, DocTyp, DocDoEksportu, count(DocId1) as DocIloscPoz, SUM(Ilosc) As DocIloscSztuk,
SUM(IloscZad) As DocIloscZadSztuk, SUM(CASE WHEN IloscZad = Ilosc THEN 1 ELSE 0 END) AS PozZ,
SUM(CASE WHEN IloscZad <> Ilosc OR IloscZad IS NULL THEN 1 ELSE 0 END) AS PozN
from DocTable1
LEFT JOIN Table2 ON(DocId = DocId1)" + filtr + @"GROUP BY DocId, DocOpis, DocTyp ORDER BY DocId DESC";

            ICursor cursor = db.RawQuery(sql, string.IsNullOrEmpty(filterDocOpis) ? null : new string[] { "%" + filterDocOpis + "%" });

            int kolor = 0;
            bool doeksportu = false;
            int _licznik = -1;
            int _lastPos = 0;

            List<DataStructures.DocTable1> all = new List<DataStructures.DocTable1>();

            while (cursor.MoveToNext())
            {
                _licznik++;

                if (cursor.GetString(1) == par06_last_docname)
                {
                    _lastPos = _licznik;
                }

                if (cursor.GetInt(3) == 0)
                    doeksportu = false;
                else
                    doeksportu = true;

                if (cursor.IsNull(6))
                    kolor = 0;
                else if (cursor.GetInt(8) == 0)
                    kolor = 1;
                else
                    kolor = 2;

                all.Add(new DataStructures.DocTable1
                {
                    DocId = cursor.GetInt(0),
                    DocName = cursor.GetString(1),
                    DocType = cursor.GetString(2),
                    DocDoEksportu = doeksportu,
                    DocIleRekordow = cursor.GetInt(4),
                    DocIleZadanychSztuk = cursor.GetFloat(6),
                    DocIleSpisanychSztuk = cursor.GetFloat(5),
                    Kolor = kolor
                });
            }

            cursor.Close();
            db.Close();

            Parametry.Par06_last_docid = _lastPos;

            return all;
        }

        // ########################################################################################

        public void Update()  // pozostałość do uaktualnienia bazy jre w starszych wersjach Mobile Invo
        {
            // Adds DocDoEksportu only when DocTable1 has exactly five columns. The count comes
            // from a SELECT * cursor, whose ColumnCount is known even when no row exists.
            // GetDocCount calls this every time, so it must stay harmless when the column is
            // already there; any exception is swallowed.
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                string sql = "select * from DocTable1 ORDER BY DocId DESC LIMIT 1";
                ICursor cursor = db.RawQuery(sql, null);

                // Five columns is the shape before DocDoEksportu. Every other count, including the
                // nine columns OnCreate makes today, leaves the table unchanged, so repeated calls
                // do nothing.
                if (cursor.ColumnCount == 5)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(@"alter table DocTable1 add column DocDoEksportu BOOL default false");
                    db2.Close();
                }

                cursor.Close();
                db.Close();
            }
            catch
            {
            }
        }

        public void UpdateToVersion_54()  // pozostałość do uaktualnienia bazy jre w starszych wersjach Mobile Invo
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                string sql1 = "pragma table_info('DocTable1')";
                ICursor cursor1 = db.RawQuery(sql1, null);
                bool unikalna_kolumna = false;
                bool unikalna_kolumna2 = false;
                if (cursor1 != null)
                {
                    // MoveToFirst followed by a MoveToNext loop starts checking at the second
                    // column. The first column of DocTable1 is DocId, so neither name sought here
                    // can be skipped.
                    cursor1.MoveToFirst();
                    int nameIndex = cursor1.GetColumnIndex("name");
                    while (cursor1.MoveToNext())
                    {
                        if (cursor1.GetString(nameIndex) == "CreatedAt")
                        {
                            unikalna_kolumna = true;
                        }
                        if (cursor1.GetString(nameIndex) == "DocIsCC")
                        {
                            unikalna_kolumna2 = true;
                        }
                    }
                    cursor1.Close();
                }

                if (unikalna_kolumna == false)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    // Added without a default. SQLite does not accept CURRENT_TIMESTAMP as the
                    // default of a column added by ALTER TABLE, so rows already in the table keep
                    // NULL here.
                    db2.ExecSQL(@"alter table DocTable1 add column CreatedAt TIMESTAMP");
                    db2.Close();
                }

                if (unikalna_kolumna2 == false)
                {
                    SQLiteDatabase db3 = this.WritableDatabase;
                    // Default 0 makes existing documents read as not-CC, which matches the
                    // Only_NoCC filter in GetDocsAll.
                    db3.ExecSQL(@"alter table DocTable1 add column DocIsCC INTEGER default 0");
                    db3.Close();
                }

                db.Close();
            }
            catch (Exception ex)
            {
                // The message is only stored in a local, so failures never reach the caller and
                // the database stays as it was.
                string _error = ex.Message;
            }
        }

        /// <summary>
        /// Same pattern as UpdateToVersion_54 for DocSendStatus. The default 0 makes existing
        /// documents fall under Only_NoSended, because GetDocsAll treats only the value 1 as sent.
        /// </summary>
        public void UpdateToVersion_510()  // pozostałość do uaktualnienia bazy jre w starszych wersjach Mobile Invo
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                string sql1 = "pragma table_info('DocTable1')";
                ICursor cursor1 = db.RawQuery(sql1, null);
                bool unikalna_kolumna = false;

                if (cursor1 != null)
                {
                    cursor1.MoveToFirst();
                    int nameIndex = cursor1.GetColumnIndex("name");
                    while (cursor1.MoveToNext())
                    {
                        if (cursor1.GetString(nameIndex) == "DocSendStatus")
                        {
                            unikalna_kolumna = true;
                        }
                    }
                    cursor1.Close();
                }

                if (unikalna_kolumna == false)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(@"alter table DocTable1 add column DocSendStatus INTEGER default 0");
                    db2.Close();
                }

                db.Close();
            }
            catch (Exception ex)
            {
                string _error = ex.Message;
            }
        }

        public void UpdateToVersion_511_Android9()
        {
            try
            {
                SQLiteDatabase db = this.WritableDatabase;

                string _workJournalMode = string.Empty;
                string sql1 = "pragma journal_mode";
                ICursor cursor1 = db.RawQuery(sql1, null);
                if (cursor1 != null)
                {
                    cursor1.MoveToFirst();
                    _workJournalMode = cursor1.GetString(0);
                    cursor1.Close();
                }
                if (_workJournalMode == "wal")
                {
                    sql1 = "pragma journal_mode=delete";
                    ICursor cursor2 = db.RawQuery(sql1, null);
                    cursor2.MoveToFirst();
                    cursor2.Close();
                }

                db.Close();
            }
            catch (Exception ex)
            {
                string _error = ex.Message;
            }
        }

        /// <summary>
        /// Creates Table2Extend if it is absent, then adds CodeInBase when an older Table2Extend
        /// lacks it. IF NOT EXISTS and the column check together make the method safe to run more
        /// than once.
        /// </summary>
        public void UpdateToVersion_5132()
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                // Extra rows per document keyed by DocId and carrying the tag fields. DeleteDoc
                // removes them with their document, and getTable2ExtendPosByDocIdAndEpc looks them
                // up by TagEPC.
                db.ExecSQL(@"CREATE TABLE IF NOT EXISTS [Table2Extend] (
  [DocId] BIGINT(8), 
  [Table2Id] BIGINT(8),
  [TagEPC] NVARCHAR(60),
  [TagTID] NVARCHAR(60),
  [TagEpcDecode] NVARCHAR(60),
  [CodeInBase] NVARCHAR(25))");

                string sql1 = "pragma table_info('Table2Extend')";
                ICursor cursor1 = db.RawQuery(sql1, null);
                bool unikalna_kolumna = false;

                if (cursor1 != null)
                {
                    cursor1.MoveToFirst();
                    int nameIndex = cursor1.GetColumnIndex("name");
                    // The loop starts at the second column. CodeInBase is declared last, so it is
                    // always examined.
                    while (cursor1.MoveToNext())
                    {
                        if (cursor1.GetString(nameIndex) == "CodeInBase")
                        {
                            unikalna_kolumna = true;
                        }
                    }
                    cursor1.Close();
                }

                if (unikalna_kolumna == false)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(@"alter table Table2Extend add column CodeInBase NVARCHAR(25)");
                    db2.Close();
                }

                db.Close();
            }
            catch (Exception ex)
            {
                string _error = ex.Message;
            }
        }

        /// <summary>
        /// Detects a ten-column Table1 and adds CenaPCMin, Par1 and Par2, giving 13 columns. It
        /// must run before UpdateToVersion_51331, which adds Kaucja only at exactly 13 columns, for
        /// a ten-column file to reach the full 14.
        /// </summary>
        public void UpdateToVersion_5139()  // pozostałość do uaktualnienia bazy jre w starszych wersjach Mobile Invo
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                string sql = "select * from Table1 ORDER BY KodKreskowy DESC LIMIT 1";
                ICursor cursor = db.RawQuery(sql, null);

                if (cursor.ColumnCount == 10)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(@"alter table Table1 add column CenaPCMin FLOAT(8) default NULL");
                    db2.ExecSQL(@"alter table Table1 add column Par1 NVARCHAR(10) default NULL");
                    db2.ExecSQL(@"alter table Table1 add column Par2 NVARCHAR(10) default NULL");
                    db2.Close();
                }

                cursor.Close();
                db.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds Kaucja only to a 13-column Table1, so a table recreated by ClearProductTable with
        /// all 14 columns is left alone.
        /// </summary>
        public void UpdateToVersion_51331()  // pozostałość do uaktualnienia bazy jre w starszych wersjach Mobile Invo
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;

                string sql = "select * from Table1 ORDER BY KodKreskowy DESC LIMIT 1";
                ICursor cursor = db.RawQuery(sql, null);

                if (cursor.ColumnCount == 13)
                {
                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(@"alter table Table1 add column Kaucja FLOAT(8) default NULL");
                    db2.Close();
                }

                cursor.Close();
                db.Close();
            }
            catch
            {
            }
        }

        // ########################################################################################
        // #############################  Pobiera ostatni czas UpdateProduct ######################
        public string GetLastProductsUpdateTimeStamp()
        {
            // "?" stays the result when there is no row or the stored value is NULL, so callers
            // can show it as "unknown".
            string _oResult = "?";
            SQLiteDatabase db = this.ReadableDatabase;

            // SQLite table names are case-insensitive, so Table1info here is the Table1Info table.
            string sql = @"select Wartosc from Table1info where Parametr_Name = 'info_last_product'";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst() && !cursor.IsNull(0))
                {
                    _oResult = cursor.GetString(0);
                }
                cursor.Close();
            }
            return _oResult;
        }

        // ########################################################################################
        // ## Pobiera identyfikatory formatów kodów wagowych zapisane w Table1Info ####
        public string GetWeightBarcodeFormats()
        {
            string _oResult = "?";
            SQLiteDatabase db = this.ReadableDatabase;

            // Same pattern as GetLastProductsUpdateTimeStamp, under the key info_weight_formats.
            // The text is returned as stored, and this method does not interpret it.
            string sql = @"select Wartosc from Table1info where Parametr_Name = 'info_weight_formats'";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst() && !cursor.IsNull(0))
                {
                    _oResult = cursor.GetString(0);
                }
                cursor.Close();
            }
            return _oResult;
        }

        // ########################################################################################

        public string GetDocCount()
        {
            // Runs the DocDoEksportu column check before counting, so the column exists for the
            // export queries that follow. Returns the count as text, or "0" when no row comes
            // back.
            Update();
            string _izm_str = "0";

            SQLiteDatabase db = this.ReadableDatabase;

            string sql = "select count () from DocTable1";
            ICursor cursor = db.RawQuery(sql, null);

            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                {
                    _izm_str = cursor.GetInt(0).ToString();
                }

                cursor.Close();
            }

            return _izm_str;
        }

        public int GetDocsToExportCount()
        {
            int _izm_count = 0;

            SQLiteDatabase db = this.ReadableDatabase;

            // Counts documents whose flag equals 1, the value UpdateDocDoEksportu_Simple writes
            // for true.
            string sql = "select count () from DocTable1 where DocDoEksportu = 1";
            ICursor cursor = db.RawQuery(sql, null);

            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                {
                    _izm_count = cursor.GetInt(0);
                }

                cursor.Close();
            }

            return _izm_count;
        }

        public string GetTowaryCount()
        {
            string _izm_str = "0";

            SQLiteDatabase db = this.ReadableDatabase;

            string sql = "select count () from Table1";
            ICursor cursor = db.RawQuery(sql, null);

            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                {
                    _izm_str = cursor.GetInt(0).ToString();
                }

                cursor.Close();
            }

            return _izm_str;
        }

        // ############################ Czyta pojedynczą wartość z SQLite ######################
        public string GetSQLiteUniversal(string sql)
        {
            // Runs the caller's complete SQL with no bound arguments and returns column 0 of the
            // first row as text. It returns "?" when the query yields no row. The cursor is closed
            // here, but the handle stays open.
            string _oResult = "?";
            SQLiteDatabase db = this.ReadableDatabase;

            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                {
                    _oResult = cursor.GetString(0);
                }
                cursor.Close();
            }
            return _oResult;
        }

        /// <summary>
        /// Same aggregation as GetDocsAll for a single DocId, without the DocDoEksportu column.
        /// Every later index moves down by one: 4 is the counted sum, 5 the expected sum and 7 is
        /// PozN. DocId is the primary key, so the list has zero or one element.
        /// </summary>
        public IList<DocTable1> GetDocById(int doc_id)
        {
            SQLiteDatabase db = this.ReadableDatabase;

            string sql = "select DocId, DocOpis, DocTyp, count(DocId1) as DocIloscPoz, SUM(Ilosc) As DocIloscSztuk,\r\n" +
            "SUM(IloscZad) As DocIloscZadSztuk, SUM(CASE WHEN IloscZad = Ilosc THEN 1 ELSE 0 END) AS PozZ,\r\n" +
            "SUM(CASE WHEN IloscZad <> Ilosc OR IloscZad IS NULL THEN 1 ELSE 0 END) AS PozN\r\n" +
            "from DocTable1\r\n" +
            "LEFT JOIN Table2 ON(DocId = DocId1)\r\n" +
            "WHERE DocId = " + doc_id.ToString() + " GROUP BY DocId, DocOpis, DocTyp ORDER BY DocId DESC";

            ICursor cursor = db.RawQuery(sql, null);

            int kolor = 0;

            List<DataStructures.DocTable1> all = new List<DataStructures.DocTable1>();

            while (cursor.MoveToNext())
            {
                // Same rule as GetDocsAll on the shifted columns. Kolor 0 with no expected
                // quantities, 1 when no position differs, otherwise 2.
                if (cursor.IsNull(5))
                    kolor = 0;
                else if (cursor.GetInt(7) == 0)
                    kolor = 1;
                else
                    kolor = 2;

                all.Add(new DataStructures.DocTable1
                {
                    DocId = cursor.GetInt(0),
                    DocName = cursor.GetString(1),
                    DocType = cursor.GetString(2),
                    DocIleRekordow = cursor.GetInt(3),
                    DocIleZadanychSztuk = cursor.GetFloat(5),
                    DocIleSpisanychSztuk = cursor.GetFloat(4),
                    Kolor = kolor
                });
            }

            cursor.Close();
            db.Close();

            return all;
        }

        /// <summary>
        /// Returns the positions of one document in one of four SQL shapes. Shape 0 lists rows
        /// plainly and shape 1 adds a text search. Shape 2 groups codes, and shape 3 groups them
        /// and adds the search. It also stores in Parametry.Par06_last_docposition the list index
        /// of the code remembered by GetReadCodeInfo.
        /// </summary>
        public IList<Table_ReadDocPositionInfo> GetAllDocPos(int doc_id, string szukany, bool? isSortingApiOrFileExport = null)
        {
            // Shown as Nazwa for positions whose barcode has no product row in Table1.
            string b_brak_nazwy = "? " + _ctx.GetString(Resource.String.b_spojnik2);
            Parametry.Par06_last_docposition = 0;

            SQLiteDatabase db = this.ReadableDatabase;

            string _sql = "";

            int list_variation = 0;
            string _filter = "";
            string _sortingCondition = "";
            string[] _args = null;
            // An explicit argument overrides the global sort setting, and null falls back to
            // Parametry.Par07_sortujpoodczycie.
            bool _par07_sortujpoodczycie = isSortingApiOrFileExport ?? Parametry.Par07_sortujpoodczycie;

            // The four conditions cover every combination, so exactly one shape is chosen. A null
            // szukany is not equal to "", so it takes a search shape, and the pattern becomes
            // "%%", which matches any non-NULL KodKreskowy1 or Nazwa.
            if (szukany == "" && Parametry.Par02_grupuj == false)
            {
                list_variation = 0;
                if (_par07_sortujpoodczycie)
                {
                    // Sorting on Id1 descending puts the most recently touched positions first. A
                    // NULL Id1 is counted as 0, so rows that never got a sequence number go last.
                    // Without this setting, SQLite's own row order is used.
                    _sortingCondition = " order by case when Id1 is null then 0 else Id1 end DESC";
                }
            }
            else if (szukany != "" && Parametry.Par02_grupuj == false)
            {
                list_variation = 1;
                if (_par07_sortujpoodczycie)
                {
                    _sortingCondition = " order by case when Id1 is null then 0 else Id1 end DESC";
                }
            }
            else if (szukany == "" && Parametry.Par02_grupuj)
            {
                list_variation = 2;
            }
            else if (szukany != "" && Parametry.Par02_grupuj)
            {
                list_variation = 3;
            }

            if (Parametry.Par03_tylkoniezgodne)
            {
                // Keeps only positions whose counted quantity differs from the expected one or
                // that have no expected quantity. It starts with And because every shape already
                // has a WHERE on DocId1.
                _filter = " And ((Ilosc <> IloscZad) or (IloscZad is null))";
            }

            if (list_variation == 0)
            {
                _sql = @"select IloscZad, Ilosc, KodKreskowy1, Nazwa, Indeks, Table2Id from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                    + doc_id.ToString() + _filter + _sortingCondition;
            }

            if (list_variation == 1)
            {
                _sql = @"select IloscZad, Ilosc, KodKreskowy1, Nazwa, Indeks, Table2Id  from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                + doc_id.ToString() + @" and ( KodKreskowy1 like ? or Nazwa like ? )" + _filter + _sortingCondition;
                // The same pattern is bound twice, once for each placeholder: barcode and name.
                _args = new string[] { "%" + szukany + "%", "%" + szukany + "%" };
            }

            if (list_variation == 2)
            {
                // The group key drops the last four characters of the code, so codes differing
                // only there are merged, with both quantities summed. Example: "1234567890123"
                // becomes "123456789". Codes of four characters or fewer give an empty key and are
                // split only by Nazwa. Table2Id is returned as 0 because a group has no single
                // row.
                _sql = @"select SUM(IloscZad) As IloscZad, SUM(Ilosc) As Ilosc, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS KodKreskowy1, Nazwa, Indeks, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS AGroup, 0 As Table2Id from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                + doc_id.ToString() + _filter + " Group By AGroup, Nazwa";
            }

            if (list_variation == 3)
            {
                _sql = @"select SUM(IloscZad) As IloscZad, SUM(Ilosc) As Ilosc, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS KodKreskowy1, Nazwa, Indeks, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS AGroup, 0 As Table2Id from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = " +
doc_id.ToString() + @" and ( KodKreskowy1 like ? or Nazwa like ? )" + _filter + " Group By AGroup, Nazwa";
                _args = new string[] { "%" + szukany + "%", "%" + szukany + "%" };
            }

            // _args stays null for shapes 0 and 2, which have no placeholders.
            ICursor cursor = db.RawQuery(_sql, _args);

            List<Table_ReadDocPositionInfo> all = new List<Table_ReadDocPositionInfo>();

            string _tmp_name = "";
            string _par06_last_kod = Parametry.Par06_last_kod;
            int _kolor = 0;

            int _licznik = -1;
            int _lastPos = 0;
            bool _klamra = false;

            while (cursor.MoveToNext())
            {
                _licznik++;
                // Finds the remembered code in column 2, which holds the shortened code in the
                // grouped shapes. When sorting by read order the first match is kept, which is the
                // most recent, otherwise the last match. _klamra records that one match has been
                // seen.
                if (cursor.GetString(2) == _par06_last_kod)
                {
                    if (_par07_sortujpoodczycie == true)
                    {
                        if (_klamra == false)
                        {
                            _lastPos = _licznik;
                        }
                    }
                    else
                    {
                        _lastPos = _licznik;
                    }
                    _klamra = true;
                }

                // Nazwa is NULL when the LEFT JOIN found no product, so the missing-name text is
                // shown instead.
                if (cursor.IsNull(3))
                {
                    _tmp_name = b_brak_nazwy;
                }
                else
                {
                    _tmp_name = cursor.GetString(3);
                }

                // Kolor 0 when no expected quantity is set, 1 when counted equals expected, 2 when
                // expected is larger (items missing), 3 when more were counted than expected.
                // Example: expected 10, counted 7 gives 2.
                if (cursor.IsNull(0))
                {
                    _kolor = 0;
                }
                else if (cursor.GetFloat(0) == cursor.GetFloat(1))
                {
                    _kolor = 1;
                }
                else if (cursor.GetFloat(0) > cursor.GetFloat(1))
                {
                    _kolor = 2;
                }
                else
                {
                    _kolor = 3;
                }

                // IloscRoznica is counted minus expected. A NULL expected quantity reads as 0
                // here, so the difference equals the counted quantity, while IloscZadana itself
                // stays null.
                all.Add(new Table_ReadDocPositionInfo
                {
                    IloscZadana = cursor.IsNull(0) ? new float?() : cursor.GetFloat(0),
                    IloscSpisana = cursor.GetFloat(1),
                    IloscRoznica = cursor.GetFloat(1) - cursor.GetFloat(0),
                    KodKreskowy = cursor.GetString(2),
                    Nazwa = _tmp_name,
                    Indeks = cursor.GetString(4),
                    Table2Id = cursor.GetInt(cursor.GetColumnIndex("Table2Id")),
                    Kolor = _kolor
                });
            }

            cursor.Close();
            db.Close();

            // Stores the index in the returned list, for scrolling, not a Table2Id.
            Parametry.Par06_last_docposition = _lastPos;

            return all;
        }

        /// <summary>
        /// Looks up one product by its exact barcode. KodKreskowy is the primary key, so at most
        /// one row comes back. When none does, one placeholder row is added below, so the result
        /// always has exactly one element. The nullable prices and deposit stay null instead of
        /// becoming 0.
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetReadCodeInfoSimple(string szukany_kod, int doc_id, string komunikat)
        {
            string b_brak_nazwy = "? " + _ctx.GetString(Resource.String.b_spojnik2);

            SQLiteDatabase db = this.ReadableDatabase;

            string szukany_kod2 = "";

            if (szukany_kod.Length > 4)
            {
                szukany_kod2 = szukany_kod.Substring(0, szukany_kod.Length - 4);
            }
            else
            {
                szukany_kod2 = szukany_kod;
            }

            string sql = @"select KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC, Indeks, Jednostka, Dzielnik, CenaZaJednostke, Gramatura, CenaPCMin, Par1, Par2, Kaucja from TABLE1 WHERE KodKreskowy = ?";

            ICursor cursor = db.RawQuery(sql, new string[] { szukany_kod });

            int kolor = 0;

            List<Table_ReadCodeInfoSimple> all = new List<Table_ReadCodeInfoSimple>();

            string _tmp_name = "";
            string _tmp_barcode = "";
            string _tmp_Index = "";

            float? _tmp_CenaPCMin = null;
            float? _tmp_CenaPC = null;
            float? _tmp_KaucjaWartosc = null;

            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(0))
                {
                    _tmp_barcode = szukany_kod;
                }
                else
                {
                    _tmp_barcode = cursor.GetString(0);
                }

                // The missing-name text is used only when Nazwa is NULL and a barcode is known.
                // Otherwise the stored name is returned, which may be null.
                if (cursor.IsNull(1) && _tmp_barcode != "")
                {
                    _tmp_name = b_brak_nazwy;
                }
                else
                {
                    _tmp_name = cursor.GetString(1);
                }

                // The nullable fields are declared outside the loop, which is harmless here
                // because the query returns at most one row.
                if (!cursor.IsNull(5))
                {
                    _tmp_Index = cursor.GetString(5);
                }

                if (!cursor.IsNull(10))
                {
                    _tmp_CenaPCMin = cursor.GetFloat(10);
                }

                if (!cursor.IsNull(2))
                {
                    _tmp_CenaPC = cursor.GetFloat(2);
                }

                if (!cursor.IsNull(13))
                {
                    _tmp_KaucjaWartosc = cursor.GetFloat(13);
                }

                all.Add(new Table_ReadCodeInfoSimple
                {
                    KodKreskowy = _tmp_barcode,
                    Nazwa = _tmp_name,
                    CenaPC = _tmp_CenaPC,
                    CenaPC2 = cursor.GetFloat(3),
                    IloscPC = cursor.GetFloat(4),
                    Indeks = _tmp_Index,
                    Jednostka = cursor.GetString(6),
                    Dzielnik = cursor.GetFloat(7),
                    CenaZaJednostke = cursor.GetString(8),
                    Gramatura = cursor.GetString(9),
                    CenaPCMin = _tmp_CenaPCMin,
                    Par1 = cursor.GetString(11),
                    Par2 = cursor.GetString(12),
                    Kaucja = _tmp_KaucjaWartosc,
                    Komunikat = komunikat,
                    Kolor = kolor
                });
            }

            cursor.Close();
            db.Close();

            // Fallback row: a non-empty code gets the missing-name text, while an empty code gets
            // an empty name, so a blank scan shows nothing.
            if (all.Count == 0)
            {
                if (szukany_kod != "")
                {
                    all.Add(new Table_ReadCodeInfoSimple
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = b_brak_nazwy,
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
                else
                {
                    all.Add(new Table_ReadCodeInfoSimple
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
            }

            return all;
        }

        /// <summary>
        /// metoda służy do produktów do wyszukiwania w magazynie produktów, pod scenariusz wyszukiwania wielowyrazowego
        /// </summary>
        /// <param name="szukana_fraza"></param>
        /// <param name="limit">Limit wyników, po przekroczeniu wyników, kolejne będą ciete i wyniki się nie załadują</param>
        /// <returns></returns>
        public IList<Table_ReadCodeInfoSimple> GetProductsSearch(string[] szukana_fraza, int limit)
        {
            // Every non-empty word must occur in at least one of barcode, name or index, so
            // columns are joined with Or and words with And. At most limit rows are returned. Both
            // a null array and an array of only empty words return an empty list without opening
            // the database.
            List<Table_ReadCodeInfoSimple> all = new List<Table_ReadCodeInfoSimple>();

            if (szukana_fraza == null || szukana_fraza.Length == 0)
            {
                return all;
            }

            SQLiteDatabase db = this.ReadableDatabase;

            string _szukanaFraza = "";
            List<string> _args = new List<string>();

            for (int i = 0; i < szukana_fraza.Length; i++)
            {
                if (string.IsNullOrEmpty(szukana_fraza[i]))
                {
                    continue;
                }
                // Only a word after an earlier condition starts with " And ", so empty words
                // before it (e.g. a leading space) leave the clause valid.
                if (_szukanaFraza != "")
                {
                    _szukanaFraza += " And ";
                }

                // Three placeholders per word, each bound to the same %word% pattern in the same
                // order. Example: words "abc" and "12" give two bracketed groups joined by And and
                // six arguments. A "%" or "_" typed by the user acts as a LIKE wildcard.
                _szukanaFraza += "(KodKreskowy like ? Or Nazwa like ? Or Indeks like ?)";
                string _wzorzec = "%" + szukana_fraza[i] + "%";
                _args.Add(_wzorzec);
                _args.Add(_wzorzec);
                _args.Add(_wzorzec);
            }

            // Every word was empty, so no WHERE condition exists, and the method returns an empty
            // list.
            if (string.IsNullOrEmpty(_szukanaFraza))
            {
                return all;
            }

            // The limit is written into the SQL as a number. SQLite treats a negative LIMIT as no
            // limit.
            string sql = @"select KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC, Indeks, Jednostka, Dzielnik, CenaZaJednostke, Gramatura from TABLE1 WHERE " + _szukanaFraza + " limit " + limit.ToString();

            ICursor cursor = db.RawQuery(sql, _args.ToArray());

            int kolor = 0;

            string _tmp_name = "";
            string _tmp_barcode = "";
            string _tmp_Index = "";

            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(0))
                {
                    _tmp_barcode = "?";
                }
                else
                {
                    _tmp_barcode = cursor.GetString(0);
                }

                if (cursor.IsNull(1) && _tmp_barcode != "")
                {
                    _tmp_name = "?";
                }
                else
                {
                    _tmp_name = cursor.GetString(1);
                }

                if (!cursor.IsNull(5))
                {
                    _tmp_Index = cursor.GetString(5);
                }
                else
                {
                    _tmp_Index = "";
                }

                // Prices and quantities are read straight with GetFloat, so a NULL becomes 0 here,
                // unlike GetReadCodeInfoSimple, which keeps null.
                all.Add(new Table_ReadCodeInfoSimple
                {
                    KodKreskowy = _tmp_barcode,
                    Nazwa = _tmp_name,
                    CenaPC = cursor.GetFloat(2),
                    CenaPC2 = cursor.GetFloat(3),
                    IloscPC = cursor.GetFloat(4),
                    Indeks = _tmp_Index,
                    Jednostka = cursor.GetString(6),
                    Dzielnik = cursor.GetFloat(7),
                    CenaZaJednostke = cursor.GetString(8),
                    Gramatura = cursor.GetString(9),
                    Komunikat = string.Empty,
                    Kolor = kolor
                });
            }

            cursor.Close();
            db.Close();

            return all;
        }

        /// <summary>
        /// Builds the scan view for one code in one document. It reads the counted and expected
        /// quantities of that exact code, the total counted for all codes sharing its prefix, and
        /// the product's data from Table1. The code is then saved as Parametry.Par06_last_kod for
        /// GetAllDocPos.
        /// </summary>
        public IList<Table_ReadCodeInfo> GetReadCodeInfo(string szukany_kod, int doc_id, string komunikat)
        {
            string b_brak_nazwy = "? " + _ctx.GetString(Resource.String.b_spojnik2);

            SQLiteDatabase db = this.ReadableDatabase;

            string szukany_kod2 = "";

            // Prefix rule matching the grouping in GetAllDocPos: codes longer than four characters
            // drop their last four. Example: "5901234123457" gives "590123412", bound below as
            // "590123412%".
            if (szukany_kod.Length > 4)
            {
                szukany_kod2 = szukany_kod.Substring(0, szukany_kod.Length - 4);
            }
            else
            {
                szukany_kod2 = szukany_kod;
            }

            // Arguments go in this order: the exact code twice for the two CASE sums, the prefix
            // pattern for the position join, then the exact code for the product join. The query
            // has aggregates and no GROUP BY, so it yields one row. When the document does not
            // exist, the plain columns in that row are NULL.
            string sql = @"select KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC, Indeks, SUM(CASE WHEN KodKreskowy1 = ? THEN Ilosc ELSE NULL END) as Ilosc, SUM(CASE WHEN KodKreskowy1 = ? THEN IloscZad ELSE NULL END) as IloscZad, SUM(Ilosc) AS SKANGR, CenaZaJednostke, Jednostka from DocTable1 LEFT JOIN Table2 ON (KodKreskowy1 like ? and DocId1 = "
                + doc_id.ToString() + ") LEFT JOIN TABLE1 ON (KodKreskowy = ?) where DocId = " + doc_id.ToString();

            ICursor cursor = db.RawQuery(sql, new string[] { szukany_kod, szukany_kod, szukany_kod2 + "%", szukany_kod });

            int kolor = 0;

            List<Table_ReadCodeInfo> all = new List<Table_ReadCodeInfo>();

            string _tmp_name = "";
            string _tmp_barcode = "";
            string _tmp_Index = "";

            string _tmp_IloscSpisana = "";
            string _tmp_IloscZadana = "";
            string _tmp_IloscSpisanaGrupa = "";
            string _tmp_CenaZaJednostke = "";
            string _tmp_Jednostka = "";

            float? _tmp_CenaPC = null;
            float? _tmp_CenaPC2 = null;
            float? _tmp_IloscPC = null;

            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(0))
                {
                    _tmp_barcode = szukany_kod;
                }
                else
                {
                    _tmp_barcode = cursor.GetString(0);
                }

                if (cursor.IsNull(1) && _tmp_barcode != "")
                {
                    _tmp_name = b_brak_nazwy;
                }
                else
                {
                    _tmp_name = cursor.GetString(1);
                }

                if (!cursor.IsNull(5))
                {
                    _tmp_Index = cursor.GetString(5);
                }

                // Quantities are returned as text, and an empty string means there is no value.
                if (!cursor.IsNull(6))
                {
                    _tmp_IloscSpisana = cursor.GetFloat(6).ToString();
                }

                // Kolor 0 when the expected or the counted quantity is missing, 1 when they are
                // equal, 2 when expected is larger, 3 when counted is larger. Example: expected 3,
                // counted 5 gives 3.
                if (!cursor.IsNull(7))
                {
                    _tmp_IloscZadana = cursor.GetFloat(7).ToString();
                    if (!cursor.IsNull(6))
                    {
                        if (cursor.GetFloat(6) == cursor.GetFloat(7))
                            kolor = 1;
                        else if (cursor.GetFloat(7) > cursor.GetFloat(6))
                            kolor = 2;
                        else
                            kolor = 3;
                    }
                    else
                        kolor = 0;
                }
                else
                    kolor = 0;

                if (!cursor.IsNull(8))
                {
                    _tmp_IloscSpisanaGrupa = cursor.GetFloat(8).ToString();
                }

                if (!cursor.IsNull(2))
                {
                    _tmp_CenaPC = cursor.GetFloat(2);
                }

                if (!cursor.IsNull(3))
                {
                    _tmp_CenaPC2 = cursor.GetFloat(3);
                }

                if (!cursor.IsNull(4))
                {
                    _tmp_IloscPC = cursor.GetFloat(4);
                }

                if (!cursor.IsNull(9))
                {
                    _tmp_CenaZaJednostke = cursor.GetString(9);
                }

                if (!cursor.IsNull(10))
                {
                    _tmp_Jednostka = cursor.GetString(10);
                }

                all.Add(new Table_ReadCodeInfo
                {
                    KodKreskowy = _tmp_barcode,
                    Nazwa = _tmp_name,
                    CenaPC = _tmp_CenaPC,
                    CenaPC2 = _tmp_CenaPC2,
                    IloscPC = _tmp_IloscPC,
                    Indeks = _tmp_Index,
                    CenaZaJednostke = _tmp_CenaZaJednostke,
                    Jednostka = _tmp_Jednostka,
                    IloscSpisana = _tmp_IloscSpisana,
                    IloscZadana = _tmp_IloscZadana,
                    IloscSpisanaGrupa = _tmp_IloscSpisanaGrupa,
                    Komunikat = komunikat,
                    Kolor = kolor
                });
            }

            cursor.Close();
            db.Close();

            // Remembered for GetAllDocPos, which looks for this code when it sets the scroll
            // position.
            Parametry.Par06_last_kod = szukany_kod;

            if (all.Count == 0)
            {
                if (szukany_kod != "")
                {
                    all.Add(new Table_ReadCodeInfo
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = b_brak_nazwy,
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
                else
                {
                    all.Add(new Table_ReadCodeInfo
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
            }

            return all;
        }

        /// <summary>
        /// Inserts only DocOpis and DocTyp, and the table supplies the other defaults. It returns
        /// the new DocId, or -1 when SQLite rejects the row, as with a duplicate DocOpis. The value
        /// is cast from long to int.
        /// </summary>
        public int AddNewDoc(DocTable1 documentHeader)
        {
            int _ret = 0;
            SQLiteDatabase db = this.WritableDatabase;

            ContentValues _value1 = new ContentValues();

            _value1.Put("DocOpis", documentHeader.DocName);
            _value1.Put("DocTyp", documentHeader.DocType);

            long _z = db.Insert("DocTable1", null, _value1);
            _ret = (int)_z;
            return _ret;
        }

        /// <summary>
        /// Picks products whose Indeks, Jednostka and CenaZaJednostke, each cut at its first '#',
        /// equal the header's person, department and location. Each value is bound twice, and an
        /// empty header value turns its condition off. Example: an Indeks of "A12#x" is compared as
        /// "A12".
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetProductsEwidST(DocTable1ForEwidST docHeaderEwidST)
        {
            SQLiteDatabase db = this.ReadableDatabase;

            string sql = @"select KodKreskowy, IloscPC, Indeks from Table1
where 
(case instr (Indeks,'#')
  when 0 then Indeks
  else substr(Indeks,1, instr (Indeks,'#')-1) 
end = ?
or ? =''
)
and 
(case instr (Jednostka,'#')
  when 0 then Jednostka
  else substr(Jednostka,1, instr (Jednostka,'#')-1) 
end = ?
or ? =''
)
and 
(case instr (CenaZaJednostke,'#')
  when 0 then CenaZaJednostke
  else substr(CenaZaJednostke,1, instr (CenaZaJednostke,'#')-1) 
end = ?
or ? =''
)";

            ICursor cursor = db.RawQuery(sql, new string[]
            {
                docHeaderEwidST.DocPerson,
                docHeaderEwidST.DocPerson,
                docHeaderEwidST.DocDepartment,
                docHeaderEwidST.DocDepartment,
                docHeaderEwidST.DocLocation,
                docHeaderEwidST.DocLocation
            });

            List<Table_ReadCodeInfoSimple> all = new List<Table_ReadCodeInfoSimple>();

            while (cursor.MoveToNext())
            {
                all.Add(new Table_ReadCodeInfoSimple
                {
                    KodKreskowy = cursor.GetString(0),
                    IloscPC = cursor.GetFloat(1)
                });
            }

            cursor.Close();
            db.Close();

            return all;
        }

        /// <summary>
        /// Gets the next Id1 of the document first. GetLastDocOperationId closes its handle, and
        /// WritableDatabase below reopens it. IloscZad is not set, so the new row has no expected
        /// quantity.
        /// </summary>
        public void AddNewDocPos(Table2 pozycja)
        {
            int _docLastOpId = GetLastDocOperationId(pozycja.DocId1);

            SQLiteDatabase db = this.WritableDatabase;

            ContentValues _value1 = new ContentValues();

            _value1.Put("Id1", _docLastOpId);
            _value1.Put("DocId1", pozycja.DocId1);
            _value1.Put("KodKreskowy1", pozycja.KodKreskowy1);
            _value1.Put("Ilosc", Convert.ToDouble(pozycja.Ilosc));

            db.Insert("Table2", null, _value1);
        }
        /// <summary>
        /// Creates a position to be counted: the product's stock becomes the expected quantity and
        /// the counted quantity starts at 0. A null IloscPC converts to 0. Id1 stays NULL, so these
        /// rows sort last in read order.
        /// </summary>
        public void AddNewDocPosEwidST(Table_ReadCodeInfoSimple pozycja, int docId)
        {
            SQLiteDatabase db = this.WritableDatabase;

            ContentValues _value1 = new ContentValues();

            _value1.Put("DocId1", docId);
            _value1.Put("KodKreskowy1", pozycja.KodKreskowy);
            _value1.Put("IloscZad", Convert.ToDouble(pozycja.IloscPC));
            _value1.Put("Ilosc", Convert.ToDouble(0));

            db.Insert("Table2", null, _value1);
        }

        // metoda sprawdza identyfikator ostatniej pozycji w danym dokumencie
        // służy on do potrzeb sortowania i kolorowania pozycji na liscie w ostatnio przeczytaną
        private int GetLastDocOperationId(int docid)
        {
            // Returns the highest Id1 in the document plus one. An empty document gives 1. SQLite
            // sorts NULL lowest, so with DESC the top row holds the largest real value. Example:
            // Id1 values 3 and 7 give 8.
            int _oResult = 0;
            SQLiteDatabase db = this.ReadableDatabase;

            string sql = @"select Id1 from Table2 where DocId1 = " + docid.ToString() + @" ORDER BY Id1 DESC LIMIT 1";

            ICursor cursor = db.RawQuery(sql, null);

            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                {
                    _oResult = cursor.GetInt(0);
                }

                cursor.Close();
            }

            // zwiększa id o jeden, w celu zapisu kolejnej pozycji
            _oResult++;

            db.Close();
            return _oResult;
        }

        /// <summary>
        /// Sets the counted quantity and a new Id1 on every row of the document with this barcode,
        /// so rows sharing a barcode all get the same value. Returns an empty string in every case.
        /// </summary>
        public string UpdateDocPos_Simple(Table2 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_ilosc, _izm_docIdPos;

            // pozyskuje identyfikator dla pozycji, identyfikator wykorzystywany jest do porządku chronologicznego
            // kolorowania ostatno odczytniętej pozycji
            int _docLastOpId = GetLastDocOperationId(parametry.DocId1);

            SQLiteDatabase db = this.WritableDatabase;
            _izm_docIdPos = _docLastOpId.ToString();

            // float.ToString follows the current culture. The comma is replaced so a value such as
            // "2,5" goes into the SQL as 2.5 and is not read as two values.
            _izm_ilosc = parametry.Ilosc.ToString().Replace(",", ".");

            string query = "Update Table2 Set Ilosc = " + _izm_ilosc + ", Id1 = " + _izm_docIdPos + " Where DocId1 = " + parametry.DocId1.ToString() + " And KodKreskowy1 = ?";
            db.ExecSQL(query, new Java.Lang.Object[] { parametry.KodKreskowy1 ?? "" });

            return _oResult;
        }

        /// <summary>
        /// Same as UpdateDocPos_Simple, but aimed at one row through its Table2Id, so other rows
        /// with the same barcode keep their quantities.
        /// </summary>
        public string UpdateDocPosWithId_Simple(Table2 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_ilosc, _izm_docIdPos;

            // pozyskuje identyfikator dla pozycji, identyfikator wykorzystywany jest do porządku chronologicznego
            // kolorowania ostatno odczytniętej pozycji
            int _docLastOpId = GetLastDocOperationId(parametry.DocId1);

            SQLiteDatabase db = this.WritableDatabase;
            _izm_docIdPos = _docLastOpId.ToString();

            _izm_ilosc = parametry.Ilosc.ToString().Replace(",", ".");

            string query = "Update Table2 Set Ilosc = " + _izm_ilosc
                + ", Id1 = " + _izm_docIdPos
                + " Where DocId1 = " + parametry.DocId1.ToString()
                + " And Table2Id = " + parametry.Table2Id.ToString();
            db.ExecSQL(query);

            return _oResult;
        }
        /// <summary>
        /// With one row for the barcode it behaves like UpdateDocPos_Simple. With several, the
        /// total is spread in cursor order: each row except the last gets the smaller of the
        /// remaining amount and its IloscZad, and the last row gets whatever remains. Example:
        /// expected 4, 3 and 5 with total 10 gives 4, 3 and 3. A total of 2 gives 2, 0 and 0.
        /// </summary>
        public string UpdateDocPos_Simple_WithCombinationOfSameItemsControl(Table2 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_ilosc, _izm_docIdPos;

            // pozyskuje identyfikator dla pozycji, identyfikator wykorzystywany jest do porządku chronologicznego
            // kolorowania ostatno odczytniętej pozycji
            int _docLastOpId = GetLastDocOperationId(parametry.DocId1);

            SQLiteDatabase db = this.WritableDatabase;

            var dtNeedPosition = getTable2PosByDocIdAndKodKreskowy(parametry.DocId1, parametry.KodKreskowy1);
            if (dtNeedPosition != null && dtNeedPosition.Count == 1)
            {
                _izm_docIdPos = _docLastOpId.ToString();
                _izm_ilosc = parametry.Ilosc.ToString().Replace(",", ".");

                string query = "Update Table2 Set Ilosc = " + _izm_ilosc + ", Id1 = " + _izm_docIdPos + " Where DocId1 = " + parametry.DocId1.ToString() + " And KodKreskowy1 = ?";
                db.ExecSQL(query, new Java.Lang.Object[] { parametry.KodKreskowy1 ?? "" });
            }
            else if (dtNeedPosition != null && dtNeedPosition.Count > 1)
            {
                float _IloscZad;
                float _OldValue = parametry.Ilosc;
                float _NewValue = 0.0f;
                while (dtNeedPosition.MoveToNext())
                {
                    // A NULL IloscZad reads as 0, so a row that is not last and has no expected
                    // quantity receives 0 and the whole remainder moves on.
                    _IloscZad = dtNeedPosition.GetFloat(dtNeedPosition.GetColumnIndex("IloscZad"));
                    int _Table2Id = dtNeedPosition.GetInt(dtNeedPosition.GetColumnIndex("Table2Id"));
                    if (!dtNeedPosition.IsLast)
                    {
                        if (_OldValue >= _IloscZad)
                        {
                            _NewValue = _IloscZad;
                        }
                        else if (_OldValue < _IloscZad)
                        {
                            _NewValue = _OldValue;
                        }
                        _OldValue -= _NewValue;
                    }
                    else
                    {
                        _NewValue = _OldValue;
                    }

                    // Each row updated fetches a fresh Id1. The row just written now holds the
                    // highest value, so successive rows get consecutive numbers and the last one
                    // sorts as most recent.
                    _docLastOpId = GetLastDocOperationId(parametry.DocId1);
                    _izm_docIdPos = _docLastOpId.ToString();
                    _izm_ilosc = _NewValue.ToString().Replace(",", ".");

                    string query = "Update Table2 Set Ilosc = " + _izm_ilosc
                        + ", Id1 = " + _izm_docIdPos
                        + " Where DocId1 = " + parametry.DocId1.ToString()
                        + " And Table2Id = " + _Table2Id.ToString()
                        + " And KodKreskowy1 = ?";

                    SQLiteDatabase db2 = this.WritableDatabase;
                    db2.ExecSQL(query, new Java.Lang.Object[] { parametry.KodKreskowy1 ?? "" });
                    db2.Close();
                }
            }

            return _oResult;
        }

        /// <summary>
        /// The type is bound as a parameter. An empty string means success. A failed ExecSQL
        /// returns a message naming the document, and the exception is not passed on.
        /// </summary>
        public string UpdateDocType_Simple(DocTable1 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_docType, _izm_docId;

            SQLiteDatabase db = this.WritableDatabase;

            _izm_docType = parametry.DocType ?? "";
            _izm_docId = parametry.DocId.ToString();

            string query = "Update DocTable1 Set DocTyp = ? Where DocId = " + _izm_docId;

            try
            {
                db.ExecSQL(query, new Java.Lang.Object[] { _izm_docType });
            }
            catch
            {
                _oResult = "Wystąpił błąd. Nie zmieniono typu dokumentu: " + parametry.DocName;
            }
            return _oResult;
        }

        public string UpdateDocDoEksportu_Simple(DocTable1 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_doEksportu, _izm_docId;

            SQLiteDatabase db = this.WritableDatabase;

            // Stored as 1 or 0, the values GetDocsToExportCount and GetDocsAll read.
            if (parametry.DocDoEksportu == true)
            {
                _izm_doEksportu = "1";
            }
            else
            {
                _izm_doEksportu = "0";
            }
            _izm_docId = parametry.DocId.ToString();

            string query = "Update DocTable1 Set DocDoEksportu = " + _izm_doEksportu + " Where DocId = " + _izm_docId;

            try
            {
                db.ExecSQL(query);
            }
            catch
            {
                _oResult = "Wystąpił błąd. Nie zmieniono parametru eksport: " + parametry.DocName;
            }
            return _oResult;
        }

        public string UpdateDocSendStatus_Simple(DocTable1 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_docId;

            SQLiteDatabase db = this.WritableDatabase;
            _izm_docId = parametry.DocId.ToString();

            // The status is put into the SQL as a number. Only 1 counts as sent in the GetDocsAll
            // filters.
            string query = string.Format("Update DocTable1 Set DocSendStatus = {0} Where DocId = {1}", parametry.DocSendStatus, _izm_docId);

            try
            {
                db.ExecSQL(query);
            }
            catch
            {
                _oResult = "Wystąpił błąd. Nie zmieniono parametru SendStatus: " + parametry.DocName;
            }
            return _oResult;
        }

        /// <summary>
        /// DocOpis is UNIQUE, so renaming to a name another document already has makes ExecSQL
        /// throw, and the method returns the error message.
        /// </summary>
        public string UpdateDocName_Simple(DocTable1 parametry)
        {
            string _oResult = "";

            if (parametry == null)
            {
                return _oResult;
            }

            string _izm_docOpis, _izm_docId;

            SQLiteDatabase db = this.WritableDatabase;

            _izm_docOpis = parametry.DocName ?? "";
            _izm_docId = parametry.DocId.ToString();

            string query = "Update DocTable1 Set DocOpis = ? Where DocId = " + _izm_docId;

            try
            {
                db.ExecSQL(query, new Java.Lang.Object[] { _izm_docOpis });
            }
            catch (Exception)
            {
                _oResult = "Wystąpił błąd. Nie zmieniono nazwy: " + parametry.DocName;
            }

            return _oResult;
        }

        /// <summary>
        /// Returns an open cursor over every Table2 row of the document with this barcode. The
        /// caller must close it. A null code is bound as "".
        /// </summary>
        public Android.Database.ICursor getTable2PosByDocIdAndKodKreskowy(int id, string Kod)
        {
            SQLiteDatabase db = this.ReadableDatabase;

            ICursor resultSet = db.RawQuery("select * from Table2 where DocId1=" + id.ToString() + " and KodKreskowy1 = ?", new string[] { Kod ?? "" });

            return resultSet;
        }

        /// <summary>
        /// Same as getTable2PosByDocIdAndKodKreskowy, but for Table2Extend rows matched by TagEPC.
        /// The caller owns the cursor.
        /// </summary>
        public Android.Database.ICursor getTable2ExtendPosByDocIdAndEpc(int id, string epc)
        {
            SQLiteDatabase db = this.ReadableDatabase;

            ICursor resultSet = db.RawQuery("select * from Table2Extend where DocId=" + id.ToString() + " and TagEPC = ?", new string[] { epc ?? "" });

            return resultSet;
        }

        /// <summary>
        /// Removes every row of this barcode in the document, not only one.
        /// </summary>
        public void DeleteDocPos(int docid, string Kod)
        {
            SQLiteDatabase db = this.WritableDatabase;

            string query = "Delete from Table2 where DocId1 = " + docid.ToString() + " and KodKreskowy1 = ?";

            db.ExecSQL(query, new Java.Lang.Object[] { Kod ?? "" });
        }

        /// <summary>
        /// Removes a single position by its Table2Id, and the DocId1 condition keeps it within the
        /// given document.
        /// </summary>
        public void DeleteDocPosWithId(int docid, int docposid)
        {
            SQLiteDatabase db = this.WritableDatabase;

            string query = "Delete from Table2 where DocId1 = " + docid.ToString() + " and Table2Id = " + docposid.ToString();

            db.ExecSQL(query);
        }

        /// <summary>
        /// Deletes the header, its positions and its Table2Extend rows as three separate
        /// statements. No transaction wraps them here.
        /// </summary>
        public void DeleteDoc(int docid)
        {
            SQLiteDatabase db = this.WritableDatabase;

            string query2 = "Delete from DocTable1 where DocId = " + docid.ToString();

            db.ExecSQL(query2);

            String query1 = "Delete from Table2 where DocId1 = " + docid.ToString();

            db.ExecSQL(query1);

            String query3 = "Delete from Table2Extend where DocId = " + docid.ToString();

            db.ExecSQL(query3);
        }

        /// <summary>
        /// Removes one Table1Info entry by key. A null name is bound as "".
        /// </summary>
        public void DeleteLabel(string labelName)
        {
            SQLiteDatabase db = this.WritableDatabase;

            string query = "Delete from Table1Info where Parametr_Name = ?";

            db.ExecSQL(query, new Java.Lang.Object[] { labelName ?? "" });
        }

        // czysci tabele product do ImportProducts
        // kasuje tabelę i zawsze tworzy ją od nowa

        public void ClearProductTable()
        {
            // The drop uses StockItemDbAbstraction.DbTable while the create names Table1, so that
            // constant must name Table1 for both to act on the same table. The new table has all
            // 14 columns, so the column-count checks in UpdateToVersion_5139 and
            // UpdateToVersion_51331 later find nothing to add.
            SQLiteDatabase db = this.WritableDatabase;

            db.ExecSQL($"DROP TABLE IF EXISTS {StockItemDbAbstraction.DbTable}");
            db.ExecSQL(@"CREATE TABLE Table1(
  KodKreskowy NVARCHAR(25) NOT NULL, 
  Nazwa NVARCHAR(60), 
  CenaPC FLOAT(8), 
  CenaPC2 FLOAT(8), 
  IloscPC FLOAT(8), 
  Indeks NVARCHAR(40), 
  Jednostka NVARCHAR(10), 
  CenaZaJednostke NVARCHAR(14), 
  Gramatura NVARCHAR(10), 
  Dzielnik FLOAT(8),
  CenaPCMin FLOAT(8), 
  Par1 NVARCHAR(10), 
  Par2 NVARCHAR(10), 
  Kaucja FLOAT(8), 
  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID");
        }

        // ########################################################################################
        // ## zapisuje datę ostatniego updejtu, informacja kiedy pobrano asortymenty ##
        public void SetProductUpdateTimeStamp(string timeStamp)
        {
            // Passes true because ReplaceOrInsertSettings skips the info_last_product key unless
            // that flag is set.
            Dictionary<string, string> _tmpSettings = new Dictionary<string, string>
            {
                { "info_last_product", timeStamp }
            };

            StatusEnum _result = ReplaceOrInsertSettings(_tmpSettings, true);
        }

        // ########################################################################################
        // ####### zapisuje wartość parametru do Table1Info ########
        public void SetTable1Info(string string_value, string parName)
        {
            // Writes any key. Because the flag is true, this can also overwrite info_last_product.
            Dictionary<string, string> _tmpSettings = new Dictionary<string, string>();
            _tmpSettings.Add(parName, string_value);

            StatusEnum _result = ReplaceOrInsertSettings(_tmpSettings, true);
        }

        // ########################################################################################
        #region CopyProductFromDownloadedToLocal
        public void SetShareDBToDownloadTimeStamp(string timeStamp)
        {
            // Stored under info_last_share_usb, with the same Replace semantics as the other
            // settings.
            Dictionary<string, string> _tmpSettings = new Dictionary<string, string>
            {
                { "info_last_share_usb", timeStamp }
            };

            StatusEnum _result = ReplaceOrInsertSettings(_tmpSettings, true);
        }
        /// <summary>
        /// Fails with an exception when the downloaded file is missing. Otherwise it empties the
        /// local Table1 and copies every product row from the downloaded file in one transaction.
        /// It then copies the downloaded product timestamp. It returns (rows inserted, rows that
        /// threw, rows in the source).
        /// </summary>
        public Tuple<int, int, int> CopyProductFromDownloadedToLocal(TextView viewStatus, string addHeadMessage)
        {
            if (!System.IO.File.Exists(APP_DATABASENAME_DOWNLOADED))
            {
                throw new Exception("Downloaded database not found");
            }

            int CounterPlus = 0;
            int CounterUnplus = 0;
            int SumzParser = 0;

            // Only the first ten columns are copied, so CenaPCMin, Par1, Par2 and Kaucja stay NULL
            // locally. Values are read by position from SELECT *, so the downloaded Table1 must
            // start with these columns in this order.
            var Kolumny = new string[] {  "KodKreskowy",
                    "Nazwa",
                    "CenaPC",
                    "CenaPC2",
                    "IloscPC",
                    "Indeks",
                    "Jednostka",
                    "CenaZaJednostke",
                    "Gramatura",
                    "Dzielnik"};

            SQLiteHelper _downloadedDbHelper = new SQLiteHelper(_ctx, true);
            var _dbDownload = _downloadedDbHelper.ReadableDatabase;
            var _cursor = _dbDownload.RawQuery("select * from Table1", null);

            // The local table is emptied before the transaction begins, so the drop is not part of
            // the rollback.
            this.ClearProductTable();
            var _dbLocal = this.WritableDatabase;
            ContentValues _value1 = new ContentValues();

            int lc = 0;
            bool TransactionStarted = false;

            // The transaction is always started here. The flag only guards the commit below.
            if (!TransactionStarted)
            {
                _dbLocal.BeginTransaction();
                TransactionStarted = true;
            }

            SumzParser = _cursor.Count;

            while (_cursor.MoveToNext())
            {
                lc++;
                // The same ContentValues object is reused for every row. All ten columns are put
                // on each pass, so no value carries over from the previous row.
                _value1.Put(Kolumny[0], _cursor.GetString(0));
                for (int i = 1; i < 10; i++)
                {
                    // Indices 2, 3, 4 and 9 (CenaPC, CenaPC2, IloscPC and Dzielnik) are copied as
                    // floats, the rest as strings, and NULL is kept in both cases.
                    if (i > 1 && i < 5 || i == 9)  // sprawdza czy jest to kolumna typu numeric (cześć cyfrowa może być wartościa null)
                    {
                        if (_cursor.IsNull(i))
                            _value1.PutNull(Kolumny[i]);
                        else
                            _value1.Put(Kolumny[i], _cursor.GetFloat(i));
                    }
                    else
                    {
                        if (_cursor.IsNull(i))  // sprawdza czy jest to kolumna typu string (cześć string może być wartościa null)
                            _value1.PutNull(Kolumny[i]);
                        else
                            _value1.Put(Kolumny[i], _cursor.GetString(i));
                    }
                }

                try
                {
                    // CounterPlus counts each Insert call that returns without throwing. Insert
                    // reports a rejected row with -1, which is not inspected here. CounterUnplus
                    // grows only when an exception escapes.
                    _dbLocal.Insert("Table1", null, _value1);
                    CounterPlus++;
                    // The status text is refreshed every 1000 rows. Any exception from the view is
                    // ignored so the copy goes on.
                    if (lc % 1000 == 0)
                    {
                        try
                        {
                            viewStatus.Text = $"{addHeadMessage}{System.Environment.NewLine}{CounterPlus} / {CounterUnplus} / {SumzParser}";
                        }
                        catch { }
                    }
                }
                catch (Exception)
                {
                    CounterUnplus++;
                }
            }

            if (TransactionStarted)
            {
                // Committing once at the end writes all rows together, which is what keeps a large
                // copy fast.
                _dbLocal.SetTransactionSuccessful();
                _dbLocal.EndTransaction();
                try
                {
                    viewStatus.Text = $"{addHeadMessage}{System.Environment.NewLine}{CounterPlus} / {CounterUnplus} / {SumzParser}";
                }
                catch { }
            }

            _cursor.Close();

            // The timestamp is taken only when exactly one row exists and its value is not NULL.
            // Otherwise the local value is left as it was.
            ICursor _dbDownloadedCursorUpdateTimeStamp = _dbDownload.RawQuery("select Wartosc from Table1info where Parametr_Name = 'info_last_product'", null);
            if (_dbDownloadedCursorUpdateTimeStamp != null && _dbDownloadedCursorUpdateTimeStamp.Count == 1)
            {
                _dbDownloadedCursorUpdateTimeStamp.MoveToFirst();
                if (!_dbDownloadedCursorUpdateTimeStamp.IsNull(0))
                {
                    this.SetProductUpdateTimeStamp(_dbDownloadedCursorUpdateTimeStamp.GetString(0));
                }
            }
            _dbDownloadedCursorUpdateTimeStamp.Close();

            // Closes the downloaded database, the local handle and the second helper, so the
            // downloaded file is released.
            _dbDownload.Close();
            _dbLocal.Close();
            _downloadedDbHelper.Close();

            return new Tuple<int, int, int>(CounterPlus, CounterUnplus, SumzParser);
        }
        #endregion

        // ########################################################################################
        // ## zapisuje załadowany plik do tabeli Product, tworzy tzw. małą bazę Product ##
        [Obsolete]
        public Tuple<int, int, int, List<string>> CopyProductListFromFileToLocal(List<ProductOrDocPosition> lista, global::Android.App.ProgressDialog progressDialog, string addHeadMessage, bool indexToBarcodeIfBarcodeIsNull = true)
        {
            // Empties Table1 and inserts every parsed product into all 14 columns in one
            // transaction. Rows that Insert rejects are counted and listed in EAN_Display as
            // barcode, index and name. The product timestamp is set to now. Returns (inserted,
            // rejected, total, list of rejected rows).
            int CounterPlus = 0;
            int CounterUnplus = 0;
            int SumzParser = 0;

            List<string> EAN_Display = new List<string>();

            var Kolumny = new string[] {  "KodKreskowy",
                    "Nazwa",
                    "CenaPC",
                    "CenaPC2",
                    "IloscPC",
                    "Indeks",
                    "Jednostka",
                    "CenaZaJednostke",
                    "Gramatura",
                    "Dzielnik",
                    "CenaPCMin",
                    "Par1",
                    "Par2",
                    "Kaucja" };


            this.ClearProductTable();
            var db = this.WritableDatabase;

            ContentValues _value1 = new ContentValues();

            int lc = 0;
            bool TransactionStarted = false;

            if (!TransactionStarted)
            {
                db.BeginTransaction();
                TransactionStarted = true;
            }

            SumzParser = lista?.Count ?? 0;

            foreach (var prod in lista)
            {
                lc++;

                // With the flag on, a product without a barcode but with an index is stored under
                // its index. Example: Barcode null and Index "A-1" give KodKreskowy "A-1". If both
                // are null, the NOT NULL key makes Insert return -1, and the row is counted as
                // rejected.
                if (indexToBarcodeIfBarcodeIsNull && prod.Barcode == null && prod.Index != null)
                {
                    _value1.Put(Kolumny[0], prod.Index);
                }
                else
                {
                    _value1.Put(Kolumny[0], prod.Barcode);
                }

                if (prod.Name == null)
                {
                    _value1.PutNull(Kolumny[1]);
                }
                else
                {
                    _value1.Put(Kolumny[1], prod.Name);
                }

                if (!prod.PricePurchase.HasValue)
                {
                    _value1.PutNull(Kolumny[2]);
                }
                else
                {
                    _value1.Put(Kolumny[2], prod.PricePurchase.Value);
                }

                if (!prod.PriceSell.HasValue)
                {
                    _value1.PutNull(Kolumny[3]);
                }
                else
                {
                    _value1.Put(Kolumny[3], prod.PriceSell.Value);
                }

                if (!prod.QtyStock.HasValue)
                {
                    _value1.PutNull(Kolumny[4]);
                }
                else
                {
                    _value1.Put(Kolumny[4], prod.QtyStock.Value);
                }

                if (prod.Index == null)
                {
                    _value1.PutNull(Kolumny[5]);
                }
                else
                {
                    _value1.Put(Kolumny[5], prod.Index);
                }

                if (prod.Unit == null)
                {
                    _value1.PutNull(Kolumny[6]);
                }
                else
                {
                    _value1.Put(Kolumny[6], prod.Unit);
                }

                if (prod.PricePerUnit == null)
                {
                    _value1.PutNull(Kolumny[7]);
                }
                else
                {
                    _value1.Put(Kolumny[7], prod.PricePerUnit);
                }

                if (prod.Grammage == null)
                {
                    _value1.PutNull(Kolumny[8]);
                }
                else
                {
                    _value1.Put(Kolumny[8], prod.Grammage);
                }

                if (!prod.Divisor.HasValue)
                {
                    _value1.PutNull(Kolumny[9]);
                }
                else
                {
                    _value1.Put(Kolumny[9], prod.Divisor.Value);
                }

                if (!prod.PriceMin.HasValue)
                {
                    _value1.PutNull(Kolumny[10]);
                }
                else
                {
                    _value1.Put(Kolumny[10], prod.PriceMin.Value);
                }

                if (prod.Par1 == null)
                {
                    _value1.PutNull(Kolumny[11]);
                }
                else
                {
                    _value1.Put(Kolumny[11], prod.Par1);
                }

                if (prod.Par2 == null)
                {
                    _value1.PutNull(Kolumny[12]);
                }
                else
                {
                    _value1.Put(Kolumny[12], prod.Par2);
                }

                if (!prod.Deposit.HasValue)
                {
                    _value1.PutNull(Kolumny[13]);
                }
                else
                {
                    _value1.Put(Kolumny[13], prod.Deposit.Value);
                }

                try
                {
                    // Insert returns -1 when SQLite rejects the row, for example a duplicate or
                    // null KodKreskowy. Such rows are counted and listed and do not stop the
                    // import.
                    var _res = db.Insert("Table1", null, _value1);
                    if (_res >= 0)
                    {
                        CounterPlus++;
                    }
                    else
                    {
                        CounterUnplus++;

                        EAN_Display.Add(prod.Barcode + " " + prod.Index + " " + prod.Name);
                    }

                    if (lc % 1000 == 0)
                    {
                        try
                        {
                            progressDialog.SetMessage($"{CounterPlus} / {CounterUnplus} / {SumzParser}");
                        }
                        catch { }
                    }
                }
                catch (Exception)
                {
                    CounterUnplus++;
                }
            }

            // The commit makes every accepted insert permanent at once, and the progress dialog is
            // updated one last time.
            if (TransactionStarted)
            {
                // przypieczętowanie zapisu do bazy, efektywny exec
                db.SetTransactionSuccessful();
                db.EndTransaction();
                try
                {
                    progressDialog.SetMessage($"{System.Environment.NewLine}{CounterPlus} / {CounterUnplus} / {SumzParser}");
                }
                catch { }
            }

            // Local time, written as yyyy-MM-dd HH:mm:ss after the commit.
            // GetLastProductsUpdateTimeStamp returns this text.
            this.SetProductUpdateTimeStamp(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            db.Close();

            return new Tuple<int, int, int, List<string>>(CounterPlus, CounterUnplus, SumzParser, EAN_Display);
        }

        /// <summary>
        /// Creates one CC document from a file. The document is named after the file, with
        /// Parametry.ImpExp_docName_addOrRemowe removed from the name, and gets one position per
        /// product, with QtyPreset as the expected quantity and 0 counted. The header and positions
        /// are committed together only when every position insert succeeds. Returns the list size
        /// as the first count and zeros for the rest.
        /// </summary>
        [Obsolete]
        public Tuple<int, int, int, List<string>> InsertDocCCFromFileToLocal(List<ProductOrDocPosition> lista, global::Android.App.ProgressDialog progressDialog, string addHeadMessage, string fileName, bool indexToBarcodeIfBarcodeIsNull = true)
        {
            int CounterPlus = 0;
            int CounterUnplus = 0;
            int SumzParser = 0;

            List<string> EAN_Display = new List<string>();

            string _docOpis = string.Empty;

            //Inicjuj bazę
            try
            {
                JRetailCommon.Models.Documents.InventoryDocument _documentHeader = InventoryDocument_CreateHeadFromFile(fileName);
                _docOpis = _documentHeader.Name;

                // The header is built before the transaction opens. The transaction then covers
                // the header insert and all position inserts.
                WritableDatabase.BeginTransaction();

                int _nameCounter = 0;
                long _docId = -1;
                // Retries while InsertDocumentHeader returns -1, which happens when DocOpis
                // clashes with the UNIQUE constraint. The first attempt uses the plain name, then
                // "name (1)", "name (2)" and so on. Example: if "inv" and "inv (1)" exist, the
                // document becomes "inv (2)".
                while (_docId == -1)
                {
                    if (_nameCounter != 0)
                    {
                        _documentHeader.Name = $"{_docOpis} ({_nameCounter})";
                    }
                    _docId = InsertDocumentHeader(_documentHeader);
                    _nameCounter = _nameCounter + 1;
                }

                _documentHeader = InventoryDocument_AddPositions(_documentHeader, lista);

                var _result = this.InsertDocumentPositions(_documentHeader.Positions, _docId);
                if (_result == StatusEnum.Success)
                {
                    WritableDatabase.SetTransactionSuccessful();
                }

                CounterPlus = lista.Count();
            }
            finally
            {
                // EndTransaction in finally rolls everything back unless SetTransactionSuccessful
                // ran, including the header inserted above.
                WritableDatabase.EndTransaction();
            }

            return new Tuple<int, int, int, List<string>>(CounterPlus, CounterUnplus, SumzParser, EAN_Display);

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_CreateHeadFromFile(string _fileName)
            {
                JRetailCommon.Models.Documents.InventoryDocument _tmpDocument = new JRetailCommon.Models.Documents.InventoryDocument();
                _tmpDocument.Name = $"{System.IO.Path.GetFileNameWithoutExtension(_fileName).Replace(Parametry.ImpExp_docName_addOrRemowe, "")}";
                _tmpDocument.DocIsCC = 1;
                _tmpDocument.DocumentType = Parametry.ImpDocCCCSV.DocType;
                return _tmpDocument;
            }

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_AddPositions(JRetailCommon.Models.Documents.InventoryDocument _document, List<ProductOrDocPosition> _lista)
            {
                _document.Positions = new List<JRetailCommon.Models.Documents.InventoryPositionOnDocument>();
                foreach (var prod in _lista)
                {
                    var _tempPosition = new JRetailCommon.Models.Documents.InventoryPositionOnDocument();
                    _tempPosition.BarCode = prod.Barcode;
                    // QtyPreset.Value throws when it has no value, so every imported item must
                    // carry a preset quantity.
                    _tempPosition.AmountExpected = (decimal)prod.QtyPreset.Value;  // Ilość wstępna w dokumencie
                    _tempPosition.Amount = 0;  // Stan na dokumencie ustawiony na 0, by móc naliczać od nowa
                    _document.Positions.Add(_tempPosition);
                }

                return _document;
            }
        }

        // ########################################################################################
        // wstawia pozycje z tablicy
        [Obsolete]
        public Tuple<int, int, int, List<string>> InsertDocPosFromTagsToLocal(IList<RfidSearchProductsTable> tags, Parametry.EnumRfidTagsToDoc enumRttd, int docId)
        {
            // Adds RFID tags to a document by their Tid. A Tid with no position yet gets a new one
            // with quantity 1. An existing position whose counted quantity is 0 is set to 1 and
            // keeps its expected quantity. An existing position with a nonzero count is left
            // alone. Updates and inserts share one transaction, and the returned counts are zero
            // except the total.
            int CounterPlus = 0;
            int CounterUnplus = 0;
            int SumzParser = 0;

            List<string> EAN_Display = new List<string>();

            IList<RfidSearchProductsTable> _lista = null;

            List<JRetailCommon.Models.Documents.InventoryPositionOnDocument> _positionsToUpdate = new List<JRetailCommon.Models.Documents.InventoryPositionOnDocument>();

            if (enumRttd == Parametry.EnumRfidTagsToDoc.All)
            {
                _lista = tags;
            }
            if (enumRttd == Parametry.EnumRfidTagsToDoc.OnlyKnown)
            {
                // OnlyKnown keeps tags found in the product base, and it throws the "no records"
                // message when none remain.
                var _positionsInBase = tags.Where(o => o.IsInBase);
                if (_positionsInBase == null || _positionsInBase.Count() == 0)
                {
                    throw new Exception(_ctx.GetString(Resource.String.b_brakRekordowDoZapisania));
                }
                _lista = _positionsInBase.ToList();
            }

            SumzParser = _lista?.Count ?? 0;

            //Inicjuj bazę
            try
            {
                var _dokument = InventoryDocument_Create(docId);

                WritableDatabase.BeginTransaction();

                // The local function also fills _positionsToUpdate, declared in the outer method,
                // so it must run before the update loop below.
                _dokument = InventoryDocument_AddPositions(_dokument, _lista);

                // aktualizacje istnejących pozycji
                foreach (var itemPosition in _positionsToUpdate)
                {
                    this.UpdateDocumentPosition(itemPosition, docId);
                }

                var _result = this.InsertDocumentPositions(_dokument.Positions, docId);
                if (_result == StatusEnum.Success)
                {
                    WritableDatabase.SetTransactionSuccessful();
                }

                CounterPlus = 0;
            }
            finally
            {
                WritableDatabase.EndTransaction();
            }

            return new Tuple<int, int, int, List<string>>(CounterPlus, CounterUnplus, SumzParser, EAN_Display);

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_Create(int id)
            {
                JRetailCommon.Models.Documents.InventoryDocument _dokument = new JRetailCommon.Models.Documents.InventoryDocument();
                _dokument.Id = string.Format("{0}", id);
                return _dokument;
            }

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_AddPositions(JRetailCommon.Models.Documents.InventoryDocument _document, IList<RfidSearchProductsTable> _lista)
            {
                int _counterZ = 1;
                _document.Positions = new List<JRetailCommon.Models.Documents.InventoryPositionOnDocument>();
                foreach (var prod in _lista)
                {
                    // Only the database is checked, so the same Tid appearing twice in tags and
                    // missing from the document becomes two new positions. When several rows share
                    // the Tid, the first one decides.
                    var _dtNeedPosition = this.getTable2PosByDocIdAndKodKreskowy(docId, prod.Tid);
                    if (_dtNeedPosition == null || _dtNeedPosition.Count == 0)
                    {
                        var _tempPosition = new JRetailCommon.Models.Documents.InventoryPositionOnDocument();
                        _tempPosition.BarCode = prod.Tid;
                        _tempPosition.Amount = _counterZ; // Ilość wstępna w dokumencie
                        _document.Positions.Add(_tempPosition);
                    }
                    else
                    {
                        _dtNeedPosition.MoveToFirst();
                        float _iloscAmount = _dtNeedPosition.GetFloat(_dtNeedPosition.GetColumnIndex("Ilosc"));

                        if (_iloscAmount == 0)
                        {
                            var _tempPosition = new JRetailCommon.Models.Documents.InventoryPositionOnDocument();
                            _tempPosition.BarCode = prod.Tid;
                            _tempPosition.ParentId = _dtNeedPosition.GetInt(_dtNeedPosition.GetColumnIndex("Table2Id")).ToString();
                            _tempPosition.AmountExpected = (decimal)_dtNeedPosition.GetFloat(_dtNeedPosition.GetColumnIndex("IloscZad"));  // Ilość oczekiwana w dokumencie
                            // The row's counted quantity is set to 1. UpdateDocumentPosition
                            // rewrites DocId1 and KodKreskowy1 with the same values and keeps
                            // IloscZad through AmountExpected.
                            _tempPosition.Amount = _counterZ; // Ilość wstępna w dokumencie

                            _positionsToUpdate.Add(_tempPosition);
                        }
                    }
                    _dtNeedPosition?.Close();
                }

                return _document;
            }
        }

        /// <summary>
        /// Adds RFID tags by EPC. Each EPC not yet in Table2Extend for this document gets an extend
        /// row, and its position key (CodeInBase, or the EPC when CodeInBase is empty) gains 1. An
        /// EPC already recorded adds nothing, so reading a tag twice does not double-count it.
        /// Positions and extend rows are committed together only when both sets of inserts succeed.
        /// </summary>
        [Obsolete]
        public Tuple<int, int, int, List<string>> InsertDocPosFromTagsByEpcToLocal(IList<RfidSearchProductsTable> tags, Parametry.EnumRfidTagsToDoc enumRttd, int docId)
        {
            int CounterPlus = 0;
            int CounterUnplus = 0;
            int SumzParser = 0;

            List<string> EAN_Display = new List<string>();

            IList<RfidSearchProductsTable> _lista = null;

            List<JRetailCommon.Models.Documents.InventoryPositionOnDocument> _positionsToUpdate = new List<JRetailCommon.Models.Documents.InventoryPositionOnDocument>();

            if (enumRttd == Parametry.EnumRfidTagsToDoc.All)
            {
                _lista = tags;
            }
            if (enumRttd == Parametry.EnumRfidTagsToDoc.OnlyKnown)
            {
                var _positionsInBase = tags.Where(o => o.IsInBase);
                if (_positionsInBase == null || _positionsInBase.Count() == 0)
                {
                    throw new Exception(_ctx.GetString(Resource.String.b_brakRekordowDoZapisania));
                }
                _lista = _positionsInBase.ToList();
            }

            SumzParser = _lista?.Count ?? 0;

            //Inicjuj bazę
            try
            {
                var _dokument = InventoryDocument_Create(docId);

                WritableDatabase.BeginTransaction();

                _dokument = InventoryDocument_AddPositions(_dokument, _lista);

                // aktualizacje istnejących pozycji
                foreach (var itemPosition in _positionsToUpdate)
                {
                    this.UpdateDocumentPosition(itemPosition, docId);
                }

                var _result = this.InsertDocumentPositions(_dokument.Positions, docId);
                var _result2 = this.InsertDocumentPositionsExtend(_dokument.PositionsExtend, docId);
                if (_result == StatusEnum.Success && _result2 == StatusEnum.Success)
                {
                    WritableDatabase.SetTransactionSuccessful();
                }

                CounterPlus = 0;
            }
            finally
            {
                WritableDatabase.EndTransaction();
            }

            return new Tuple<int, int, int, List<string>>(CounterPlus, CounterUnplus, SumzParser, EAN_Display);

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_Create(int id)
            {
                JRetailCommon.Models.Documents.InventoryDocument _dokument = new JRetailCommon.Models.Documents.InventoryDocument();
                _dokument.Id = string.Format("{0}", id);
                return _dokument;
            }

            JRetailCommon.Models.Documents.InventoryDocument InventoryDocument_AddPositions(JRetailCommon.Models.Documents.InventoryDocument _document, IList<RfidSearchProductsTable> _lista)
            {
                int _counterZ = 1;
                _document.Positions = new List<JRetailCommon.Models.Documents.InventoryPositionOnDocument>();
                _document.PositionsExtend = new List<JRetailCommon.Models.Documents.InventoryPositionExtendOnDocument>();
                foreach (var prod in _lista)
                {
                    // Example: CodeInBase empty and Epc "E1" give the key "E1". Tags of the same
                    // product then share one position through CodeInBase.
                    string _codeInBaseOrEpc = string.IsNullOrEmpty(prod.CodeInBase) ? prod.Epc : prod.CodeInBase;

                    var _dtNeedPosition = this.getTable2PosByDocIdAndKodKreskowy(docId, _codeInBaseOrEpc);
                    var _dtNeedRowInPosExt = this.getTable2ExtendPosByDocIdAndEpc(docId, prod.Epc);
                    // Positions created earlier in this call for the same key, so several new tags
                    // of one product add up in one new position.
                    var _dtNeedRowInPosList = _document.Positions.FindAll(pos => pos.BarCode == _codeInBaseOrEpc);

                    if (_dtNeedRowInPosExt == null || _dtNeedRowInPosExt.Count == 0)
                    {
                        var _tempPositionExtend = new JRetailCommon.Models.Documents.InventoryPositionExtendOnDocument();
                        _tempPositionExtend.CodeInBase = _codeInBaseOrEpc;
                        _tempPositionExtend.TagEPC = prod.Epc;
                        _tempPositionExtend.TagTID = prod.Tid;
                        _tempPositionExtend.TagEpcDecode = prod.EpcDecode;
                        _document.PositionsExtend.Add(_tempPositionExtend);

                        // First tag for a key that has no row in the database and no position in
                        // this batch: a new position with quantity 1.
                        if ((_dtNeedPosition == null || _dtNeedPosition.Count == 0) && _dtNeedRowInPosList.Count == 0)
                        {
                            var _tempPosition = new JRetailCommon.Models.Documents.InventoryPositionOnDocument();
                            _tempPosition.BarCode = _codeInBaseOrEpc;
                            _tempPosition.Amount = _counterZ; // Ilość wstępna w dokumencie
                            _document.Positions.Add(_tempPosition);
                        }
                        else if ((_dtNeedPosition == null || _dtNeedPosition.Count == 0) && _dtNeedRowInPosList.Count == 1)
                        {
                            // A later tag for a key already created in this batch adds 1 to that
                            // position.
                            var _tempPosition = _document.Positions.FirstOrDefault(pos => pos.BarCode == _codeInBaseOrEpc);
                            _tempPosition.Amount = _tempPosition.Amount + _counterZ; // Ilość wstępna w dokumencie
                        }
                        else
                        {
                            // The key already has a database row. The first tag queues an update
                            // with the stored count plus 1, and later tags raise the queued
                            // amount. Example: a stored count of 2 with three new EPCs becomes 5.
                            _dtNeedPosition.MoveToFirst();
                            float _iloscAmount = _dtNeedPosition.GetFloat(_dtNeedPosition.GetColumnIndex("Ilosc"));
                            var _tempPositionInList = _positionsToUpdate.FirstOrDefault(pos => pos.BarCode == _codeInBaseOrEpc);
                            if (_tempPositionInList != null)
                            {
                                _tempPositionInList.Amount = _tempPositionInList.Amount + _counterZ; // Ilość wstępna w dokumencie
                            }
                            else
                            {
                                var _tempPosition = new JRetailCommon.Models.Documents.InventoryPositionOnDocument();
                                _tempPosition.BarCode = _codeInBaseOrEpc;
                                _tempPosition.ParentId = _dtNeedPosition.GetInt(_dtNeedPosition.GetColumnIndex("Table2Id")).ToString();
                                // The expected quantity is copied only when IloscZad is not NULL.
                                // Otherwise AmountExpected is left unset on the new object.
                                if (!_dtNeedPosition.IsNull(_dtNeedPosition.GetColumnIndex("IloscZad")))
                                {
                                    _tempPosition.AmountExpected = (decimal)_dtNeedPosition.GetFloat(_dtNeedPosition.GetColumnIndex("IloscZad"));  // Ilość oczekiwana w dokumencie
                                }
                                _tempPosition.Amount = (decimal)_iloscAmount + _counterZ; // Ilość wstępna w dokumencie
                                _positionsToUpdate.Add(_tempPosition);
                            }
                        }

                    }
                    // Both cursors are closed for every tag, whichever branch ran.
                    _dtNeedPosition?.Close();
                    _dtNeedRowInPosExt?.Close();
                }

                return _document;
            }
        }


        // ########################################################################################
        #region Stock Items

        public int InsertStockItem(StockItem stockItem)
        {
            // The values are logged before the insert. Returns the new row id as an int, or -1
            // when SQLite rejects the row.
            var values = PrepareValuesForStockItemInsert(stockItem);
            Log.Debug("DB_STOCK_INSERT_TAG", "Product record values: " + values.ToString());

            var result = WritableDatabase.Insert(StockItemDbAbstraction.DbTable, null, values);
            return Convert.ToInt32(result);
        }

        public int ReplaceOrInsertStockItem(StockItem stockItem)
        {
            var values = PrepareValuesForStockItemInsert(stockItem);

            // Replace inserts, or removes the row with the same key and inserts again. Columns not
            // set in the values get their defaults, so data such as CenaPCMin on an existing
            // product is cleared.
            var result = WritableDatabase.Replace(StockItemDbAbstraction.DbTable, null, values);
            return Convert.ToInt32(result);
        }

        private static ContentValues PrepareValuesForStockItemInsert(StockItem stockItem)
        {
            // Nullable numbers become doubles or explicit NULLs, and strings are put as they are.
            // Only the fields listed here are written.
            ContentValues value1 = new ContentValues();

            value1.Put(StockItemDbAbstraction.BarCode, stockItem.BarCode);
            value1.Put(StockItemDbAbstraction.Name, stockItem.Name);

            if (stockItem.SellingPrice.HasValue)
            {
                value1.Put(StockItemDbAbstraction.SellingPrice, Convert.ToDouble(stockItem.SellingPrice));
            }
            else
            {
                value1.PutNull(StockItemDbAbstraction.SellingPrice);
            }

            if (stockItem.PurchasePrice.HasValue)
            {
                value1.Put(StockItemDbAbstraction.PurchasePrice, Convert.ToDouble(stockItem.PurchasePrice));
            }
            else
            {
                value1.PutNull(StockItemDbAbstraction.PurchasePrice);
            }

            if (stockItem.AmountInStock.HasValue)
            {
                value1.Put(StockItemDbAbstraction.AmountInStock, Convert.ToDouble(stockItem.AmountInStock));
            }
            else
            {
                value1.PutNull(StockItemDbAbstraction.AmountInStock);
            }

            value1.Put(StockItemDbAbstraction.Index, stockItem.Index);
            value1.Put(StockItemDbAbstraction.Unit, stockItem.Unit);
            value1.Put(StockItemDbAbstraction.UnitPrice, stockItem.UnitPrice);
            value1.Put(StockItemDbAbstraction.Weight, stockItem.Weight);

            if (stockItem.Divider.HasValue)
            {
                value1.Put(StockItemDbAbstraction.Divider, Convert.ToDouble(stockItem.Divider));
            }
            else
            {
                value1.PutNull(StockItemDbAbstraction.Divider);
            }

            return value1;
        }

        #endregion

        #region GetSettingsActions
        /// <summary>
        /// Reads every key/value pair sorted by key, and skips rows whose key is NULL. If
        /// ReadableDatabase is null, the loop never runs and an empty dictionary is returned.
        /// </summary>
        public Dictionary<string, string> ReadSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();

            var paramSettingsCursor = ReadableDatabase?.Query(ParamSettingsDbAbstraction.DbTable,
                new string[] { ParamSettingsDbAbstraction.KeyColumnName, ParamSettingsDbAbstraction.ValueColumnName },
                null, null, null, null, ParamSettingsDbAbstraction.KeyColumnName);

            while (paramSettingsCursor != null && paramSettingsCursor.MoveToNext())
            {
                string key = paramSettingsCursor.GetString(0);

                if (key != null)
                {
                    string value = paramSettingsCursor.GetString(1);
                    settings.Add(key, value);
                }
            }

            return settings;
        }
        #endregion

        #region SetSettingsActions
        /// <summary>
        /// Writes each entry with Replace, so an existing key is overwritten. The info_last_product
        /// key is skipped unless enableProductInfoUpdate is true. The first exception stops the
        /// loop and returns SettingsInsertFailed, and entries written before it remain.
        /// </summary>
        public StatusEnum ReplaceOrInsertSettings(Dictionary<string, string> settingsDictionary, bool enableProductInfoUpdate = false)
        {
            foreach (string itemKey in settingsDictionary.Keys)
            {
                ContentValues cv = new ContentValues(2);
                cv.Put(ParamSettingsDbAbstraction.KeyColumnName, itemKey);
                cv.Put(ParamSettingsDbAbstraction.ValueColumnName, settingsDictionary.GetValueOrDefault(itemKey));

                try
                {
                    if (enableProductInfoUpdate || itemKey != "info_last_product")
                    {
                        WritableDatabase?.Replace(ParamSettingsDbAbstraction.DbTable, string.Empty, cv);
                    }
                }
                catch (Exception)
                {
                    return StatusEnum.SettingsInsertFailed;
                }
            }

            return StatusEnum.Success;
        }
        #endregion

        /// <summary>
        /// Filter on DocIsCC used by GetDocsAll. Only_CC keeps rows holding 1, and Only_NoCC keeps
        /// rows holding 0 or NULL.
        /// </summary>
        public enum DocsOnListEnum
        {
            All, Only_CC, Only_NoCC
        }
        /// <summary>
        /// Filter on DocSendStatus. Only_Sended keeps rows holding 1, and Only_NoSended keeps every
        /// other value, including NULL.
        /// </summary>
        public enum DocsOnListBySendStatusEnum
        {
            All, Only_Sended, Only_NoSended
        }

        #region Insert Documents

        /// <summary>
        ///     Use this method to insert list of documents, example from remote server.
        /// </summary>
        /// <param name="documentsList">List of documents to save.</param>
        /// <returns>Dictionary with DocName/Name keys and value with status code.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="documentsList" /> is null value.</exception>
        public Dictionary<string, StatusEnum> InsertDocumentsList(IEnumerable<InventoryDocument> documentsList)
        {
            // Each document gets its own transaction, so one failing document does not undo the
            // others. Results are keyed by document name. Dictionary.Add throws if two documents
            // in the list share a name.
            if (documentsList == null)
            {
                throw new ArgumentNullException(nameof(documentsList));
            }

            Dictionary<string, StatusEnum> statusResults = new Dictionary<string, StatusEnum>();

            // ToList enumerates the sequence once only to count it, and the foreach below
            // enumerates it again.
            if (documentsList.ToList().Count == 0)
            {
                return statusResults;
            }

            foreach (InventoryDocument documentHeader in documentsList)
            {
                WritableDatabase.BeginTransaction();

                try
                {
                    long documentId = InsertDocumentHeader(documentHeader);
                    if (documentId == -1)
                    {
                        statusResults.Add(documentHeader.Name, StatusEnum.DocumentInsertFailed);
                        // continue still runs the finally block, which ends the transaction
                        // without committing.
                        continue;
                    }

                    var result = InsertDocumentPositions(documentHeader.Positions, documentId);
                    // When a position insert fails, the whole transaction rolls back, header
                    // included, and no entry for this document is added to the results.
                    if (result == StatusEnum.Success)
                    {
                        WritableDatabase.SetTransactionSuccessful();
                        statusResults.Add(documentHeader.Name, StatusEnum.Success);
                    }
                }
                finally
                {
                    WritableDatabase.EndTransaction();
                }

            }

            return statusResults;
        }

        /// <summary>
        ///     Use this method to insert single document header, example from remote server.
        /// </summary>
        /// <param name="document"></param>
        /// <returns> Inserted document id. If any problem occurs, returned value is -1. </returns>
        private long InsertDocumentHeader(InventoryDocument document)
        {
            // Returns -1 when Insert throws and passes on Insert's own -1 for a rejected row.
            // Callers test only for -1.
            long result;
            try
            {
                result = WritableDatabase.Insert(
                    InventoryDocDbAbstraction.DbTable,
                    string.Empty,
                    PrepareValuesForDocumentInsert(document));
            }
            catch (Exception)
            {
                return -1;
            }

            return result;
        }
        /// <summary>
        /// Only name, type and DocIsCC are written. Every other DocTable1 column takes its table
        /// default.
        /// </summary>
        private ContentValues PrepareValuesForDocumentInsert(InventoryDocument document)
        {
            ContentValues value1 = new ContentValues();

            value1.Put(InventoryDocDbAbstraction.DocOpis, document.Name);
            value1.Put(InventoryDocDbAbstraction.DocTyp, document.DocumentType);
            value1.Put(InventoryDocDbAbstraction.DocIsCC, document.DocIsCC);

            return value1;
        }

        /// <summary>
        /// Stops at the first position that returns -1. The rows inserted before it stay only until
        /// the caller's transaction rolls back.
        /// </summary>
        private StatusEnum InsertDocumentPositions(List<InventoryPositionOnDocument> positions, long documentId)
        {
            foreach (InventoryPositionOnDocument item in positions)
            {
                long posLong = InsertDocumentPosition(item, documentId);
                if (posLong == -1)
                {
                    return StatusEnum.DocumentPositionInsertFailed;
                }
            }

            return StatusEnum.Success;
        }

        private StatusEnum InsertDocumentPositionsExtend(List<InventoryPositionExtendOnDocument> positions, long documentId)
        {
            foreach (InventoryPositionExtendOnDocument item in positions)
            {
                long posLong = InsertDocumentPositionExtend(item, documentId);
                if (posLong == -1)
                {
                    return StatusEnum.DocumentPositionInsertFailed;
                }
            }

            return StatusEnum.Success;
        }

        /// <summary>
        ///     Use this method to insert single document, example from remote server.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="documentId"></param>
        /// <returns></returns>
        private long InsertDocumentPosition(InventoryPositionOnDocument position, long documentId)
        {
            // Insert returns the new row id, or -1 when SQLite rejects the row, and
            // InsertDocumentPositions stops on that value.
            return WritableDatabase.Insert(
                InventoryDocDbAbstraction.PositionTable,
                string.Empty,
                PrepareValuesForDocumentPositionInsert(position, documentId));
        }

        /// <summary>
        ///     Use this method to insert single document, example from remote server.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="documentId"></param>
        /// <returns></returns>
        private long InsertDocumentPositionExtend(InventoryPositionExtendOnDocument position, long documentId)
        {
            // Same as InsertDocumentPosition, but writes to the extend table with the tag fields.
            return WritableDatabase.Insert(
                InventoryDocDbAbstraction.PositionExtendTable,
                string.Empty,
                PrepareValuesForDocumentPositionExtendInsert(position, documentId));
        }

        /// <summary>
        ///     Use this method to update single document pos, example from remote server.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="documentId"></param>
        /// <returns></returns>
        private long UpdateDocumentPosition(InventoryPositionOnDocument position, long documentId)
        {
            // Finds the row by ParentId, used as a Table2Id string, and rewrites document id,
            // barcode and both quantities. Returns the number of rows changed, which is 0 when the
            // id matches nothing.
            return WritableDatabase.Update(
                    InventoryDocDbAbstraction.PositionTable,
                    PrepareValuesForDocumentPositionInsert(position, documentId),
                    "Table2Id = ?",
                    new string[] { position.ParentId });
        }

        /// <summary>
        /// Id1 is not set here, so inserted positions have NULL Id1 and updated ones keep their
        /// current value. Each null quantity is written as NULL, not 0.
        /// </summary>
        private ContentValues PrepareValuesForDocumentPositionInsert(InventoryPositionOnDocument position, long docId)
        {
            ContentValues value1 = new ContentValues();

            value1.Put(InventoryDocDbAbstraction.PosDocId1, docId);
            value1.Put(InventoryDocDbAbstraction.PosKodKreskowy1, position.BarCode);

            if (position.Amount.HasValue)
            {
                value1.Put(InventoryDocDbAbstraction.PosIlosc, Convert.ToDouble(position.Amount));
            }
            else
            {
                value1.PutNull(InventoryDocDbAbstraction.PosIlosc);
            }

            if (position.AmountExpected.HasValue)
            {
                value1.Put(InventoryDocDbAbstraction.PosIloscZad, Convert.ToDouble(position.AmountExpected));
            }
            else
            {
                value1.PutNull(InventoryDocDbAbstraction.PosIloscZad);
            }

            return value1;
        }

        /// <summary>
        /// The Table2Id column of the extend table is not filled here. The rows are tied to their
        /// document only through DocId and their tag fields.
        /// </summary>
        private ContentValues PrepareValuesForDocumentPositionExtendInsert(InventoryPositionExtendOnDocument position, long docId)
        {
            ContentValues value1 = new ContentValues();

            value1.Put(InventoryDocDbAbstraction.PosExDocId, docId);
            value1.Put(InventoryDocDbAbstraction.PosExCodeInBase, position.CodeInBase);
            value1.Put(InventoryDocDbAbstraction.PosExTagEPC, position.TagEPC);
            value1.Put(InventoryDocDbAbstraction.PosExTagTID, position.TagTID);
            value1.Put(InventoryDocDbAbstraction.PosExTagEpcDecode, position.TagEpcDecode);

            return value1;
        }

        #endregion
    }
}
