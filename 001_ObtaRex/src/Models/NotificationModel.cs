using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل نوتیفیکشن
    /// دارای یک دیتابیس جدا برای ذخیره تمام نوتیفیکشن ها 
    /// ارسال شده به سیستم  
    /// </summary>
    [Table("Notification")]
    public class NotificationModel
    {
        /// <summary>
        /// شماره یکتای نوتیفیکشن 
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// تیتر نوتیفیکشن 
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// متن اصلی نوتیفیکشن 
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// تاریخ ثبت اطلاعیه 
        /// </summary>
        public DateTime Created_at { get; set; }
        /// <summary>
        /// تاریخ تنظیم شده برای ارسال اطلاعیه 
        /// </summary>
        public DateTime Expire_at { get; set; }
        /// <summary>
        /// شماره اختصاصی جهت دسترسی سمت سرور به این اطلاعیه 
        /// </summary>
        public int IdSystem { get; set; }
        /// <summary>
        /// تعیین مقدار خوانده شده یا نشدن اطلاعیه 
        /// خوانده نشده = 0
        /// و خوانده شده = 1
        /// </summary>
        public int Read { get; set; }
    }
}
