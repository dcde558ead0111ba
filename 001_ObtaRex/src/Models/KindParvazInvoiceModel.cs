using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوع پرواز فاکتور
    /// این مدل پرواز های مربوط به فاکتور های چند رقمی هستند 
    /// </summary>
    [Table("KindParvazInvoice")]
    public class KindParvazInvoiceModel
    {
        /// <summary>
        /// شماره یکتای نوع پرواز فاکتور 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام نوع پرواز فاکتور 
        /// </summary>
        public string ParvazName { get; set; }

        #region Relations With Other Tables

        /// <summary>
        /// This is the reverse side of InvoiceModel.KindParvaz. It contains the invoices that carry
        /// this ID.
        /// </summary>
        public ICollection<InvoiceModel> invoices { get; set; }

        #endregion
    }
}
