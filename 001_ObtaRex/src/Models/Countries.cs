/*
 * Builds an in-memory table of country entries, each a Persian display name paired with a
 * three-digit code string. CountriesManager's constructor creates an empty list and then calls
 * LoadCountries, which appends 239 CountriesModel objects in ascending code order from "001" to
 * "241". The data is fixed in code and nothing is read from a database or file. Each manager
 * instance builds and owns its own list, so no state is shared between instances. Callers get the
 * data only through the Countries property.
 */
using System.Collections.Generic; // اضافه کردن این کتابخانه برای استفاده از List

namespace ObtaRex.Models
{
    /// <summary>
    /// Holds one entry as two plain strings. The only constructor takes both values, so new
    /// CountriesModel() with no arguments does not compile. Both properties can still be set
    /// publicly afterwards.
    /// </summary>
    public class CountriesModel
    {
        /// <summary>
        /// Persian display text. Names are not unique across the list; for example, the same name
        /// appears under codes "085" and "211". A lookup by name can therefore match several
        /// entries, and a first-match search returns the lower code, because the list is in code
        /// order.
        /// </summary>
        public string CountryName { get; set; }
        /// <summary>
        /// In the shown data this is always three characters with leading zeros, so string ordering
        /// matches numeric ordering. Comparing against "1" instead of "001" finds nothing.
        /// int.Parse("011") gives 11, which drops the padding, so a parsed code must be reformatted
        /// before it is compared with this value again.
        /// </summary>
        public string CountryCode { get; set; }

        // سازنده (Constructor) با پارامترهای نام و کد
        public CountriesModel(string name, string code)
        {
            // Stores the arguments exactly as given, with no trimming or null check. A null name
            // or code is kept and fails only later, wherever a caller dereferences it.
            CountryName = name;
            CountryCode = code;
        }
    }
    /// <summary>
    /// Owns the full entry list. Each new instance runs the whole fill again and gets its own
    /// independent list, so changes made through one manager are not seen by another.
    /// </summary>
    public class CountriesManager
    {
        // ایجاد یک لیست عمومی از کشورها
        public List<CountriesModel> Countries { get; private set; }

        /// <summary>
        /// Only this constructor assigns Countries, because the setter is private. The List it
        /// exposes is still mutable, though: any caller can Add, Remove or reorder entries, and
        /// every holder of the same manager instance sees those changes.
        /// </summary>
        public CountriesManager()
        {
            // مقداردهی اولیه لیست کشورها
            Countries = new List<CountriesModel>();
            // Must run after the list is created on the line above. If the two steps were swapped,
            // the first Add inside LoadCountries would throw a NullReferenceException.
            // LoadCountries does not clear the list first, so calling it again would append all
            // 239 entries a second time.
            LoadCountries();
        }

        // تابع برای پر کردن لیست کشورها
        private void LoadCountries()
        {
            // Entries are appended in strictly ascending code order, so list position follows the
            // code, but not one to one. Index 0 holds "001", and the skipped codes "010" and "196"
            // shift later positions, as traced further down.
            Countries.Add(new CountriesModel("آذربایجان", "001"));
            Countries.Add(new CountriesModel("آرژانتین", "002"));
            Countries.Add(new CountriesModel("آفریقای جنوبی", "003"));
            Countries.Add(new CountriesModel("آفریقای مرکزی", "004"));
            Countries.Add(new CountriesModel("آلبانی", "005"));
            Countries.Add(new CountriesModel("آلمان", "006"));
            Countries.Add(new CountriesModel("آنتیگوا و باربودا", "007"));
            Countries.Add(new CountriesModel("آندورا", "008"));
            Countries.Add(new CountriesModel("آنگوال", "009"));
            // No entry has code "010", so from here on the index equals the code minus 2. This
            // entry, "011", sits at Countries[9], and "195" later sits at Countries[193].
            Countries.Add(new CountriesModel("اتیوپی (حبشه)", "011"));
            Countries.Add(new CountriesModel("اردن", "012"));
            Countries.Add(new CountriesModel("ارمنستان", "013"));
            Countries.Add(new CountriesModel("اروگوئه", "014"));
            Countries.Add(new CountriesModel("اریتره", "015"));
            Countries.Add(new CountriesModel("ازبکستان", "016"));
            Countries.Add(new CountriesModel("اسپانیا", "017"));
            Countries.Add(new CountriesModel("استرالیا", "018"));
            Countries.Add(new CountriesModel("استونی", "019"));
            Countries.Add(new CountriesModel("اسلوواکی", "020"));
            Countries.Add(new CountriesModel("اسلوونی", "021"));
            Countries.Add(new CountriesModel("افغانستان", "022"));
            Countries.Add(new CountriesModel("اکوادور", "023"));
            Countries.Add(new CountriesModel("الجزایر", "024"));
            Countries.Add(new CountriesModel("السالوادور", "025"));
            Countries.Add(new CountriesModel("امارات عربی متحده", "026"));
            Countries.Add(new CountriesModel("اندونزی", "027"));
            // This name and the one under code "237" both contain the same word. A substring
            // search on that word returns two entries with different codes.
            Countries.Add(new CountriesModel("انگلستان (اسکاتلند، ویلز)", "028"));
            Countries.Add(new CountriesModel("اوکراین", "029"));
            Countries.Add(new CountriesModel("اوگاندا", "030"));
            Countries.Add(new CountriesModel("ایاالت متحده آمریکا", "031"));
            Countries.Add(new CountriesModel("ایتالیا", "032"));
            Countries.Add(new CountriesModel("ایران (جمهوری اسلامی)", "033"));
            Countries.Add(new CountriesModel("ایرلند", "034"));
            Countries.Add(new CountriesModel("ایسلند", "035"));
            Countries.Add(new CountriesModel("باربادوس", "036"));
            Countries.Add(new CountriesModel("باهاماس", "037"));
            Countries.Add(new CountriesModel("بحرین", "038"));
            Countries.Add(new CountriesModel("برزیل", "039"));
            Countries.Add(new CountriesModel("برونئی", "040"));
            Countries.Add(new CountriesModel("بلژیک", "041"));
            Countries.Add(new CountriesModel("بلغارستان", "042"));
            Countries.Add(new CountriesModel("بلاروس (روسیه سفید)", "043"));
            Countries.Add(new CountriesModel("بلیز", "044"));
            Countries.Add(new CountriesModel("بنگالدش", "045"));
            Countries.Add(new CountriesModel("بنین", "046"));
            Countries.Add(new CountriesModel("بوتان", "047"));
            Countries.Add(new CountriesModel("بوتسوانا", "048"));
            Countries.Add(new CountriesModel("بورکینافاسو", "049"));
            Countries.Add(new CountriesModel("بوروندی", "050"));
            Countries.Add(new CountriesModel("بوسنی وهرزگوین", "051"));
            Countries.Add(new CountriesModel("بولیوی", "052"));
            Countries.Add(new CountriesModel("پاپوا، گینه نو", "053"));
            Countries.Add(new CountriesModel("پاراگوئه", "054"));
            Countries.Add(new CountriesModel("پاکستان", "055"));
            Countries.Add(new CountriesModel("پاناما", "056"));
            Countries.Add(new CountriesModel("پرتغال", "057"));
            Countries.Add(new CountriesModel("پرو", "058"));
            Countries.Add(new CountriesModel("تاجیکستان", "059"));
            Countries.Add(new CountriesModel("تانزانیا", "060"));
            Countries.Add(new CountriesModel("تایلند", "061"));
            Countries.Add(new CountriesModel("تایوان", "062"));
            Countries.Add(new CountriesModel("ترکمنستان", "063"));
            Countries.Add(new CountriesModel("ترکیه", "064"));
            Countries.Add(new CountriesModel("ترینیدادوتوباکو", "065"));
            Countries.Add(new CountriesModel("توگو", "066"));
            Countries.Add(new CountriesModel("تونس", "067"));
            Countries.Add(new CountriesModel("تونگا", "068"));
            Countries.Add(new CountriesModel("تووالو", "069"));
            Countries.Add(new CountriesModel("جامائیکا", "070"));
            Countries.Add(new CountriesModel("جیبوتی", "071"));
            Countries.Add(new CountriesModel("چاد", "072"));
            Countries.Add(new CountriesModel("چک", "073"));
            Countries.Add(new CountriesModel("چین", "074"));
            Countries.Add(new CountriesModel("دانمارک", "075"));
            Countries.Add(new CountriesModel("دومینیکا", "076"));
            Countries.Add(new CountriesModel("دومینیکن", "077"));
            Countries.Add(new CountriesModel("رواندا", "078"));
            Countries.Add(new CountriesModel("روسیه (فدراسیون)", "079"));
            Countries.Add(new CountriesModel("رومانی", "080"));
            Countries.Add(new CountriesModel("زامبیا", "081"));
            // Entries are ordered by code, not by name. Sorting the list by CountryName would move
            // this entry, because its first letter comes later in the alphabet than its
            // neighbours' first letters.
            Countries.Add(new CountriesModel("نیوزلند (زلاند نو)", "082"));
            Countries.Add(new CountriesModel("زیمبابوه", "083"));
            Countries.Add(new CountriesModel("ژاپن", "084"));
            // Same name as the entry with code "211". The two entries differ only in CountryCode,
            // so the code, not the name, is what tells the rows apart.
            Countries.Add(new CountriesModel("ساحل عاج", "085"));
            Countries.Add(new CountriesModel("ساموآی غربی", "086"));
            Countries.Add(new CountriesModel("سان مارینو", "087"));
            Countries.Add(new CountriesModel("سائوتومه وپرنسیپ", "088"));
            Countries.Add(new CountriesModel("سریالنکا", "089"));
            Countries.Add(new CountriesModel("سولومون", "090"));
            Countries.Add(new CountriesModel("سنت کیتس و نویس", "091"));
            Countries.Add(new CountriesModel("سنت لوسیا", "092"));
            Countries.Add(new CountriesModel("سنت وین سنت وگرنادین", "093"));
            Countries.Add(new CountriesModel("سنگاپور", "094"));
            Countries.Add(new CountriesModel("سنگال", "095"));
            Countries.Add(new CountriesModel("سوازیلند", "096"));
            Countries.Add(new CountriesModel("سودان", "097"));
            Countries.Add(new CountriesModel("سورینام", "098"));
            Countries.Add(new CountriesModel("سوریه", "099"));
            Countries.Add(new CountriesModel("سومالی", "100"));
            Countries.Add(new CountriesModel("سوئد", "101"));
            Countries.Add(new CountriesModel("سوئیس", "102"));
            Countries.Add(new CountriesModel("سیشل", "103"));
            Countries.Add(new CountriesModel("سیرالئون", "104"));
            Countries.Add(new CountriesModel("شیلی", "105"));
            Countries.Add(new CountriesModel("صحرای باختری", "106"));
            Countries.Add(new CountriesModel("عراق", "107"));
            Countries.Add(new CountriesModel("عربستان سعودی", "108"));
            Countries.Add(new CountriesModel("عمان", "109"));
            Countries.Add(new CountriesModel("غنا", "110"));
            Countries.Add(new CountriesModel("فرانسه", "111"));
            Countries.Add(new CountriesModel("فلسطین", "112"));
            Countries.Add(new CountriesModel("فنالند", "113"));
            Countries.Add(new CountriesModel("فیجی", "114"));
            Countries.Add(new CountriesModel("فیلیپین", "115"));
            Countries.Add(new CountriesModel("قبرس", "116"));
            Countries.Add(new CountriesModel("قرقیزستان", "117"));
            Countries.Add(new CountriesModel("قزاقستان", "118"));
            Countries.Add(new CountriesModel("قطر", "119"));
            Countries.Add(new CountriesModel("کاپ ورد", "120"));
            Countries.Add(new CountriesModel("کاستاریکا", "121"));
            Countries.Add(new CountriesModel("کامبوج", "122"));
            Countries.Add(new CountriesModel("کامرون", "123"));
            Countries.Add(new CountriesModel("کانادا", "124"));
            Countries.Add(new CountriesModel("کروواسی", "125"));
            Countries.Add(new CountriesModel("کره جنوبی", "126"));
            Countries.Add(new CountriesModel("کره شمالی", "127"));
            Countries.Add(new CountriesModel("کلمبیا", "128"));
            Countries.Add(new CountriesModel("کنگو", "129"));
            Countries.Add(new CountriesModel("کنگو)زئیر(", "130"));
            Countries.Add(new CountriesModel("کنیا", "131"));
            Countries.Add(new CountriesModel("کوبا", "132"));
            Countries.Add(new CountriesModel("کومورو (قمر)", "133"));
            Countries.Add(new CountriesModel("کویت", "134"));
            Countries.Add(new CountriesModel("کیریباتی", "135"));
            Countries.Add(new CountriesModel("گابون", "136"));
            Countries.Add(new CountriesModel("گامبیا", "137"));
            Countries.Add(new CountriesModel("گرجستان", "138"));
            Countries.Add(new CountriesModel("گرنادا", "139"));
            Countries.Add(new CountriesModel("گواتماال", "140"));
            Countries.Add(new CountriesModel("گویان", "141"));
            Countries.Add(new CountriesModel("گینه", "142"));
            Countries.Add(new CountriesModel("گینه استوائی", "143"));
            Countries.Add(new CountriesModel("گینه بیسائو", "144"));
            Countries.Add(new CountriesModel("الئوس", "145"));
            Countries.Add(new CountriesModel("لبنان", "146"));
            Countries.Add(new CountriesModel("لیتوانی", "147"));
            Countries.Add(new CountriesModel("لسوتو", "148"));
            Countries.Add(new CountriesModel("لوکزامبورگ", "149"));
            Countries.Add(new CountriesModel("لهستان", "150"));
            Countries.Add(new CountriesModel("لیبریا", "151"));
            Countries.Add(new CountriesModel("لیبی", "152"));
            Countries.Add(new CountriesModel("لتونی", "153"));
            Countries.Add(new CountriesModel("لیختن اشتاین", "154"));
            Countries.Add(new CountriesModel("ماداگاسکار", "155"));
            // The braces are part of the name text. If this value were ever used as the format
            // string of string.Format, the braces would be parsed as a placeholder and throw a
            // FormatException; passing it as an argument instead is unaffected.
            Countries.Add(new CountriesModel("مارشال{جزایر}", "156"));
            Countries.Add(new CountriesModel("ماالوی", "157"));
            Countries.Add(new CountriesModel("مالت", "158"));
            Countries.Add(new CountriesModel("مالدیو", "159"));
            Countries.Add(new CountriesModel("مالزی", "160"));
            Countries.Add(new CountriesModel("مالی", "161"));
            Countries.Add(new CountriesModel("مجارستان", "162"));
            Countries.Add(new CountriesModel("مصر", "163"));
            Countries.Add(new CountriesModel("مغرب (مراکش)", "164"));
            Countries.Add(new CountriesModel("مغولستان", "165"));
            Countries.Add(new CountriesModel("مقدونیه", "166"));
            Countries.Add(new CountriesModel("مکزیک", "167"));
            Countries.Add(new CountriesModel("موریتانی", "168"));
            Countries.Add(new CountriesModel("موریس", "169"));
            Countries.Add(new CountriesModel("موزامبیک", "170"));
            Countries.Add(new CountriesModel("مولداوی", "171"));
            Countries.Add(new CountriesModel("موناکو", "172"));
            Countries.Add(new CountriesModel("میانمار(برمه)", "173"));
            Countries.Add(new CountriesModel("میکرونزی", "174"));
            Countries.Add(new CountriesModel("نامیبیا", "175"));
            Countries.Add(new CountriesModel("نائورو", "176"));
            Countries.Add(new CountriesModel("نپال", "177"));
            Countries.Add(new CountriesModel("نروژ", "178"));
            Countries.Add(new CountriesModel("نیجر", "179"));
            Countries.Add(new CountriesModel("نیجریه", "180"));
            Countries.Add(new CountriesModel("نیکاراگوا", "181"));
            Countries.Add(new CountriesModel("واتیکان", "182"));
            Countries.Add(new CountriesModel("وانواتو", "183"));
            Countries.Add(new CountriesModel("ونزوئال", "184"));
            Countries.Add(new CountriesModel("ویتنام", "185"));
            Countries.Add(new CountriesModel("هائیتی", "186"));
            Countries.Add(new CountriesModel("هلند", "187"));
            Countries.Add(new CountriesModel("هند", "188"));
            Countries.Add(new CountriesModel("هندوراس", "189"));
            Countries.Add(new CountriesModel("یمن", "190"));
            Countries.Add(new CountriesModel("یوگسالوی", "191"));
            Countries.Add(new CountriesModel("یونان", "192"));
            Countries.Add(new CountriesModel("سازمان ملل متحد", "193"));
            Countries.Add(new CountriesModel("کوزوو", "194"));
            Countries.Add(new CountriesModel("پورتوریکو", "195"));
            // Code "196" is skipped, so from this entry on the index equals the code minus 3:
            // "197" sits at Countries[194].
            Countries.Add(new CountriesModel("اتریش", "197"));
            Countries.Add(new CountriesModel("چندملیتی", "198"));
            Countries.Add(new CountriesModel("هنگ کنگ", "199"));
            // Code "200" is a general "other" entry rather than a single country, so the list is
            // not limited to countries.
            Countries.Add(new CountriesModel("سایر", "200"));
            Countries.Add(new CountriesModel("صربستان ومونته نگرو", "201"));
            Countries.Add(new CountriesModel("آنگویال", "202"));
            Countries.Add(new CountriesModel("آنتیل هلند", "203"));
            Countries.Add(new CountriesModel("جنوبگان", "204"));
            Countries.Add(new CountriesModel("ساموآی آمریکا", "205"));
            Countries.Add(new CountriesModel("آروبا", "206"));
            Countries.Add(new CountriesModel("جزایر الند", "207"));
            Countries.Add(new CountriesModel("جزیره بووه", "208"));
            Countries.Add(new CountriesModel("جزایر کوکوس", "209"));
            Countries.Add(new CountriesModel("جمهوری کنگو", "210"));
            Countries.Add(new CountriesModel("ساحل عاج", "211"));
            Countries.Add(new CountriesModel("جزایر کوک", "212"));
            Countries.Add(new CountriesModel("جزیره کریسمس", "213"));
            Countries.Add(new CountriesModel("جزایر فارو", "214"));
            Countries.Add(new CountriesModel("گویان فرانسه", "215"));
            Countries.Add(new CountriesModel("جبل طارق", "216"));
            Countries.Add(new CountriesModel("گرینلند", "217"));
            Countries.Add(new CountriesModel("جزیره گوادلوپ", "218"));
            Countries.Add(new CountriesModel("جورجیای جنوبی و جزایر ساندویچ جنوبی", "219"));
            Countries.Add(new CountriesModel("گوآم", "220"));
            Countries.Add(new CountriesModel("قلمرو اقیانوس هند بریتانیا", "221"));
            Countries.Add(new CountriesModel("ماکائو", "222"));
            Countries.Add(new CountriesModel("جزایر ماریانای شمالی", "223"));
            Countries.Add(new CountriesModel("مونتسرات", "224"));
            Countries.Add(new CountriesModel("کالدونیای جدید", "225"));
            Countries.Add(new CountriesModel("نیووی", "226"));
            Countries.Add(new CountriesModel("سنت پیر و ماژالن", "227"));
            Countries.Add(new CountriesModel("پاالئو", "228"));
            Countries.Add(new CountriesModel("رئونیون", "229"));
            Countries.Add(new CountriesModel("سینت هلینا", "230"));
            Countries.Add(new CountriesModel("اتحاد جماهیر شوروی", "231"));
            Countries.Add(new CountriesModel("جزایر تورکس و کایکوس", "232"));
            Countries.Add(new CountriesModel("سرزمینهای قطب جنوب و جنوبی فرانسه", "233"));
            Countries.Add(new CountriesModel("توکالئو", "234"));
            Countries.Add(new CountriesModel("تیمور شرقی", "235"));
            // Shares its name with code "235" on the line above. A name-keyed map built with
            // ToDictionary on CountryName would throw on this duplicate key. One keyed on
            // CountryCode would not, because every code in the list is distinct.
            Countries.Add(new CountriesModel("تیمور شرقی", "236"));
            Countries.Add(new CountriesModel("انگلستان", "237"));
            Countries.Add(new CountriesModel("جزایر ویرجین انگلستان", "238"));
            Countries.Add(new CountriesModel("جزایر ویرجین ایاالت متحده", "239"));
            Countries.Add(new CountriesModel("مایوت", "240"));
            // Last entry: code "241" at Countries[238], which gives a Count of 239, that is, 241
            // codes minus the two skipped ones.
            Countries.Add(new CountriesModel("زائیر", "241"));
        }
    }
}
