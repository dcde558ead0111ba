using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل موضوع فاکتور
    /// این مدل موضوع های مربوط به فاکتور چند رقمی هستند 
    /// </summary>
    [Table("MozooInvoice")]
    public class MozooInvoiceModel
    {
        /// <summary>
        /// شماره یکتای موضوع فاکتور 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام موضوع فاکتور 
        /// </summary>
        public string MozooName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// This is the reverse side of InvoiceModel.Mozoo. It contains the invoices that have this
        /// subject.
        /// </summary>
        public ICollection<InvoiceModel> invoices {  get; set; }

        #endregion
    }
}
