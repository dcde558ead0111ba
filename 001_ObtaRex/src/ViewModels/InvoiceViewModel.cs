/*
 * Plain nested data classes describe invoices in several flat shapes: a full record with totals
 * and party fields; two export rows whose DisplayName attributes give column headings, one per
 * invoice and one per line item; a small numbered entry; and a holder for a single TaxId. They
 * carry no behavior and none refers to another. Any code moving values between shapes therefore
 * copies them field by field and must reconcile the few fields whose types or names differ.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ObtaRex.ViewModels
{
    /// <summary>
    /// The outer class has no members of its own and only scopes the nested types; it keeps
    /// InvoiceViewModel.ForExportExcel apart from KalaViewModel.ForExportExcel, which share a
    /// simple name in the same namespace.
    /// </summary>
    public class InvoiceViewModel
    {

        /// <summary>
        /// Full invoice record with no ID and no DisplayName attributes. Its coded fields appear
        /// only as int codes, without the name strings the export rows add.
        /// </summary>
        public class ForInvoice
        {
            /// <summary>
            /// The customer is identified by a long here; the export rows instead carry
            /// CustomerCode, also long, plus CustomerName, and have no property named IDCustomer.
            /// </summary>
            public long IDCustomer { get; set; }
            public int Radif { get; set; }
            public long Code { get; set; }
            public string Marja { get; set; }
            /// <summary>
            /// Each date is plain text, held twice: these fields and their Miladi-suffixed
            /// counterparts are separate strings with nothing linking them, so code setting one has
            /// to set the other. The only date check in this code, DateValidationRule, just tests
            /// DateTime.TryParse under the current culture and never compares the two.
            /// </summary>
            public string DateSodoorInvoice { get; set; }
            public string DateIjadInvoice { get; set; }
            public string DateSodoorInvoiceMiladi { get; set; }
            public string DateIjadInvoiceMiladi { get; set; }
            public string SabtGharardadId { get; set; }
            public string CodeGomrokEzharForooshande { get; set; }
            /// <summary>
            /// Kind, Olgoo, Mozoo, Tasvie and KindParvaz are stored as bare int codes. Both export
            /// classes pair each code with its own name string, so filling an export row needs the
            /// text for each code looked up separately; the partner of KindParvaz is ParvazName,
            /// which breaks the code-plus-Name pattern.
            /// </summary>
            public int Kind { get; set; }
            public int Olgoo { get; set; }
            public int Mozoo { get; set; }
            public int Tasvie { get; set; }
            public int KindParvaz { get; set; }
            /// <summary>
            /// Amounts here and in the totals below are double, which is binary floating point: 0.1
            /// + 0.2 yields 0.30000000000000004. Totals built by adding many line values can
            /// therefore differ from the exact sum in the last digits, and equality checks on them
            /// should allow a tolerance. DecimalToDisplayConverter casts its input to double, so
            /// these fields fit it as they are.
            /// </summary>
            public double Tax17 { get; set; }
            public string CodeParvaneGomroki { get; set; }
            public string ShomareGhabz { get; set; }
            public double SumMabGhablTakhfif { get; set; }
            public double SumTakhfif { get; set; }
            public double SumMabBaadTakhfif { get; set; }
            public double SumMaliat { get; set; }
            public double SumSaierMaliat { get; set; }
            public double SumInvoice { get; set; }
            public double SumNaghd { get; set; }
            public double SumNesie { get; set; }
            public double SumMaliatAzPardakht { get; set; }
            /// <summary>
            /// Both are strings, so this date also stays unparsed text like the invoice dates
            /// above.
            /// </summary>
            public string KootazhId { get; set; }
            public string KootazhDate { get; set; }
            public double SumVaznKhales { get; set; }
            public double SumArzeshRiali { get; set; }
            public double SumArzeshArzi { get; set; }
            /// <summary>
            /// From here down to KalaBarname every field is a string except NoeBarname, an int code
            /// that, unlike the other codes, has no name string in either export class.
            /// </summary>
            public string ShomareBarname { get; set; }
            public string ShomareBarnameMarja { get; set; }
            public string KeshvarMabda { get; set; }
            public string ShahrMabda { get; set; }
            public string KeshvarMaghsad { get; set; }
            public string ShahrMaghsad { get; set; }
            public string CodeMeliFrestande { get; set; }
            public string CodeMeliGirande { get; set; }
            public int NoeBarname { get; set; }
            public string ShomareNavgan { get; set; }
            public string CodeMeliRanande { get; set; }
            /// <summary>
            /// One string; no member in these classes converts between it and a list of
            /// BarnameKalaList entries.
            /// </summary>
            public string KalaBarname { get; set; }
            public int Status { get; set; }
            /// <summary>
            /// TaxId, RefrenceId and UId keep these exact spellings in ForInvoice and in both
            /// export classes, while InvoiceListViewModel spells the last one Uid. Reflection and
            /// WPF binding paths match property names case-sensitively, so renaming or copying by
            /// name must keep each spelling in step across all of them.
            /// </summary>
            public string TaxId { get; set; }
            public string RefrenceId { get; set; }
            public string UId { get; set; }
            public string NameCustomer { get; set; }
            public int KindCustomer { get; set; }
            /// <summary>
            /// The customer's code fields are strings, which keeps leading zeros a numeric type
            /// would drop, e.g. "0012" would become 12; KindCustomer above is the only int.
            /// </summary>
            public string NationalCodeCustomer { get; set; }
            public string CodeEghtesadiCustomer { get; set; }
            public string CodePostiCustomer { get; set; }
            public string CodeShobeCustomer { get; set; }
            public string PassportIdCustomer { get; set; }
            /// <summary>
            /// The company's codes are strings for the same reason as the customer's.
            /// </summary>
            public string CodeEghtesadiCompany { get; set; }
            public string PostalCodeCompany { get; set; }
            public string CodeShobeCompany { get; set; }
            public string IdTaxCompany { get; set; }
            /// <summary>
            /// The company's key strings sit in the same object as the display data, so copying,
            /// serializing or logging a whole instance carries them along.
            /// </summary>
            public string PvKeyCompany { get; set; }
            public string PubKeyCompany { get; set; }
            public string CodeEghtesadiAzhans { get; set; }
            /// <summary>
            /// RuleOfSend is int? here but plain int in both export classes. Copying it across
            /// needs an explicit choice for null: GetValueOrDefault() turns null into 0, .Value
            /// throws InvalidOperationException, and a direct assignment does not compile.
            /// </summary>
            public int? RuleOfSend { get; set; }
            public string Note1 { get; set; }
            public string Note2 { get; set; }
        }
        /// <summary>
        /// A small entry with an int Radif and two strings; no property in these classes holds a
        /// list of it.
        /// </summary>
        public class BarnameKalaList
        {
            public int Radif { get; set; }
            public string KalaName { get; set; }
            public string KalaShenase { get; set; }
        }


        /// <summary>
        /// One export row per invoice. Each DisplayName attribute is what
        /// PropertyDescriptor.DisplayName returns, so exporters that read headings through
        /// TypeDescriptor show that text instead of the property name. Reflection-based exporters
        /// usually emit columns in declaration order, which .NET does not guarantee, so reordering
        /// properties here can reorder the columns.
        /// </summary>
        public class ForExportExcel
        {
            /// <summary>
            /// ID is int here, whereas the goods export rows in KalaViewModel use a long ID.
            /// </summary>
            [DisplayName("آی دی")]
            public int ID { get; set; }
            [DisplayName("کد منحصربفرد")]
            public int Radif { get; set; }
            [DisplayName("کد طرف حساب")]
            public long CustomerCode { get; set; }
            [DisplayName("نام طرف حساب")]
            public string CustomerName { get; set; }
            [DisplayName("شماره فاکتور حسابداری")]
            public long Code { get; set; }
            [DisplayName("صورتحساب مرجع")]
            public string Marja { get; set; }
            [DisplayName("تاریخ صدور")]
            public string DateSodoorInvoice { get; set; }
            [DisplayName("تاریخ ایجاد")]
            public string DateIjadInvoice { get; set; }
            [DisplayName("تاریخ صدور میلادی")]
            public string DateSodoorInvoiceMiladi { get; set; }
            [DisplayName("تاریخ ایجاد میلادی")]
            public string DateIjadInvoiceMiladi { get; set; }
            [DisplayName("شناسه یکتای ثبت قرارداد فروشنده")]
            public string SabtGharardadId { get; set; }
            [DisplayName("کد گمرک محل اظهار فروشنده")]
            public string CodeGomrokEzharForooshande { get; set; }
            [DisplayName("کد اقتصادی آژانس")]
            public string CodeEghtesadiAzhans { get; set; }
            /// <summary>
            /// Each code column from Kind through Status is followed by its name column; both
            /// values are set independently and nothing checks that they agree.
            /// </summary>
            [DisplayName("کد نوع")]
            public int Kind { get; set; }
            [DisplayName("نام نوع")]
            public string KindName { get; set; }
            [DisplayName("کد الگو")]
            public int Olgoo { get; set; }
            [DisplayName("نام الگو")]
            public string OlgooName { get; set; }
            [DisplayName("کد موضوع")]
            public int Mozoo { get; set; }
            [DisplayName("نام موضوع")]
            public string MozooName { get; set; }
            [DisplayName("کد تسویه")]
            public int Tasvie { get; set; }
            [DisplayName("نام تسویه")]
            public string TasvieName { get; set; }
            [DisplayName("کد نوع پرواز")]
            public int KindParvaz { get; set; }
            [DisplayName("نام نوع پرواز")]
            public string ParvazName { get; set; }
            [DisplayName("مالیات موضوع ماده 17")]
            public double Tax17 { get; set; }
            [DisplayName("شماره پروانه گمرکی")]
            public string CodeParvaneGomroki { get; set; }
            [DisplayName("شماره اشتراک/ شناسه قبض بهره بردار")]
            public string ShomareGhabz { get; set; }
            [DisplayName("مجموع مبلغ قبل از کسر تخفیف")]
            public double SumMabGhablTakhfif { get; set; }
            [DisplayName("مجموع تخفیفات")]
            public double SumTakhfif { get; set; }
            [DisplayName("مجموع مبلغ پس از کسر تخفیف")]
            public double SumMabBaadTakhfif { get; set; }
            [DisplayName("مجموع مالیات بر ارزش افزوده")]
            public double SumMaliat { get; set; }
            [DisplayName("مجموع سایر مالیات، عوارض و وجوه قانونی")]
            public double SumSaierMaliat { get; set; }
            [DisplayName("مجموع صورتحساب")]
            public double SumInvoice { get; set; }
            [DisplayName("مبلغ پرداختی نقدی")]
            public double SumNaghd { get; set; }
            [DisplayName("مبلغ پرداختی نسیه")]
            public double SumNesie { get; set; }
            [DisplayName("مجموع سهم مالیات بر ارزش افزوده از پرداخت")]
            public double SumMaliatAzPardakht { get; set; }
            [DisplayName("شماره کوتاژ اظهارنامه گمرکی")]
            public string KootazhId { get; set; }
            [DisplayName("تاریخ کوتاژ اظهارنامه گمرکی")]
            public string KootazhDate { get; set; }
            [DisplayName("مجموع وزن خالص")]
            public double SumVaznKhales { get; set; }
            [DisplayName("مجموع ارزش ریالی")]
            public double SumArzeshRiali { get; set; }
            [DisplayName("مجموع ارزش ارزی")]
            public double SumArzeshArzi { get; set; }
            [DisplayName("شماره بارنامه")]
            public string ShomareBarname { get; set; }
            [DisplayName("شماره بارنامه مرجع")]
            public string ShomareBarnameMarja { get; set; }
            [DisplayName("کشور مبدا")]
            public string KeshvarMabda { get; set; }
            [DisplayName("شهر مبدا")]
            public string ShahrMabda { get; set; }
            [DisplayName("کشور مقصد")]
            public string KeshvarMaghsad { get; set; }
            [DisplayName("شهر مقصد")]
            public string ShahrMaghsad { get; set; }
            [DisplayName("کدملی فرستنده")]
            public string CodeMeliFrestande { get; set; }
            [DisplayName("کدملی گیرنده")]
            public string CodeMeliGirande { get; set; }
            [DisplayName("نوع بارنامه")]
            public int NoeBarname { get; set; }
            [DisplayName("شماره ناوگان")]
            public string ShomareNavgan { get; set; }
            [DisplayName("کدملی راننده")]
            public string CodeMeliRanande { get; set; }
            [DisplayName("کالاهای حمل شده")]
            public string KalaBarname { get; set; }
            [DisplayName("کد وضعیت")]
            public int Status { get; set; }
            [DisplayName("نام وضعیت")]
            public string StatusName { get; set; }
            /// <summary>
            /// Non-nullable, so a null RuleOfSend from ForInvoice must be given a value before it
            /// lands here.
            /// </summary>
            [DisplayName("قاعده ارسال")]
            public int RuleOfSend { get; set; }
            [DisplayName("یادداشت1")]
            public string Note1 { get; set; }
            [DisplayName("یادداشت2")]
            public string Note2 { get; set; }
            [DisplayName("شماره منحصر به فرد مالیاتی")]
            public string TaxId { get; set; }
            /// <summary>
            /// These two headings repeat the Latin property names rather than descriptive text like
            /// the other columns.
            /// </summary>
            [DisplayName("Refrence")]
            public string RefrenceId { get; set; }
            [DisplayName("UId")]
            public string UId { get; set; }
        }

        /// <summary>
        /// One export row per invoice line: it repeats every ForExportExcel column and adds
        /// line-level columns, so an invoice's header values are copied into each of its line rows.
        /// The shared columns match ForExportExcel by name and type, but RuleOfSend, Note1 and
        /// Note2 come after the line columns here, so a declaration-order export places them
        /// differently in the two sheets.
        /// </summary>
        public class ForExportExcelDetail
        {
            [DisplayName("آی دی")]
            public int ID { get; set; }
            [DisplayName("کد منحصربفرد")]
            public int Radif { get; set; }
            [DisplayName("کد طرف حساب")]
            public long CustomerCode { get; set; }
            [DisplayName("نام طرف حساب")]
            public string CustomerName { get; set; }
            [DisplayName("شماره فاکتور حسابداری")]
            public long Code { get; set; }
            [DisplayName("صورتحساب مرجع")]
            public string Marja { get; set; }
            [DisplayName("تاریخ صدور")]
            public string DateSodoorInvoice { get; set; }
            [DisplayName("تاریخ ایجاد")]
            public string DateIjadInvoice { get; set; }
            [DisplayName("تاریخ صدور میلادی")]
            public string DateSodoorInvoiceMiladi { get; set; }
            [DisplayName("تاریخ ایجاد میلادی")]
            public string DateIjadInvoiceMiladi { get; set; }
            [DisplayName("شناسه یکتای ثبت قرارداد فروشنده")]
            public string SabtGharardadId { get; set; }
            [DisplayName("کد گمرک محل اظهار فروشنده")]
            public string CodeGomrokEzharForooshande { get; set; }
            [DisplayName("کد اقتصادی آژانس")]
            public string CodeEghtesadiAzhans { get; set; }
            [DisplayName("کد نوع")]
            public int Kind { get; set; }
            [DisplayName("نام نوع")]
            public string KindName { get; set; }
            [DisplayName("کد الگو")]
            public int Olgoo { get; set; }
            [DisplayName("نام الگو")]
            public string OlgooName { get; set; }
            [DisplayName("کد موضوع")]
            public int Mozoo { get; set; }
            [DisplayName("نام موضوع")]
            public string MozooName { get; set; }
            [DisplayName("کد تسویه")]
            public int Tasvie { get; set; }
            [DisplayName("نام تسویه")]
            public string TasvieName { get; set; }
            [DisplayName("کد نوع پرواز")]
            public int KindParvaz { get; set; }
            [DisplayName("نام نوع پرواز")]
            public string ParvazName { get; set; }
            [DisplayName("مالیات موضوع ماده 17")]
            public double Tax17 { get; set; }
            [DisplayName("شماره پروانه گمرکی")]
            public string CodeParvaneGomroki { get; set; }
            [DisplayName("شماره اشتراک/ شناسه قبض بهره بردار")]
            public string ShomareGhabz { get; set; }
            [DisplayName("مجموع مبلغ قبل از کسر تخفیف")]
            public double SumMabGhablTakhfif { get; set; }
            [DisplayName("مجموع تخفیفات")]
            public double SumTakhfif { get; set; }
            [DisplayName("مجموع مبلغ پس از کسر تخفیف")]
            public double SumMabBaadTakhfif { get; set; }
            [DisplayName("مجموع مالیات بر ارزش افزوده")]
            public double SumMaliat { get; set; }
            [DisplayName("مجموع سایر مالیات، عوارض و وجوه قانونی")]
            public double SumSaierMaliat { get; set; }
            [DisplayName("مجموع صورتحساب")]
            public double SumInvoice { get; set; }
            [DisplayName("مبلغ پرداختی نقدی")]
            public double SumNaghd { get; set; }
            [DisplayName("مبلغ پرداختی نسیه")]
            public double SumNesie { get; set; }
            [DisplayName("مجموع سهم مالیات بر ارزش افزوده از پرداخت")]
            public double SumMaliatAzPardakht { get; set; }
            [DisplayName("شماره کوتاژ اظهارنامه گمرکی")]
            public string KootazhId { get; set; }
            [DisplayName("تاریخ کوتاژ اظهارنامه گمرکی")]
            public string KootazhDate { get; set; }
            [DisplayName("مجموع وزن خالص")]
            public double SumVaznKhales { get; set; }
            [DisplayName("مجموع ارزش ریالی")]
            public double SumArzeshRiali { get; set; }
            [DisplayName("مجموع ارزش ارزی")]
            public double SumArzeshArzi { get; set; }
            [DisplayName("شماره بارنامه")]
            public string ShomareBarname { get; set; }
            [DisplayName("شماره بارنامه مرجع")]
            public string ShomareBarnameMarja { get; set; }
            [DisplayName("کشور مبدا")]
            public string KeshvarMabda { get; set; }
            [DisplayName("شهر مبدا")]
            public string ShahrMabda { get; set; }
            [DisplayName("کشور مقصد")]
            public string KeshvarMaghsad { get; set; }
            [DisplayName("شهر مقصد")]
            public string ShahrMaghsad { get; set; }
            [DisplayName("کدملی فرستنده")]
            public string CodeMeliFrestande { get; set; }
            [DisplayName("کدملی گیرنده")]
            public string CodeMeliGirande { get; set; }
            [DisplayName("نوع بارنامه")]
            public int NoeBarname { get; set; }
            [DisplayName("شماره ناوگان")]
            public string ShomareNavgan { get; set; }
            [DisplayName("کدملی راننده")]
            public string CodeMeliRanande { get; set; }
            [DisplayName("کالاهای حمل شده")]
            public string KalaBarname { get; set; }
            [DisplayName("کد وضعیت")]
            public int Status { get; set; }
            [DisplayName("نام وضعیت")]
            public string StatusName { get; set; }
            [DisplayName("شماره منحصر به فرد مالیاتی")]
            public string TaxId { get; set; }
            [DisplayName("Refrence")]
            public string RefrenceId { get; set; }
            [DisplayName("UId")]
            public string UId { get; set; }
            /// <summary>
            /// RadifDetail is a separate int from the header's Radif; the two must not be swapped
            /// when copying.
            /// </summary>
            [DisplayName("ردیف کالا/خدمت")]
            public int RadifDetail { get; set; }
            [DisplayName("کد کالا/خدمت")]
            public long IDKala { get; set; }
            [DisplayName("نام کالا/خدمت")]
            public string KalaName { get; set; }
            [DisplayName("شناسه یکتای کالا/خدمت")]
            public string KalaIdTax { get; set; }
            /// <summary>
            /// Vahed is the text and VahedId the int code here, while KalaViewModel.ForExportExcel
            /// uses Vahed for the int code and VahedName for the text, so copying by name between
            /// them fails on type.
            /// </summary>
            [DisplayName("واحد اندازه گیری")]
            public string Vahed { get; set; }
            [DisplayName("کد واحد اندازه گیری")]
            public int VahedId { get; set; }
            /// <summary>
            /// Tedad is a double, so fractional values are accepted and the same floating-point
            /// rounding as the amounts applies.
            /// </summary>
            [DisplayName("تعداد")]
            public double Tedad { get; set; }
            [DisplayName("وزن خالص")]
            public double VaznKhales { get; set; }
            [DisplayName("مبلغ واحد")]
            public double Mablagh { get; set; }
            [DisplayName("میزان ارز")]
            public double MizanArz { get; set; }
            /// <summary>
            /// NoeArz is free text rather than a code, so nothing here restricts which values
            /// appear.
            /// </summary>
            [DisplayName("نوع ارز")]
            public string NoeArz { get; set; }
            [DisplayName("نرخ ارز به ریال")]
            public double NerkhArzBaRial { get; set; }
            [DisplayName("ارزش ریالی")]
            public double ArzeshRiali { get; set; }
            [DisplayName("ارزش ارزی")]
            public double ArzeshArzi { get; set; }
            [DisplayName("مبلغ قبل تخفیف")]
            public double MabGhablTakhfif { get; set; }
            [DisplayName("مبلغ تخفیف")]
            public double MabTakhfif { get; set; }
            [DisplayName("مبلغ بعد تخفیف")]
            public double MabBaadTakhfif { get; set; }
            [DisplayName("نرخ مالیات بر ارزش افزوده")]
            public double NerkhMaliat { get; set; }
            [DisplayName("مبلغ مالیات بر ارزش افزوده")]
            public double MabMaliat { get; set; }
            [DisplayName("موضوع سایر مالیات")]
            public string MozooSaierMaliat { get; set; }
            [DisplayName("نرخ سایر مالیات")]
            public double NerkhSaierMaliat { get; set; }
            [DisplayName("مبلغ سایر مالیات")]
            public double MabSaierMaliat { get; set; }
            [DisplayName("موضوع سایر وجوه")]
            public string MozooSaierVojooh { get; set; }
            [DisplayName("نرخ سایر وجوه")]
            public double NerkhSaierVojooh { get; set; }
            [DisplayName("مبلغ سایر وجوه")]
            public double MabSaierVojooh { get; set; }
            [DisplayName("اجرت ساخت")]
            public double OjratSakht { get; set; }
            [DisplayName("سود فروشنده")]
            public double SoodForooshande { get; set; }
            [DisplayName("حق العمل")]
            public double HagholAmal { get; set; }
            [DisplayName("جمع اجرت")]
            public double SumOjrat { get; set; }
            [DisplayName("عیار طلا")]
            public double AyarTala { get; set; }
            [DisplayName("نقدی")]
            public double Naghd { get; set; }
            [DisplayName("شناسه حق العمل کاری")]
            public string HagholAmalId { get; set; }
            [DisplayName("تفاوت نرخ خرید و فروش ارز")]
            public double DiffBuySellArz { get; set; }
            [DisplayName("جمع مبلغ")]
            public double SumMablagh { get; set; }
            [DisplayName("بارکد کالا")]
            public string Barcode { get; set; }
            [DisplayName("قاعده ارسال")]
            public int RuleOfSend { get; set; }
            [DisplayName("یادداشت1")]
            public string Note1 { get; set; }
            [DisplayName("یادداشت2")]
            public string Note2 { get; set; }
        }

        /// <summary>
        /// Holds only a TaxId string, giving each item of a list a named property that bindings and
        /// reflection can address, which a bare string list lacks.
        /// </summary>
        public class ForListMarja
        {
            public string TaxId { get; set; }
        }
    }
}
