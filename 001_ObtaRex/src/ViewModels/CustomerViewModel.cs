/*
 * Three shapes carry customer data: ForInvice for picking a customer on an invoice, ForList for
 * grid rows, and ForExportExcel for export and print columns. They are plain property bags with no
 * checks, so each holds only what its filler sets.
 */
using System.ComponentModel;

namespace ObtaRex.ViewModels
{
    public class CustomerViewModel
    {
        /// <summary>
        /// A customer offered for choice on an invoice.
        /// </summary>
        public class ForInvice
        {
            /// <summary>
            /// This shape has no ID, so Code is the only number it carries to identify the chosen
            /// customer.
            /// </summary>
            public string CustomerName { get; set; }
            public long Code { get; set; }
            public string Tell { get; set; }
            public string Address { get; set; }
        }

        /// <summary>
        /// A row for the customer list grid. CharName and BgColor drive its badge.
        /// </summary>
        public class ForList
        {
            /// <summary>
            /// ID and Code are both long here, unlike the int ID of the company rows.
            /// </summary>
            public long ID { get; set; }
            public string CharName { get; set; }
            public string BgColor { get; set; }
            public string CustomerName { get; set; }
            public long Code { get; set; }
            public string CodeEghtesadi { get; set; }
            public string CodePosti { get; set; }
            /// <summary>
            /// Kind and KindName, like Status and StatusName, are separate values that nothing here
            /// keeps in step, so whoever fills a row must set both.
            /// </summary>
            public int Kind { get; set; }
            public string KindName { get; set; }
            public string NationalCode { get; set; }
            public string Tell { get; set; }
            public int Status { get; set; }
            public string StatusName { get; set; }
        }

        /// <summary>
        /// The columns of the customer Excel export and print, headed by [DisplayName].
        /// </summary>
        public class ForExportExcel
        {
            [DisplayName("کد")]
            public long ID { get; set; }
            [DisplayName("کد حسابداری")]
            public long Code { get; set; }
            [DisplayName("نام مشتری")]
            public string CustomerName { get; set; }
            [DisplayName("نوع")]
            public int Kind { get; set; }
            [DisplayName("نام نوع")]
            public string KindName { get; set; }
            [DisplayName("کد ملی")]
            public string NationalCode { get; set; }
            [DisplayName("کد اقتصادی")]
            public string CodeEghtesadi { get; set; }
            [DisplayName("کد پستی")]
            public string CodePosti { get; set; }
            [DisplayName("تلفن")]
            public string Tell { get; set; }
            [DisplayName("آدرس")]
            public string Address { get; set; }
            [DisplayName("کد شعبه")]
            public string CodeShobe { get; set; }
            /// <summary>
            /// PassportId appears only in the export shape; ForList and ForInvice do not carry it.
            /// </summary>
            [DisplayName("شماره گذرنامه")]
            public string PassportId { get; set; }
            [DisplayName("کد وضعیت")]
            public int Status { get; set; }
            [DisplayName("نام وضعیت")]
            public string StatusName { get; set; }
        }
    }
}
