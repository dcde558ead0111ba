using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ObtaRex.Models
{
    /// <summary>
    /// مدل فاکتور 
    /// </summary>
    [Table("Invoice")]
    public class InvoiceModel
    {
        /// <summary>
        /// شناسه اختصاصی جهت تمایز از سایر فاکتورها
        /// </summary>
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// شماره ردیف فاکتور اتومات برای هر شرکت (تا سقف 2000) 
        /// </summary>
        public int Radif { get; set; }
        /// <summary>
        /// کد مشتری صادرکننده فاکتور 
        /// </summary>
        public long CustomerCode { get; set; }
        /// <summary>
        /// شماره فاکتور 
        /// </summary>
        public long Code { get; set; }
        /// <summary>
        /// توضیحات 1 
        /// </summary>
        public string Marja { get; set; }
        /// <summary>
        /// تاریخ صدور فاکتور( شمسی )
        /// *1403/01/29 10:15:35*
        /// </summary>
        public string DateSodoorInvoice { get; set; }
        /// <summary>
        /// شماره ثبت قرارداد 
        /// </summary>
        public string SabtGharardadId { get; set; }
        /// <summary>
        /// شماره اظهارنامه گمرکی
        /// </summary>
        public string CodeGomrokEzharForooshande { get; set; }
        /// <summary>
        /// تاریخ ایجاد فاکتور( شمسی )
        /// *1403/01/29 10:15:35*
        /// </summary>
        public string DateIjadInvoice { get; set; }
        /// <summary>
        /// تاریخ صدور فاکتور در زمان ایجاد در سفتار( میالدی )
        /// </summary>
        public string DateSodoorInvoiceMiladi { get; set; }
        /// <summary>
        /// تاریخ ایجاد فاکتور در سفتار ( میالدی )
        /// </summary>
        public string DateIjadInvoiceMiladi { get; set; }
        /// <summary>
        /// نوع فاکتور
        /// </summary>
        public int Kind { get; set; }
        /// <summary>
        /// الگوی فاکتور صدور فاکتور 
        /// *[1 , 2 , 4 , 5 , 8 , 9  ]* 
        /// </summary>
        public int Olgoo { get; set; }
        /// <summary>
        /// موضوع فاکتور حسب الگوی فاکتور صدور فاکتور 
        /// *[
        /// 1 => فروش ،
        /// 2 => صادرات ،
        /// 3 => برگشت از فروش ،
        /// 4 => به موجب وکالت ،
        /// 5 => حق العمل فروش ،
        /// 6 => ارزی ،
        /// 7 => قرارداد پیمانکاری ،
        /// 8 => مر خصی سربازان وظیفه ،
        /// 9 => کارمزد کارگزاری بورس ،
        /// 10 => کارمزد کارگزاری ابزار مالی،
        /// 11 => سایر
        /// ]
        /// </summary>
        public int Mozoo { get; set; }
        /// <summary>
        /// نوع تسویه فاکتور صدور فاکتور 
        /// *[
        /// 1 => نقدی ,
        /// 2 => تهاتر ,
        /// 3 => نسیه
        /// ]*
        /// </summary>
        public int Tasvie { get; set; }
        /// <summary>
        /// نوع پرواز صدور فاکتور 
        /// *[
        /// 1 => 79,
        /// 2 => مشابه ,
        /// 3 => با معافیت ,
        /// 4 => ارزی
        ///]*
        /// </summary>
        public int KindParvaz { get; set; }
        /// <summary>
        /// مشخصه کالاهای سیمان،دخانیات،لاستیک،لوازم خانگی و خودرو حسب مورد دارای شماره تشخیص مصرف
        /// </summary>
        public double Tax17 { get; set; }
        /// <summary>
        /// کد پروانه گمرکی صادره برای فروشندگان عرضه کننده با واردات آزاد
        /// </summary>
        public string CodeParvaneGomroki { get; set; }
        /// <summary>
        /// شماره قبض در فاکتورهای تبدیلی
        /// </summary>
        public string ShomareGhabz { get; set; }
        /// <summary>
        /// جمع مبالغ قبل از اعمال تخفیف در فاکتور
        /// </summary>
        public double SumMabGhablTakhfif { get; set; }
        /// <summary>
        /// جمع مبالغ تخفیف در فاکتور
        /// </summary>
        public double SumTakhfif { get; set; }
        /// <summary>
        /// جمع مبالغ بعد از اعمال تخفیف در فاکتور
        /// </summary>
        public double SumMabBaadTakhfif { get; set; }
        /// <summary>
        /// جمع مبالغ مالیات در فاکتور
        /// </summary>
        public double SumMaliat { get; set; }
        /// <summary>
        /// جمع مبالغ سایر مالیات ها یا عوارض در فاکتور
        /// </summary>
        public double SumSaierMaliat { get; set; }
        /// <summary>
        /// جمع مبالغ فاکتور
        /// </summary>
        public double SumInvoice { get; set; }
        /// <summary>
        /// جمع مبالغ نقدی
        /// </summary>
        public double SumNaghd { get; set; }
        /// <summary>
        /// جمع مبالغ نسیه
        /// </summary>
        public double SumNesie { get; set; }
        /// <summary>
        /// جمع مبالغ مالیات فاکتور
        /// </summary>
        public double SumMaliatAzPardakht { get; set; }
        /// <summary>
        /// شماره کوتاژ گمرکی 
        /// </summary>
        public string KootazhId { get; set; }
        /// <summary>
        /// زمان کوتاژ گمرکی
        /// </summary>
        public string KootazhDate { get; set; }
        /// <summary>
        /// جمع وزن خالص محمولۀ مندرج در فاکتور
        /// </summary>
        public double SumVaznKhales { get; set; }
        /// <summary>
        /// جمع ارزش ریالی محمولۀ مندرج در فاکتور
        /// </summary>
        public double SumArzeshRiali { get; set; }
        /// <summary>
        /// جمع ارزش ارزی محمولۀ مندرج در فاکتور
        /// </summary>
        public double SumArzeshArzi { get; set; }
        /// <summary>
        /// شماره برنامه تردد کالا 
        /// </summary>
        public string ShomareBarname { get; set; }
        /// <summary>
        /// شماره برنامه تردد سند حمل دریایی ایفای شده
        /// </summary>
        public string ShomareBarnameMarja { get; set; }
        /// <summary>
        /// کشور مبدأ 
        /// </summary>
        public string KeshvarMabda{ get; set; }
        /// <summary>
        /// شهر مبدأ 
        /// </summary>
        public string ShahrMabda { get; set; }
        /// <summary>
        /// کشوری که کالا به مقصد ان حمل می شود 
        /// </summary>
        public string KeshvarMaghsad { get; set; }
        /// <summary>
        /// شهر مقصد در داخل کشور که کالا به ان حمل می شود 
        /// </summary>
        public string ShahrMaghsad { get; set; }
        /// <summary>
        /// کد ملی فرستنده کالا 
        /// </summary>
        public string CodeMeliFrestande { get; set; }
        /// <summary>
        /// کد ملی گیرنده کالا 
        /// </summary>
        public string CodeMeliGirande { get; set; }
        /// <summary>
        /// نوع برنامه تردد کالا که برای وسیله نقلیه جاده ای پلاک و برای وسیله نقلیه های هوائی، دریائی، ریلی،چاه معدن و میادین انرژی اعم از خشکی و دریا،مخازن خام و سربسته و مخازن خارجی و... به مقصد پالایشگاه ها بکار می رود 
        /// *[
        /// 1 => انتخاب از گمرک و انتخاب بهره بردار
        /// 2 => انتخاب از گمرک و عدم انتخاب بهره بردار,  
        /// 3 => تقاضای محقق شده از سامانه پیش برنامه ریزی تجارت خارجی و انتخاب از گمرک و انتخاب بهره بردار ,
        /// 4 => تقاضای محقق شده از سامانه پیش برنامه ریزی تجارت خارجی و انتخاب از گمرک و عدم انتخاب بهره بردار ,
        /// 9 => تقاضای محقق نشده از سامانه پیش برنامه ریزی تجارت خارجی ,
        /// 10 => واردات کد چهار رقمی موضوع بند الف تبصره (26) 
        /// ]*
        /// </summary>
        public int NoeBarname { get; set; }
        /// <summary>
        /// کد ملی راننده وسیله نقلیه
        /// </summary>
        public string CodeMeliRanande { get; set; }
        /// <summary>
        /// شماره ناوگان برای کد نوع برنامه تردد (3-4) و یا شماره پلاک کشور مبدأ برای کد نوع برنامه تردد (2)
        /// </summary>
        public string ShomareNavgan { get; set; }
        /// <summary>
        /// در صورت تبدیلی بودن فاکتور مقدار انگشتی ثبت شده در فاکتور اصلی
        /// </summary>
        public string KalaBarname { get; set; }
        /// <summary>
        /// وضعیت فاکتور 
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// شماره منحصر به فرد فاکتور
        /// </summary>
        public string TaxId { get; set; }
        /// <summary>
        /// RefrenceId
        /// </summary>
        public string RefrenceId { get; set; }

        /// <summary>
        /// شماره منحصر به فرد حافظه مالیاتی
        /// </summary>
        public string UId { get; set; }

        /// <summary>
        /// نتیجه ارسال فاکتور به سامانه مودیان
        /// </summary>
        public string StatusTaxSite { get; set; }

        /// <summary>
        /// This is the only nullable int on the invoice, so a row can exist without a send rule.
        /// Readers must handle null here instead of assuming a default of zero.
        /// </summary>
        public int? RuleOfSend { get; set; }

        /// <summary>
        /// یادداشت ۱
        /// </summary>
        /// 
        public string Note1 { get; set; }

        /// <summary>
        /// نوت ۲
        /// </summary>
        /// 
        public string Note2 { get; set; }

        #region Relations With Other Tables

        /// <summary>
        /// CustomerCode is a long that references the customer. Every other link on this class uses
        /// an int, so keep the two types matched if either side changes.
        /// </summary>
        [ForeignKey("CustomerCode")]
        [Column("Code")]
        public CustomerModel Customer { get; set; }
        /// <summary>
        /// Kind must hold the ID of an existing invoice-kind row, such as 1 for a sale.
        /// </summary>
        [ForeignKey("Kind")]
        [Column("ID")]
        public KindInvoiceModel kindInvoiceModel { get; set; }
        /// <summary>
        /// Olgoo is the foreign key for the pattern relationship. Any value stored here must be a
        /// key that exists in the pattern table.
        /// </summary>
        [ForeignKey("Olgoo")]
        [Column("Code")]
        public OlgooInvoiceModel olgooInvoiceModel { get; set; }
        /// <summary>
        /// KindParvaz is not nullable, so every invoice must reference an existing row in this
        /// table.
        /// </summary>
        [ForeignKey("KindParvaz")]
        [Column("ID")]
        public KindParvazInvoiceModel kindParvazInvoiceModel {  get; set; }
        /// <summary>
        /// Mozoo takes one of the subject IDs listed on the property above, from 1 to 11.
        /// </summary>
        [ForeignKey("Mozoo")]
        [Column("ID")]
        public MozooInvoiceModel mozooInvoiceModel { get; set; }
        /// <summary>
        /// Tasvie takes 1 for cash, 2 for barter or 3 for credit, and each must exist as a row in
        /// the settlement table.
        /// </summary>
        [ForeignKey("Tasvie")]
        [Column("ID")]
        public KindTasvieInvoiceModel kindTasvieInvoiceModel { get; set; }
        /// <summary>
        /// Status is not nullable, so every invoice needs a status row, including 0 for an
        /// incomplete invoice.
        /// </summary>
        [ForeignKey("Status")]
        [Column("ID")]
        public StatusInvoiceModel statusInvoiceModel { get; set; }
        /// <summary>
        /// These are the detail rows of the invoice, linked back through IDInvoice on each row. The
        /// collection is null until it is loaded or assigned.
        /// </summary>
        public ICollection<InvoiceDetailModel> invoiceDetailModel { get; set; }
        /// <summary>
        /// These are the payment rows of the invoice, linked back through IDInvoice. The collection
        /// can be empty, and it is null until it is loaded or assigned.
        /// </summary>
        public ICollection<InvoicePayModel> invoicePayModel { get; set; }

        #endregion
    }
}
