using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل پرداخت الکترونکیی فاکتور ها 
    /// *به ازای هر فاکتور تعداد تصادفی و جدا از هم 
    /// می تواند وجود داشته باشد*
    /// </summary>
    [Table("InvoicePay")]
    public class InvoicePayModel
    {
        /// <summary>
        /// شناسه اختصاصی جهت تمایز از سایر سطرهای سایر فاکتورها
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// شماره یکتا فاکتور 
        /// </summary>
        public int IDInvoice { get; set; }
        /// <summary>
        /// شماره سطر هر فاکتور ( تا 10)
        /// </summary>
        public int Radif {  get; set; }
        /// <summary>
        /// شماره سوئیچ 
        /// </summary>
        public string NumSwich {  get; set; }
        /// <summary>
        /// کد پاینده 
        /// </summary>
        public string NumPazirande { get; set; }
        /// <summary>
        /// شماره پیگیری سوئیچ 
        /// </summary>
        public string NumPayane { get; set; }
        /// <summary>
        /// شماره نوع پرداخت 
        /// </summary>
        public int KindPardakht { get; set; }
        /// <summary>
        /// شماره پیگیری صورت حساب 
        /// </summary>
        public string NumPeygiri { get; set; }
        /// <summary>
        /// شماره کارت پرداخت کننده 
        /// </summary>
        public string NumKart { get; set; }
        /// <summary>
        /// کد ملی پرداخت کننده 
        /// </summary>
        public string NationalCode { get; set; }
        /// <summary>
        /// تاریخ پرداخت 
        /// </summary>
        public string DatePay {  get; set; }
        /// <summary>
        /// مبلغ پرداخت شده 
        /// </summary>
        public double SumPay { get; set; }

        #region Relations With Other Tables

        /// <summary>
        /// Every payment row belongs to one invoice through IDInvoice, and one invoice can have
        /// many payment rows.
        /// </summary>
        [ForeignKey("IDInvoice")]
        [Column("ID")]
        public InvoiceModel InvoiceModel { get; set; }
        /// <summary>
        /// KindPardakht is an int, so a code written with a leading zero, such as "03", is stored
        /// as 3. That makes 01 and 1 the same key value.
        /// </summary>
        [ForeignKey("KindPardakht")]
        [Column("ID")]
        public KindPardakhtModel kindPardakhtModel { get; set; }

        #endregion
    }
}
