using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوع پرداخت فاکتور ها 
    /// چند رقمی   
    /// </summary>
    [Table("KindPardakht")]
    public class KindPardakhtModel
    {
        /// <summary>
        /// شماره یکتای نوع پرداخت فاکتور 
        /// * 00 => سایر
        /// * 01 => ثبت درآمد اختصاصی نفت
        /// * 02 => آدرس الکترونیکی سازمان امور مالیاتی کشور
        /// * 03 => کارتخوان
        /// * 04 => ثبت وجه پرداختی به حساب مالیاتی
        /// * 05 => درگاه پرداخت اینترنتی
        /// * 06 => کارت پرداخت به حساب مالیاتی
        /// * 1 => نقدی
        /// * 2 => نسیه
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام نوع پرداخت فاکتور 
        /// </summary>
        public string KindName { get; set; }

        #region Relations With Other Tables

        /// <summary>
        /// Because the key is an int, a code of 00 is stored as 0, and 01 and 1 become the same key
        /// value. Those codes cannot coexist as separate rows.
        /// </summary>
        public ICollection<InvoicePayModel> invoicePayModel { get; set; }

        #endregion
    }
}
