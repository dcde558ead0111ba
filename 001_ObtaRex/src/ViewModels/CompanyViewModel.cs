/*
 * Two flat row shapes describe a company: ForList carries the few fields a grid row needs, and
 * ForExportExcel carries the full column set. Neither holds logic or checks, so each value is kept
 * exactly as it is set, and each export header text lives only in its DisplayName attribute.
 */
using System.ComponentModel;

namespace ObtaRex.ViewModels
{
    /// <summary>
    /// Serves only to group the nested shapes; it has no members of its own.
    /// </summary>
    public class CompanyViewModel
    {
        /// <summary>
        /// A row for the company list grid. CharName and BgColor drive its badge.
        /// </summary>
        public class ForList
        {
            public int ID { get; set; }
            public string BgColor { get; set; }
            public string CharName { get; set; }
            public string CodeEghtesadi { get; set; }
            public string CompanyName { get; set; }
            /// <summary>
            /// DbName is carried only by the list row; the export shape has no such column.
            /// </summary>
            public string DbName { get; set; }
            public string IdTax { get; set; }
            public string Tell { get; set; }
            /// <summary>
            /// Status and StatusName are separate values, and nothing here keeps them in step, so a
            /// row filled with one must also be given the matching other.
            /// </summary>
            public int Status { get; set; }
            public string StatusName { get; set; }
        }

        /// <summary>
        /// The columns of the company Excel export and print, headed by [DisplayName].
        /// </summary>
        public class ForExportExcel
        {
            [DisplayName("کد")]
            public int ID { get; set; }
            [DisplayName("نام شرکت")]
            public string CompanyName { get; set; }
            [DisplayName("شناسه یکتای حافظه")]
            public string IdTax { get; set; }
            [DisplayName("شناسه ثبت قرارداد")]
            public string SabtGharardadId { get; set; }
            [DisplayName("کد گمرک محل اظهار")]
            public string CodeGomrokEzhar { get; set; }
            [DisplayName("کد اقتصادی")]
            public string CodeEghtesadi { get; set; }
            [DisplayName("کد پستی")]
            public string PostalCode { get; set; }
            [DisplayName("تلفن")]
            public string Tell { get; set; }
            [DisplayName("آدرس")]
            public string Address { get; set; }
            [DisplayName("کد شعبه")]
            public string CodeShobe { get; set; }
            [DisplayName("کد اقتصادی آژانس")]
            public string CodeEghtesadiAzhans { get; set; }
            /// <summary>
            /// The private key is one of the export columns, so it goes out with every export built
            /// from these rows.
            /// </summary>
            [DisplayName("کلید خصوصی")]
            public string PvKey { get; set; }
            [DisplayName("کد وضعیت")]
            public int Status { get; set; }
            [DisplayName("نام وضعیت")]
            public string StatusName { get; set; }
        }
    }
}
