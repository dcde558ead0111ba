using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل کالاهای مشمول مالیات
    /// این مدل برای فاکتور های چند رقمی استفاده می شود
    /// </summary>
    public class StuffIdModel
    {
        /// <summary>
        /// شماره کالای مشمول مالیات
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// نام کالای مشمول مالیات
        /// </summary>
        public string DescriptionOfID { get; set; }
        /// <summary>
        /// نوع کالای مشمول مالیات
        /// </summary> 
        public string Type { get; set; }


        /// <summary>
        /// تاریخ قانون تشویق صنایع نوپا و کمتر توسعه یافته و حمایت از تحقیق و توسعه در صنعت به شماره 1650/پ مورخ 1399/06/19 مجلس شورای اسلامی
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// تعرفه اختصاصی یا عمومی
        /// </summary>
        public string SpecialOrGeneral { get; set; }

        /// <summary>
        /// مشمول یا غیر مشمول
        /// </summary>
        public string TaxableOrFree { get; set; }


        /// <summary>
        /// اهداف گمرکی مالیاتی
        /// </summary>
        public string VatCustomPurposes { get; set; }

        /// <summary>
        /// مشخص میکند کالای مشمول مالیات چه درصدی مالیات دارد
        /// </summary>
        public string Vat { get; set; }

    }
}
