/*
 * Nested data classes carry goods records in three shapes: ForInvice with four labeled fields,
 * ForList for list rows, and ForExportExcel for export rows whose DisplayName attributes set
 * column headings. Each class stands alone, so values move between them one property at a time.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ObtaRex.ViewModels
{
    public class KalaViewModel
    {
        /// <summary>
        /// Labels come from DataAnnotations Display(Name), unlike the ComponentModel DisplayName
        /// used by ForExportExcel; code reading one attribute type does not see the other.
        /// </summary>
        public class ForInvice
        {
            [Display(Name = "نام کالا")]
            public string KalaName { get; set; }

            [Display(Name = "کد حسابداری")]
            public long Code { get; set; }

            [Display(Name = "شناسه")]
            public string TaxId { get; set; }

            /// <summary>
            /// A string here, while ForExportExcel uses Vahed for an int code and VahedName for the
            /// text.
            /// </summary>
            [Display(Name = "واحد")]
            public string Vahed { get; set; }
        }

        public class ForList
        {
            /// <summary>
            /// ID is long in these goods classes but int in the invoice export rows.
            /// </summary>
            public long ID { get; set; }
            public long Code { get; set; }
            public string CharName { get; set; }
            public string BgColor { get; set; }
            public string TaxId { get; set; }
            public string KalaName { get; set; }
            public string VahedName { get; set; }
            public double NerkhArzesh { get; set; }
            public string StatusName { get; set; }
            public int Status { get; set; }
        }

        public class ForExportExcel
        {
            [DisplayName("کد")]
            public long ID { get; set; }
            [DisplayName("شناسه کالا/خدمت")]
            public string TaxId { get; set; }
            [DisplayName("نام کالا/خدمت")]
            public string KalaName { get; set; }
            [DisplayName("کد حسابداری")]
            public long Code { get; set; }
            /// <summary>
            /// Kind and Status each pair an int code with a separate name string, and the two are
            /// filled independently.
            /// </summary>
            [DisplayName("نوع")]
            public int Kind { get; set; }
            [DisplayName("نام نوع")]
            public string KindName { get; set; }
            [DisplayName("کد واحد")]
            public int Vahed { get; set; }
            [DisplayName("نام واحد")]
            public string VahedName { get; set; }
            [DisplayName("نرخ ارزش افزوده")]
            public double NerkhArzesh { get; set; }
            [DisplayName("نرخ سایر وجوه")]
            public double NerkhVojooh { get; set; }
            [DisplayName("موضوع سایر وجوه")]
            public string MozooVojooh { get; set; }
            [DisplayName("موضوع سایر مالیات")]
            public string MozooSaierMaliat { get; set; }
            [DisplayName("نرخ سایر مالیات")]
            public double NerkhSaierMaliat { get; set; }
            [DisplayName("بارکد کالا")]
            public string Barcode { get; set; }
            [DisplayName("کد وضعیت")]
            public int Status { get; set; }
            [DisplayName("نام وضعیت")]
            public string StatusName { get; set; }
        }
    }
}
