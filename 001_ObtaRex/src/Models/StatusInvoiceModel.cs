using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models

{
    /// <summary>
    /// مدل وضعیت فاکتور 
    /// </summary>
    [Table("StatusInvoice")]
    public class StatusInvoiceModel
    {
        /// <summary>
        /// شماره یکتای وضعیت فاکتور 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام وضعیت فاکتور
        /// *کد چند رقمی*
        /// * 0 => ناقص 
        /// * 1 => در حال پردازش 
        /// * 2 => ارسال مجدد 
        /// * 3 => آماده ارسال  
        /// * 4 => خطا  
        /// * 5 => باطل شده  
        /// * 6 => غیر فعال {ناقص. در حال پردازش. ارسال مجدد. خطا} می شوند
        /// </summary>
        public string StatusName { get; set; }


        #region Relations With Other Tables
        
        /// <summary>
        /// This is the reverse side of InvoiceModel.Status. It contains every invoice currently at
        /// this status, with the codes listed on StatusName above.
        /// </summary>
        public ICollection<InvoiceModel> invoicess { get; set; }

        #endregion
    }
}
