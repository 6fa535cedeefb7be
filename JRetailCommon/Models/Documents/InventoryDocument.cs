// Inventory documents as they travel to and from the API (JSON, default property names).
using System;
using System.Collections.Generic;

namespace JRetailCommon.Models.Documents
{
    public class InventoryDocument
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DocumentType { get; set; }
        public int DocIsCC { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedOnDevice { get; set; }
        public bool IsSelectedToDownloadFromAPI { get; set; }
        /// <summary>
        /// Positions and PositionsExtend start as empty lists, so a new document can be filled
        /// without creating them first.
        /// </summary>
        public List<InventoryPositionOnDocument> Positions { get; set; } = new List<InventoryPositionOnDocument>();
        public List<InventoryPositionExtendOnDocument> PositionsExtend { get; set; } = new List<InventoryPositionExtendOnDocument>();
    }

    public class InventoryPositionOnDocument
    {
        public string ParentId { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a position can carry no amount at all, which stays apart from 0.
        /// </summary>
        public decimal? Amount { get; set; }
        public decimal? AmountExpected { get; set; }
    }

    /// <summary>
    /// It has no ParentId, unlike InventoryPositionOnDocument, so it belongs to a document only by
    /// sitting in that document's PositionsExtend list.
    /// </summary>
    public class InventoryPositionExtendOnDocument
    {
        public string CodeInBase { get; set; }
        public string TagEPC { get; set; }
        public string TagTID { get; set; }
        public string TagEpcDecode { get; set; }
    }
}
