using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل الگوهای فاکتور 
    /// </summary>
    [Table("OlgooInvoice")]
    public class OlgooInvoiceModel
    {
        /// <summary>
        /// شماره یکتای الگو 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// شماره نوع فاکتور 
        /// </summary>
        public int IDKind {  get; set; }
        /// <summary>
        /// کد الگو فاکتور 
        /// *[ 1 , 2 , 4 , 5 , 8 , 9  ]*
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// نام الگوی فاکتور 
        /// </summary>
        public string OlgooName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// IDKind must match an existing invoice-kind ID. That link ties each pattern to a single
        /// invoice kind.
        /// </summary>
        [ForeignKey("IDKind")]
        [Column("ID")]
        public KindInvoiceModel kindInvoiceModel { get; set; }

        /// <summary>
        /// This is the reverse side of InvoiceModel.Olgoo. It contains the invoices issued under
        /// this pattern.
        /// </summary>
        public ICollection<InvoiceModel> invoices { get; set; }

        #endregion
    }
}
