using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل شرکت ها
    /// هر شرکت فایل دیتابیس جداگانه ای به نام DbName دارد
    /// </summary>
    [Table("Company")]
    public class CompanyModel
    {
        /// <summary>
        /// شماره یکتای شرکت
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام شرکت
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// حرف اول نام شرکت
        /// </summary>
        public string CharName { get; set; }
        /// <summary>
        /// رنگ پس زمینه
        /// </summary>
        public string BgColor { get; set; }
        /// <summary>
        /// کد اقتصادی
        /// </summary>
        public string CodeEghtesadi { get; set; }
        /// <summary>
        /// شناسه یکتای حافظه مالیاتی
        /// </summary>
        public string IdTax { get; set; }
        /// <summary>
        /// کلید خصوصی
        /// </summary>
        public string PvKey { get; set; }
        /// <summary>
        /// کلید عمومی
        /// </summary>
        public string PubKey { get; set; }
        /// <summary>
        /// کلید عمومی سازمان
        /// </summary>
        public string PubKeyOrg { get; set; }
        /// <summary>
        /// کد پستی
        /// </summary>
        public string PostalCode { get; set; }
        /// <summary>
        /// آدرس
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// تلفن
        /// </summary>
        public string Tell { get; set; }
        /// <summary>
        /// کد شعبه
        /// </summary>
        public string CodeShobe { get; set; }
        /// <summary>
        /// شناسه ثبت قرارداد
        /// </summary>
        public string SabtGharardadId { get; set; }
        /// <summary>
        /// کد گمرک محل اظهار
        /// </summary>
        public string CodeGomrokEzhar { get; set; }
        /// <summary>
        /// کد اقتصادی آژانس
        /// </summary>
        public string CodeEghtesadiAzhans { get; set; }
        /// <summary>
        /// نام فایل دیتابیس شرکت
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// وضعیت شرکت
        /// </summary>
        public int Status { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// Status holds the ID of a row in the status table: 0 deleted, 1 active.
        /// </summary>
        [ForeignKey("Status")]
        public StatusModel statusModel { get; set; }

        #endregion
    }
}
