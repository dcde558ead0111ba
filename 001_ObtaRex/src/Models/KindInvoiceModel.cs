using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوع فاکتور 
    /// فروش , برگشت فروش , ارزی و غیره 
    /// </summary>
    [Table("KindInvoice")]
    public class KindInvoiceModel
    {
        /// <summary>
        /// شناسه یکتایی نوع فاکتور  
        /// * 1 => فروش
        /// * 2 => برگشت فروش
        /// * 3 => ارزی
        /// * 4 => مصرف و نقل و انتقال داخلی
        /// * 5 => مشارکت در سرمایه
        /// * 6 => طرف قرارداد شرایط خاص
        /// * 7 => اصالح اطلاعات(مفاد ماده 215 قانون مالیات های مستقیم)
        /// * 8 => تجاری
        /// * 9 => خرید
        /// * 10 => اصالح الکترونیکی قانون اصالح قسمتی از قانون مالیات های مستقیم مصوب 01/03/1394
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام نوع فاکتور 
        /// </summary>
        public string KindName { get; set; }


        #region Relations With Other Tables 

        /// <summary>
        /// This is the reverse side of InvoiceModel.Kind. It contains every invoice whose Kind
        /// equals this ID.
        /// </summary>
        public ICollection<InvoiceModel> invoices { get; set; }
        /// <summary>
        /// This is the reverse side of OlgooInvoiceModel.IDKind. Each invoice kind owns the
        /// patterns allowed for it.
        /// </summary>
        public ICollection<OlgooInvoiceModel> olgooInvoices { get; set; }

        #endregion
    }
}
