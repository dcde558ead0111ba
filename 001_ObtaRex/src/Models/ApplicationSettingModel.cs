using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل تنظیمات برنامه در دیتابیس اصلی
    /// مثل پوسته و وضعیت فروشگاه
    /// </summary>
    [Table("ApplicationSetting")]
    public class ApplicationSettingModel
    {
        /// <summary>
        /// شماره یکتای تنظیم
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// کلید تنظیم
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// مقدار تنظیم
        /// </summary>
        public string Value { get; set; }
    }
}
