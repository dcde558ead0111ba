using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوع تسویه فاکتور
    /// این مدل نوع های تسویه مربوط به فاکتور چند رقمی هستند 
    /// </summary>
    [Table("KindTasvieInvoice")]
    public class KindTasvieInvoiceModel
    {
        /// <summary>
        /// شماره یکتای نوع تسویه فاکتور 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام نوع تسویه فاکتور 
        /// </summary>
        public string KindTasvieName { get; set;}

        #region Relations With Other Tables

        /// <summary>
        /// This is the reverse side of InvoiceModel.Tasvie. It contains the invoices settled with
        /// this kind.
        /// </summary>
        public ICollection<InvoiceModel> invoices { get; set; }

        #endregion
    }
}
