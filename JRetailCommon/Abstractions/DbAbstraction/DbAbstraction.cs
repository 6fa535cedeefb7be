// Table and column names of the device database (as SQLiteHelper creates the tables).
namespace JRetailCommon.Abstractions.DbAbstraction
{
    /// <summary>
    /// Each constant except DbTable is named after the StockItem property of the same name, one
    /// column per property.
    /// </summary>
    public static class StockItemDbAbstraction
    {
        public const string DbTable = "Table1";
        public const string BarCode = "KodKreskowy";
        public const string Name = "Nazwa";
        public const string PurchasePrice = "CenaPC";
        public const string SellingPrice = "CenaPC2";
        public const string AmountInStock = "IloscPC";
        public const string Index = "Indeks";
        public const string Unit = "Jednostka";
        public const string UnitPrice = "CenaZaJednostke";
        public const string Weight = "Gramatura";
        public const string Divider = "Dzielnik";
    }

    /// <summary>
    /// Holds names for three tables: DbTable with the Doc* columns, PositionTable with the Pos*
    /// columns and PositionExtendTable with the PosEx* columns.
    /// </summary>
    public static class InventoryDocDbAbstraction
    {
        public const string DbTable = "DocTable1";
        public const string DocOpis = "DocOpis";
        public const string DocTyp = "DocTyp";
        public const string DocIsCC = "DocIsCC";
        public const string PositionTable = "Table2";
        public const string PosDocId1 = "DocId1";
        public const string PosKodKreskowy1 = "KodKreskowy1";
        public const string PosIlosc = "Ilosc";
        public const string PosIloscZad = "IloscZad";
        /// <summary>
        /// Besides PosExDocId, its column names equal the InventoryPositionExtendOnDocument
        /// property names (CodeInBase, TagEPC, TagTID, TagEpcDecode).
        /// </summary>
        public const string PositionExtendTable = "Table2Extend";
        public const string PosExDocId = "DocId";
        public const string PosExCodeInBase = "CodeInBase";
        public const string PosExTagEPC = "TagEPC";
        public const string PosExTagTID = "TagTID";
        public const string PosExTagEpcDecode = "TagEpcDecode";
    }

    /// <summary>
    /// A name/value table: settings are stored as rows of one key column and one value column, not
    /// as one column per setting.
    /// </summary>
    public static class ParamSettingsDbAbstraction
    {
        public const string DbTable = "Table1Info";
        public const string KeyColumnName = "Parametr_Name";
        public const string ValueColumnName = "Wartosc";
    }
}
