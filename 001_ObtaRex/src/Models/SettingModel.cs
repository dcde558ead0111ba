using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل تنظیمات خروجی های اتومات سیستم
    /// مثل خروجی فاکتور ها به صورت پی دی اف و اکسل و غیره
    /// </summary>
    [Table("Setting")]
    public class SettingModel
    {
        /// <summary>
        /// شماره یکتای تنظیمات
        /// </summary>
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// کلید همان سطر تنظیمات
        /// مثل "AutomationPDF" یا "AutomationExcel"
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// مقدار کلید
        /// مثلا و ... "false"
        /// </summary>
        public string Value { get; set; }
    }
}
