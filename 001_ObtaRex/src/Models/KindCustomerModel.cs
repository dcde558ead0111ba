using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوع مشتری
    /// </summary>
    [Table("KindCustomer")]
    public class KindCustomerModel
    {
        /// <summary>
        /// شماره یکتای نوع مشتری 
        /// کد چند رقمی  
        /// * 1 => حقیقی
        /// * 2 => حقوقی
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام نوع مشتری 
        /// </summary>
        public string KindName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// Each customer refers to one of these kinds, either 1 or 2.
        /// </summary>
        public ICollection<CustomerModel> customers { get; set; }

        #endregion
    }
}
