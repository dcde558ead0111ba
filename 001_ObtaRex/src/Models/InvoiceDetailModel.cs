using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل جزییات فاکتور 
    /// </summary>
    [Table("InvoiceDetail")]
    public class InvoiceDetailModel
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
        /// شماره سطر هر فاکتور ( تا 3000 )
        /// </summary>
        public int Radif { get; set; }
        /// <summary>
        /// شماره یکتا کالا 
        /// </summary>
        public long IDKala { get; set; }
        /// <summary>
        /// تعداد کالا 
        /// </summary>
        public double Tedad { get; set; }
        /// <summary>
        /// وزن خالص کالا
        /// </summary>
        public double VaznKhales { get; set; }
        /// <summary>
        /// مبلغ کل کالا 
        /// </summary>
        public double Mablagh { get; set; }
        /// <summary>
        /// میزان ارز
        /// </summary>
        public double MizanArz { get; set; }
        /// <summary>
        /// نوع ارز 
        /// </summary>
        public string NoeArz { get; set; }
        /// <summary>
        /// نرخ ارز 
        /// </summary>
        public double NerkhArzBaRial { get; set; }
        /// <summary>
        /// ارزش ریالی کالا
        /// </summary>
        public double ArzeshRiali { get; set; }
        /// <summary>
        /// ارزش ارزی کالا 
        /// </summary>
        public double ArzeshArzi { get; set; }
        /// <summary>
        /// مبلغ قبل از اعمال تخفیف کالا 
        /// </summary>
        public double MabGhablTakhfif { get; set; }
        /// <summary>
        /// مبلغ تخفیف کالا 
        /// </summary>
        public double MabTakhfif { get; set; }
        /// <summary>
        /// مبلغ بعد از اعمال تخفیف کالا
        /// </summary>
        public double MabBaadTakhfif { get; set; }
        /// <summary>
        /// مبلغ مالیات کالا
        /// </summary>
        public double MabMaliat { get; set; }
        /// <summary>
        /// مبلغ سایر مالیات ها یا عوارض کالا 
        /// </summary>
        public double MabSaierMaliat { get; set; }
        /// <summary>
        /// مبلغ سایر وجوه یا بسته بندی کالا 
        /// </summary>
        public double MabSaierVojooh { get; set; }
        /// <summary>
        /// مبلغ اجرت ساخت 
        /// </summary>
        public double OjratSakht { get; set; }
        /// <summary>
        /// سود فروشنده 
        /// </summary>
        public double SoodForooshande { get; set; }
        /// <summary>
        /// حق العمل 
        /// </summary>
        public double HagholAmal { get; set; }
        /// <summary>
        /// جمع اجرت های کالا 
        /// </summary>
        public double SumOjrat { get; set; }
        /// <summary>
        /// پرداخت نقدی کالا 
        /// </summary>
        public double Naghd { get; set; }
        /// <summary>
        /// مبلغ کل مالیات فاکتور 
        /// </summary>
        public double SumMaliatAzPardakht { get; set; }
        /// <summary>
        /// شماره اقتصادی حق العمل کاری 
        /// </summary>
        public string HagholAmalId { get; set; }
        /// <summary>
        /// مبلغ کل فاکتور
        /// </summary>
        public double SumMablagh { get; set; }
        /// <summary>
        /// تفاوت قیمت خرید ارز حین صدور فاکتور
        /// </summary>
        public double DiffBuySellArz { get; set; }
        /// <summary>
        /// محاسبه مالیات عملکرد
        /// </summary>
        public double MakhazMaliatArz { get; set; }
        /// <summary>
        /// نرخ مالیات سود و اجرت
        /// </summary>
        public double NerkhMaliatSoodOjrat { get; set; }
        /// <summary>
        /// عیار طلا
        /// </summary>
        public double AyarTala { get; set; }

        #region Relations With Other Tables

        /// <summary>
        /// IDInvoice holds the parent invoice's ID. Every detail row must point to an existing
        /// invoice, and the invoice lists its rows through invoiceDetailModel.
        /// </summary>
        [ForeignKey("IDInvoice")]
        [Column("ID")]
        public InvoiceModel InvoiceModel { get; set; }
        /// <summary>
        /// IDKala is a long so that it matches the key type of the goods record it references.
        /// Changing the type on one side alone breaks the relationship mapping.
        /// </summary>
        [ForeignKey("IDKala")]
        [Column("Code")]
        public KalaModel kalaModel { get; set; }

        #endregion
    }

}
