using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل زیر گروه 
    /// تقسیم قسمت کالاها در جداول جزیات فاکتور ها به زیر گروه ها
    /// مثلا کتاب ها و سس ها و رب ها و دفتر ها و بسته بندی و... که در گروه 
    /// خوراکی ها و سایر کالاها و کتاب تقسیم می شوند
    /// </summary>
    [Table("KindKala")]
    public class KindKalaModel
    {
        /// <summary>
        ///  شماره یکتا نوع کالا 
        ///  کد دو رقمی 
        /// شماره تعداد گروه ها 
        /// * 1 => کالا
        /// * 2 => خدمات 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        ///  نام نوع کالا 
        /// </summary>
        public string KindName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// These are the goods records that belong to this kind, where 1 means goods and 2 means
        /// services.
        /// </summary>
        public ICollection<KalaModel> Kalas { get; set; }

        #endregion
    }
}
