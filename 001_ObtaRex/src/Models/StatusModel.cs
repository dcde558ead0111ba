using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل وضعیت تنظیمات مرتبط با آن 
    /// </summary>
    [Table("Status")]
    public class StatusModel
    {
        /// <summary>
        /// شماره یکتای وضعیت 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام وضعیت 
        /// *کد یک رقمی * 
        /// * 0 => حذف شده
        /// * 1 فعال => 
        /// </summary>
        public string StatusName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// This status table is separate from the invoice status table, so its IDs are not invoice
        /// status codes. Here 0 means deleted and 1 means active.
        /// </summary>
        public ICollection<KalaModel> Kalas { get; set; }
        /// <summary>
        /// This contains the customers that carry this status ID.
        /// </summary>
        public ICollection<CustomerModel> customers { get; set; }
        /// <summary>
        /// This contains the companies that carry this status ID.
        /// </summary>
        public ICollection<CompanyModel> companies {  get; set; }

        #endregion
    }
}
