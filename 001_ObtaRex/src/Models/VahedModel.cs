using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل واحد اندازه گیری کالا
    /// </summary>
    [Table("Vahed")]
    public class VahedModel
    {
        /// <summary>
        /// شماره یکتای واحد
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام واحد
        /// </summary>
        public string VahedName { get; set; }


        #region Relations With Other Tables

        /// <summary>
        /// The goods records measured in this unit.
        /// </summary>
        public ICollection<KalaModel> Kalas { get; set; }

        #endregion
    }
}
