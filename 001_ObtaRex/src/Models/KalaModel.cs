using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل کالا و خدمات
    /// </summary>
    [Table("Kala")]
    public class KalaModel
    {
        /// <summary>
        /// شماره یکتای کالا
        /// برابر با کد حسابداری که هنگام ثبت داده می شود
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long ID { get; set; }
        /// <summary>
        /// کد حسابداری کالا
        /// </summary>
        public long Code { get; set; }
        /// <summary>
        /// حرف اول نام کالا
        /// </summary>
        public string CharName { get; set; }
        /// <summary>
        /// رنگ پس زمینه
        /// </summary>
        public string BgColor { get; set; }
        /// <summary>
        /// شناسه کالا/خدمت در سامانه مودیان
        /// </summary>
        public string TaxId { get; set; }
        /// <summary>
        /// نام کالا
        /// </summary>
        public string KalaName { get; set; }
        /// <summary>
        /// نوع کالا
        /// * 1 => کالا
        /// * 2 => خدمات
        /// </summary>
        public int Kind { get; set; }
        /// <summary>
        /// واحد اندازه گیری
        /// </summary>
        public int Vahed { get; set; }
        /// <summary>
        /// نرخ ارزش افزوده
        /// </summary>
        public double NerkhArzesh { get; set; }
        /// <summary>
        /// نرخ سایر وجوه
        /// </summary>
        public double NerkhVojooh { get; set; }
        /// <summary>
        /// موضوع سایر وجوه
        /// </summary>
        public string MozooVojooh { get; set; }
        /// <summary>
        /// موضوع سایر مالیات
        /// </summary>
        public string MozooSaierMaliat { get; set; }
        /// <summary>
        /// نرخ سایر مالیات
        /// </summary>
        public double NerkhSaierMaliat { get; set; }
        /// <summary>
        /// وضعیت کالا
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// بارکد کالا
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// نرخ پیشفرض اجرت
        /// </summary>
        public string NerkhPishfarzOjrat { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// Vahed holds the ID of an existing unit row.
        /// </summary>
        [ForeignKey("Vahed")]
        public VahedModel vahedModel { get; set; }
        /// <summary>
        /// Kind holds 1 for goods or 2 for services.
        /// </summary>
        [ForeignKey("Kind")]
        public KindKalaModel kindkalaModel { get; set; }
        /// <summary>
        /// Status holds 0 for deleted or 1 for active.
        /// </summary>
        [ForeignKey("Status")]
        public StatusModel statusModel { get; set; }

        #endregion
    }
}
