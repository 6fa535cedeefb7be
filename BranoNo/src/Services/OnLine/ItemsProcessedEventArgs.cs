using JRetailCommon.Models.Enums;
using System;
using System.Collections.Generic;

namespace BranoNo.Services.OnLine
{
    /// <summary>
    /// Progress and result data passed to handlers while API items are processed.
    /// </summary>
    public class ItemsProcessedEventArgs : EventArgs
    {
        /// <summary>
        /// Type of operation
        /// </summary>
        public ApiOperationEnum OperationType { get; set; }
        /// <summary>
        /// Type of process item
        /// </summary>
        public ApiItemsEnum ItemType { get; set; }
        /// <summary>
        /// Operation status
        /// </summary>
        public StatusEnum OperationStatus { get; set; }
        /// <summary>
        /// Number left to process
        /// </summary>
        public int LeftToProcessAmount { get; set; }
        /// <summary>
        /// Number inserted to database
        /// </summary>
        public int InsertedToDbAmount { get; set; }
        /// <summary>
        /// Number of items in database
        /// </summary>
        public string AmountInDb { get; set; }
        /// <summary>
        /// Information to be displayed during item processing
        /// </summary>
        public string ProcessingMessage { get; set; }
        /// <summary>
        /// Item processing status
        /// </summary>
        public StatusEnum ProcessingStatus { get; set; }
        /// <summary>
        /// List of info messages returned by Api
        /// </summary>
        public List<string> ApiResponseMessages { get; set; }
        /// <summary>
        /// Downloaded rows count
        /// </summary>
        public int DownloadedItemsCount { get; set; }

        /// <summary>
        /// Both statuses start as Success and both types as Undefined. The message list is never
        /// null initially, so handlers can add to it directly. Counts start at 0, strings at null.
        /// </summary>
        public ItemsProcessedEventArgs()
        {
            ItemType = ApiItemsEnum.Undefined;
            OperationType = ApiOperationEnum.Undefined;
            OperationStatus = StatusEnum.Success;
            ProcessingStatus = StatusEnum.Success;
            ApiResponseMessages = new List<string>();
        }
    }
}
