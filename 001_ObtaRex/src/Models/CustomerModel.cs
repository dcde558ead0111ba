using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل مشتری (خریدار)
    /// </summary>
    [Table("Customer")]
    public class CustomerModel
    {
        /// <summary>
        /// شماره یکتای مشتری
        /// برابر با کد حسابداری که هنگام ثبت داده می شود
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long ID { get; set; }
        /// <summary>
        /// کد حسابداری مشتری
        /// </summary>
        public long Code { get; set; }
        /// <summary>
        /// حرف اول نام مشتری
        /// </summary>
        public string CharName { get; set; }
        /// <summary>
        /// رنگ پس زمینه
        /// </summary>
        public string BgColor { get; set; }
        /// <summary>
        /// نام مشتری
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// نوع مشتری
        /// * 1 => حقیقی
        /// * 2 => حقوقی
        /// </summary>
        public int Kind { get; set; }
        /// <summary>
        /// کد ملی / شناسه ملی
        /// </summary>
        public string NationalCode { get; set; }
        /// <summary>
        /// کد اقتصادی
        /// </summary>
        public string CodeEghtesadi { get; set; }
        /// <summary>
        /// کد پستی
        /// </summary>
        public string CodePosti { get; set; }
        /// <summary>
        /// تلفن
        /// </summary>
        public string Tell { get; set; }
        /// <summary>
        /// آدرس
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// کد شعبه
        /// </summary>
        public string CodeShobe { get; set; }
        /// <summary>
        /// شماره گذرنامه
        /// </summary>
        public string PassportId { get; set; }
        /// <summary>
        /// شماره قرارداد
        /// </summary>
        public string ShomareGharardad { get; set; }
        /// <summary>
        /// وضعیت مشتری
        /// </summary>
        public int Status { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// Kind holds 1 for a person or 2 for a legal entity.
        /// </summary>
        [ForeignKey("Kind")]
        public KindCustomerModel kindCustomerModel { get; set; }
        /// <summary>
        /// Status holds 0 for deleted or 1 for active.
        /// </summary>
        [ForeignKey("Status")]
        public StatusModel statusModel { get; set; }

        #endregion
    }
}
