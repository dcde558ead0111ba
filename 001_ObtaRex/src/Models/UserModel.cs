using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل کاربران
    /// </summary>
    [Table("User")]
    public class UserModel
    {
        /// <summary>
        /// شماره یکتای کاربر
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// نام کاربری
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// رمز عبور
        /// </summary>
        public string Password { get; set; }
    }
}
