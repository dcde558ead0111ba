/*
 * Wraps an Entity Framework 6 context to read, filter, page, count, export and change invoice
 * rows. Read methods join invoices to customers on CustomerCode, and for the detail export also to
 * invoice lines and Kala rows, then project into view models ordered by descending ID. Writes such
 * as Insert, Update and Delete only change the tracking state on the shared context, and nothing
 * reaches the database until Save runs. Some status updaters call SaveChanges themselves, which
 * also commits any other changes still pending on that context. GetMaxRadif is the only member
 * that reaches outside the context: it reads a setting through a separate UnitOfWork.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ObtaRex.Repository
{
    public class InvoiceRepository
    {
        /// <summary>
        /// Context shared by every method, supplied by the caller and disposed by Dispose. Tracked
        /// changes from Insert, Update, Delete and UpdateStatusToFaild stay here until a
        /// SaveChanges call flushes them all together.
        /// </summary>
        DbContextEf _db;

        /// <summary>
        /// The repository never creates its own context, so its lifetime and its pending changes
        /// belong to whoever passes it in.
        /// </summary>
        public InvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        /// <summary>
        /// Returns full invoice entities whose Code text, TaxId or linked customer name contains
        /// the filter. Contains becomes a SQL LIKE test, and the customer is reached through the
        /// Customer navigation property. The result is materialised into a list before returning.
        /// </summary>
        public IEnumerable<InvoiceModel> GetByFilter(string filtertxt)
        {
            return _db.Invoice.Where(c => c.Code.ToString().Contains(filtertxt) ||
                                          c.TaxId.Contains(filtertxt) ||
                                          c.Customer.CustomerName.Contains(filtertxt)).ToList();
        }
        /// <summary>
        /// Matches on ID text, Code text or TaxId, then projects only TaxId into the Marja list
        /// model. No customer join is involved, so invoices are not dropped for lacking a customer.
        /// </summary>
        public IEnumerable<InvoiceViewModel.ForListMarja> GetByFilterForMarja(string filtertxt)
        {
            return _db.Invoice.Where(c => c.ID.ToString().Contains(filtertxt) ||
                                          c.Code.ToString().Contains(filtertxt) ||
                                          c.TaxId.Contains(filtertxt)).Select(i => new InvoiceViewModel.ForListMarja()
                                          {
                                              TaxId = i.TaxId
                                          }).ToList();
        }
        /// <summary>
        /// Builds one page of list rows plus the total match count. The join with Customer is an
        /// inner join, so an invoice whose CustomerCode has no customer never appears. Each filter
        /// is switched off by a sentinel value: an empty string for text and dates, and -1 for
        /// status.
        /// </summary>
        public Tuple<IEnumerable<InvoiceListViewModel>, int> GetByFilterForList(string filtertxt, int skip, int take,int status, string fromDate, string toDate)
        {
            var items = _db.Invoice.Join(_db.Customer,
                                invoice => invoice.CustomerCode,
                                customer => customer.Code,
                                (invoice, customer) => new InvoiceListViewModel()
                                {
                                    ID = invoice.ID,
                                    Radif = invoice.Radif,
                                    Code = invoice.Code,
                                    Kind=invoice.Kind,
                                    CustomerName = customer.CustomerName,
                                    CustomerChar=customer.CharName,
                                    CustomerColor=customer.BgColor,
                                    DateSodoor = invoice.DateSodoorInvoice,
                                    SumInvoice = invoice.SumInvoice,
                                    TaxId = invoice.TaxId,
                                    Marja = invoice.Marja,
                                    RefrenceId = invoice.RefrenceId,
                                    Uid = invoice.UId,
                                    Mozoo =invoice.mozooInvoiceModel.MozooName,
                                    IdMozoo = invoice.Mozoo,
                                    Status = invoice.Status,
                                    StatusName = invoice.statusInvoiceModel.StatusName,
                                    StatusTaxSite=invoice.StatusTaxSite,
                                    IsSelected =false
                                }).Where(c => 
                                (filtertxt != "" ? c.Code.ToString().Contains(filtertxt) ||
                                                  c.Radif.ToString().Contains(filtertxt) ||
                                                  c.TaxId.Contains(filtertxt) ||
                                                  c.CustomerName.Contains(filtertxt) ||
                                                  c.DateSodoor.Contains(filtertxt) ||
                                                  c.Marja.Contains(filtertxt) : true)
                                                  && (status != -1 ? c.Status == status : true)
                                                  && (fromDate != "" ? string.Compare(c.DateSodoor,fromDate) >=0 : true)
                                                  && (toDate != "" ? string.Compare(c.DateSodoor, toDate) <=0 : true)
                                                  ).OrderByDescending(i => i.ID).ToList();
            // For example, with skip 20 and take 10 this returns the 21st to 30th newest matches
            // by ID, together with the count of all matches. Skip past the end yields an empty
            // page.
            return Tuple.Create(items.Skip(skip).Take(take), items.Count());
        }
           /// <summary>
           /// Same projection and inner join as GetByFilterForList, but the only filter is status,
           /// where -1 means any status. Unlike that method, the query stays an IQueryable and is
           /// not materialised.
           /// </summary>
           public Tuple<IEnumerable<InvoiceListViewModel>, int> GetAllForList(int skip, int take,int status)
        {
            var items = _db.Invoice.Join(_db.Customer,
                                invoice => invoice.CustomerCode,
                                customer => customer.Code,
                                (invoice, customer) => new InvoiceListViewModel()
                                {
                                    ID = invoice.ID,
                                    Radif = invoice.Radif,
                                    Code = invoice.Code,
                                    Kind=invoice.Kind,
                                    CustomerName = customer.CustomerName,
                                    CustomerChar=customer.CharName,
                                    CustomerColor=customer.BgColor,
                                    DateSodoor = invoice.DateSodoorInvoice,
                                    SumInvoice = invoice.SumInvoice,
                                    TaxId = invoice.TaxId,
                                    Marja = invoice.Marja,
                                    RefrenceId = invoice.RefrenceId,
                                    Uid = invoice.UId,
                                    Mozoo =invoice.mozooInvoiceModel.MozooName,
                                    IdMozoo = invoice.Mozoo,
                                    Status = invoice.Status,
                                    StatusName=invoice.statusInvoiceModel.StatusName,
                                    StatusTaxSite=invoice.StatusTaxSite,
                                    IsSelected =false
                                }).Where(i => status!=-1 ? i.Status==status : true
                                            ).OrderByDescending(i => i.ID);
            // Count runs at once as its own SQL query. The page is a deferred query that hits the
            // database only when the caller enumerates it, so the context must not be disposed
            // before then. The descending ID order makes Skip valid under EF6.
            return Tuple.Create(items.Skip(skip).Take(take).AsEnumerable(), items.Count());
        }
    /// <summary>
    /// Every invoice with a matching customer, projected to the flat export model with the names
    /// behind each code looked up through navigation properties. The query is deferred and ordered
    /// newest ID first.
    /// </summary>
    public IEnumerable<InvoiceViewModel.ForExportExcel> GetAllForExportExcel()
        {
            return _db.Invoice.Join(_db.Customer,
                                invoice => invoice.CustomerCode,
                                customer => customer.Code,
                                (invoice, customer) => new InvoiceViewModel.ForExportExcel()
                                {
                                    ID = invoice.ID,
                                    Radif = invoice.Radif,
                                    CustomerCode = invoice.CustomerCode,
                                    CustomerName = customer.CustomerName,
                                    Code = invoice.Code,
                                    Marja = invoice.Marja,
                                    DateSodoorInvoice = invoice.DateSodoorInvoice,
                                    DateIjadInvoice = invoice.DateIjadInvoice,
                                    DateIjadInvoiceMiladi = invoice.DateIjadInvoiceMiladi,
                                    DateSodoorInvoiceMiladi = invoice.DateSodoorInvoiceMiladi,
                                    Kind = invoice.Kind,
                                    KindName = invoice.kindInvoiceModel.KindName,
                                    Olgoo = invoice.Olgoo,
                                    OlgooName = invoice.olgooInvoiceModel.OlgooName,
                                    Mozoo = invoice.Mozoo,
                                    MozooName = invoice.mozooInvoiceModel.MozooName,
                                    Tasvie = invoice.Tasvie,
                                    TasvieName = invoice.kindTasvieInvoiceModel.KindTasvieName,
                                    KindParvaz = invoice.KindParvaz,
                                    ParvazName = invoice.kindParvazInvoiceModel.ParvazName,
                                    Tax17 = invoice.Tax17,
                                    SabtGharardadId = invoice.SabtGharardadId,
                                    CodeGomrokEzharForooshande = invoice.CodeGomrokEzharForooshande,
                                    CodeParvaneGomroki = invoice.CodeParvaneGomroki,
                                    ShomareGhabz = invoice.ShomareGhabz,
                                    SumMabGhablTakhfif = invoice.SumMabGhablTakhfif,
                                    SumTakhfif = invoice.SumTakhfif,
                                    SumMabBaadTakhfif = invoice.SumMabBaadTakhfif,
                                    SumMaliat = invoice.SumMaliat,
                                    SumSaierMaliat = invoice.SumSaierMaliat,
                                    SumInvoice = invoice.SumInvoice,
                                    SumNaghd = invoice.SumNaghd,
                                    SumNesie = invoice.SumNesie,
                                    SumMaliatAzPardakht = invoice.SumMaliatAzPardakht,
                                    KootazhDate = invoice.KootazhDate,
                                    KootazhId = invoice.KootazhId,
                                    SumVaznKhales = invoice.SumVaznKhales,
                                    SumArzeshArzi = invoice.SumArzeshArzi,
                                    SumArzeshRiali = invoice.SumArzeshRiali,
                                    Status = invoice.Status,
                                    StatusName = invoice.statusInvoiceModel.StatusName,
                                    TaxId = invoice.TaxId,
                                    RefrenceId = invoice.RefrenceId,
                                    UId = invoice.UId

                                }).OrderByDescending(i => i.ID);
        }

        /// <summary>
        /// Yields one row per invoice line, not one per invoice, and repeats the invoice header
        /// fields on each line. Three inner joins apply: lines on IDInvoice, customers on
        /// CustomerCode, and Kala on the line's IDKala against Kala.Code. An invoice with no lines,
        /// or a line whose IDKala has no Kala, is left out.
        /// </summary>
        public IEnumerable<InvoiceViewModel.ForExportExcelDetail> GetFilteredDetailForExportExcel(string filtertxt, int status, string fromDate, string toDate)
        {
            return _db.Invoice
                .Join(_db.InvoiceDetail,
                    invoice => invoice.ID,
                    detail => detail.IDInvoice,
                    (invoice, detail) => new { invoice, detail })
                .Join(_db.Customer,
                    combined => combined.invoice.CustomerCode,
                    customer => customer.Code,
                    (combined, customer) => new { combined.invoice, combined.detail, customer })
                .Join(_db.Kala,
                    combined => combined.detail.IDKala,
                    kala => kala.Code,
                    (combined, kala) => new  InvoiceViewModel.ForExportExcelDetail
                    {//invoice
                        ID = combined.invoice.ID,
                        Radif = combined.invoice.Radif,
                        CustomerCode = combined.invoice.CustomerCode,
                        CustomerName = combined.customer.CustomerName,
                        Code = combined.invoice.Code,
                        Marja = combined.invoice.Marja,
                        DateSodoorInvoice = combined.invoice.DateSodoorInvoice,
                        DateIjadInvoice = combined.invoice.DateIjadInvoice,
                        DateIjadInvoiceMiladi = combined.invoice.DateIjadInvoiceMiladi,
                        DateSodoorInvoiceMiladi = combined.invoice.DateSodoorInvoiceMiladi,
                        Kind = combined.invoice.Kind,
                        KindName = combined.invoice.kindInvoiceModel.KindName,
                        Olgoo = combined.invoice.Olgoo,
                        OlgooName = combined.invoice.olgooInvoiceModel.OlgooName,
                        Mozoo = combined.invoice.Mozoo,
                        MozooName = combined.invoice.mozooInvoiceModel.MozooName,
                        Tasvie = combined.invoice.Tasvie,
                        TasvieName = combined.invoice.kindTasvieInvoiceModel.KindTasvieName,
                        KindParvaz = combined.invoice.KindParvaz,
                        ParvazName = combined.invoice.kindParvazInvoiceModel.ParvazName,
                        Tax17 = combined.invoice.Tax17,
                        SabtGharardadId = combined.invoice.SabtGharardadId,
                        CodeGomrokEzharForooshande = combined.invoice.CodeGomrokEzharForooshande,
                        CodeParvaneGomroki = combined.invoice.CodeParvaneGomroki,
                        ShomareGhabz = combined.invoice.ShomareGhabz,
                        SumMabGhablTakhfif = combined.invoice.SumMabGhablTakhfif,
                        SumTakhfif = combined.invoice.SumTakhfif,
                        SumMabBaadTakhfif = combined.invoice.SumMabBaadTakhfif,
                        SumMaliat = combined.invoice.SumMaliat,
                        SumSaierMaliat = combined.invoice.SumSaierMaliat,
                        SumInvoice = combined.invoice.SumInvoice,
                        SumNaghd = combined.invoice.SumNaghd,
                        SumNesie = combined.invoice.SumNesie,
                        SumMaliatAzPardakht = combined.invoice.SumMaliatAzPardakht,
                        KootazhDate = combined.invoice.KootazhDate,
                        KootazhId = combined.invoice.KootazhId,
                        SumVaznKhales = combined.invoice.SumVaznKhales,
                        SumArzeshArzi = combined.invoice.SumArzeshArzi,
                        SumArzeshRiali = combined.invoice.SumArzeshRiali,
                        Status = combined.invoice.Status,
                        StatusName = combined.invoice.statusInvoiceModel.StatusName,
                        TaxId = combined.invoice.TaxId,
                        RefrenceId = combined.invoice.RefrenceId,
                        UId = combined.invoice.UId,
                        //detail
                        RadifDetail = combined.detail.Radif,
                        IDKala = combined.detail.IDKala,
                        KalaName = kala.KalaName,
                        KalaIdTax = kala.TaxId,
                        Vahed = kala.vahedModel.VahedName,
                        VahedId = kala.Vahed,
                        Tedad = combined.detail.Tedad,
                        VaznKhales = combined.detail.VaznKhales,
                        Mablagh = combined.detail.Mablagh,
                        MizanArz = combined.detail.MizanArz,
                        NoeArz = combined.detail.NoeArz,
                        NerkhArzBaRial = combined.detail.NerkhArzBaRial,
                        ArzeshArzi = combined.detail.ArzeshArzi,
                        ArzeshRiali = combined.detail.ArzeshRiali,
                        MabGhablTakhfif = combined.detail.MabGhablTakhfif,
                        MabTakhfif = combined.detail.MabTakhfif,
                        MabBaadTakhfif = combined.detail.MabBaadTakhfif,
                        NerkhMaliat = kala.NerkhArzesh,
                        MabMaliat = combined.detail.MabMaliat,
                        MozooSaierMaliat = kala.MozooSaierMaliat,
                        NerkhSaierMaliat = kala.NerkhSaierMaliat,
                        MabSaierMaliat = combined.detail.MabSaierMaliat,
                        MozooSaierVojooh = kala.MozooVojooh,
                        NerkhSaierVojooh = kala.NerkhVojooh,
                        MabSaierVojooh = combined.detail.MabSaierVojooh,
                        OjratSakht = combined.detail.OjratSakht,
                        SoodForooshande = combined.detail.SoodForooshande,
                        HagholAmal = combined.detail.HagholAmal,
                        SumOjrat = combined.detail.SumOjrat,
                        Naghd = combined.detail.Naghd,
                        HagholAmalId = combined.detail.HagholAmalId,
                        SumMablagh = combined.detail.SumMablagh,
                        DiffBuySellArz = combined.detail.DiffBuySellArz,
                        AyarTala = combined.detail.AyarTala,
                        Barcode = kala.Barcode
                    })
                    .Where(c =>
                                (filtertxt != "" ? c.Code.ToString().Contains(filtertxt) ||
                                                  c.Radif.ToString().Contains(filtertxt) ||
                                                  c.TaxId.Contains(filtertxt) ||
                                                  c.CustomerName.Contains(filtertxt) ||
                                                  c.DateSodoorInvoice.Contains(filtertxt) ||
                                                  c.Marja.Contains(filtertxt) : true)
                                                  &&
                                                  (status != -1 ? c.Status == status : true)
                                                  &&
                                                  (fromDate != "" ? string.Compare(c.DateSodoorInvoice, fromDate) >= 0 : true)
                                                  &&
                                                  (toDate != "" ? string.Compare(c.DateSodoorInvoice, toDate) <= 0 : true)
                   ).OrderByDescending(i => i.ID);
        }


        /// <summary>
        /// Header-level counterpart of GetFilteredDetailForExportExcel: one row per invoice, with
        /// the same filter semantics and inclusive string date bounds. It returns a deferred query.
        /// </summary>
        public IEnumerable<InvoiceViewModel.ForExportExcel> GetFilteredForExportExcel(string filtertxt, int status, string fromDate, string toDate)
        {
            return _db.Invoice.Join(_db.Customer,
                               invoice => invoice.CustomerCode,
                               customer => customer.Code,
                               (invoice, customer) => new InvoiceViewModel.ForExportExcel()
                               {
                                   ID = invoice.ID,
                                   Radif = invoice.Radif,
                                   CustomerCode = invoice.CustomerCode,
                                   CustomerName = customer.CustomerName,
                                   Code = invoice.Code,
                                   Marja = invoice.Marja,
                                   DateSodoorInvoice = invoice.DateSodoorInvoice,
                                   DateIjadInvoice = invoice.DateIjadInvoice,
                                   DateIjadInvoiceMiladi = invoice.DateIjadInvoiceMiladi,
                                   DateSodoorInvoiceMiladi = invoice.DateSodoorInvoiceMiladi,
                                   Kind = invoice.Kind,
                                   KindName = invoice.kindInvoiceModel.KindName,
                                   Olgoo = invoice.Olgoo,
                                   OlgooName = invoice.olgooInvoiceModel.OlgooName,
                                   Mozoo = invoice.Mozoo,
                                   MozooName = invoice.mozooInvoiceModel.MozooName,
                                   Tasvie = invoice.Tasvie,
                                   TasvieName = invoice.kindTasvieInvoiceModel.KindTasvieName,
                                   KindParvaz = invoice.KindParvaz,
                                   ParvazName = invoice.kindParvazInvoiceModel.ParvazName,
                                   Tax17 = invoice.Tax17,
                                   SabtGharardadId = invoice.SabtGharardadId,
                                   CodeGomrokEzharForooshande = invoice.CodeGomrokEzharForooshande,
                                   CodeParvaneGomroki = invoice.CodeParvaneGomroki,
                                   ShomareGhabz = invoice.ShomareGhabz,
                                   SumMabGhablTakhfif = invoice.SumMabGhablTakhfif,
                                   SumTakhfif = invoice.SumTakhfif,
                                   SumMabBaadTakhfif = invoice.SumMabBaadTakhfif,
                                   SumMaliat = invoice.SumMaliat,
                                   SumSaierMaliat = invoice.SumSaierMaliat,
                                   SumInvoice = invoice.SumInvoice,
                                   SumNaghd = invoice.SumNaghd,
                                   SumNesie = invoice.SumNesie,
                                   SumMaliatAzPardakht = invoice.SumMaliatAzPardakht,
                                   KootazhDate = invoice.KootazhDate,
                                   KootazhId = invoice.KootazhId,
                                   SumVaznKhales = invoice.SumVaznKhales,
                                   SumArzeshArzi = invoice.SumArzeshArzi,
                                   SumArzeshRiali = invoice.SumArzeshRiali,
                                   Status = invoice.Status,
                                   StatusName = invoice.statusInvoiceModel.StatusName,
                                   TaxId = invoice.TaxId,
                                   RefrenceId = invoice.RefrenceId,
                                   UId = invoice.UId
                               }).Where(c =>
                                (filtertxt != "" ? c.Code.ToString().Contains(filtertxt) ||
                                                  c.Radif.ToString().Contains(filtertxt) ||
                                                  c.TaxId.Contains(filtertxt) ||
                                                  c.CustomerName.Contains(filtertxt) ||
                                                  c.DateSodoorInvoice.Contains(filtertxt) ||
                                                  c.Marja.Contains(filtertxt) : true)
                                                  &&
                                                  (status != -1 ? c.Status == status : true)
                                                  &&
                                                  (fromDate != "" ? string.Compare(c.DateSodoorInvoice, fromDate) >= 0 : true)
                                                  &&
                                                  (toDate != "" ? string.Compare(c.DateSodoorInvoice, toDate) <= 0 : true)
                            ).OrderByDescending(i => i.ID);
        }
        /// <summary>
        /// Loads one invoice in the export shape for printing. First throws
        /// InvalidOperationException if no row has this ID, and also if the invoice exists but its
        /// CustomerCode matches no customer, because the join drops it.
        /// </summary>
        public InvoiceViewModel.ForExportExcel GetForPrint(int id)
        {
            return _db.Invoice.Join(_db.Customer,
                      invoice => invoice.CustomerCode,
                      customer => customer.Code,
                      (invoice, customer) => new InvoiceViewModel.ForExportExcel()
                      {
                          ID = invoice.ID,
                          Radif = invoice.Radif,
                          CustomerCode = invoice.CustomerCode,
                          CustomerName = customer.CustomerName,
                          Code = invoice.Code,
                          Marja = invoice.Marja,
                          DateSodoorInvoice = invoice.DateSodoorInvoice,
                          DateIjadInvoice = invoice.DateIjadInvoice,
                          DateIjadInvoiceMiladi = invoice.DateIjadInvoiceMiladi,
                          DateSodoorInvoiceMiladi = invoice.DateSodoorInvoiceMiladi,
                          Kind = invoice.Kind,
                          KindName = invoice.kindInvoiceModel.KindName,
                          Olgoo = invoice.Olgoo,
                          OlgooName = invoice.olgooInvoiceModel.OlgooName,
                          Mozoo = invoice.Mozoo,
                          MozooName = invoice.mozooInvoiceModel.MozooName,
                          Tasvie = invoice.Tasvie,
                          TasvieName = invoice.kindTasvieInvoiceModel.KindTasvieName,
                          KindParvaz = invoice.KindParvaz,
                          ParvazName = invoice.kindParvazInvoiceModel.ParvazName,
                          Tax17 = invoice.Tax17,
                          SabtGharardadId = invoice.SabtGharardadId,
                          CodeGomrokEzharForooshande = invoice.CodeGomrokEzharForooshande,
                          CodeParvaneGomroki = invoice.CodeParvaneGomroki,
                          ShomareGhabz = invoice.ShomareGhabz,
                          SumMabGhablTakhfif = invoice.SumMabGhablTakhfif,
                          SumTakhfif = invoice.SumTakhfif,
                          SumMabBaadTakhfif = invoice.SumMabBaadTakhfif,
                          SumMaliat = invoice.SumMaliat,
                          SumSaierMaliat = invoice.SumSaierMaliat,
                          SumInvoice = invoice.SumInvoice,
                          SumNaghd = invoice.SumNaghd,
                          SumNesie = invoice.SumNesie,
                          SumMaliatAzPardakht = invoice.SumMaliatAzPardakht,
                          KootazhDate = invoice.KootazhDate,
                          KootazhId = invoice.KootazhId,
                          SumVaznKhales = invoice.SumVaznKhales,
                          SumArzeshArzi = invoice.SumArzeshArzi,
                          SumArzeshRiali = invoice.SumArzeshRiali,
                          Status = invoice.Status,
                          StatusName = invoice.statusInvoiceModel.StatusName,
                          TaxId = invoice.TaxId,
                          RefrenceId = invoice.RefrenceId,
                          UId = invoice.UId
                      }).First(iv=>iv.ID==id);

        }
        /// <summary>
        /// Returns the next Radif to use, which is one more than the current maximum. For example,
        /// if the largest Radif is 57 it returns 58.
        /// </summary>
        public long GetMaxRadif()
        {
            // Casting to long? makes Max return null on an empty table instead of throwing.
            var maxRadif = _db.Invoice.Max(c => (long?)(c.Radif));
            if (maxRadif == null)
            {
                // Only reached when there are no invoices. It opens a separate unit of work on
                // AppSetting.DbName to read the configured starting number.
                using (UnitOfWork unit = new UnitOfWork(AppSetting.DbName))
                {
                    var startRadif=unit.SettingRepository.GetByKey("invoice_radif_start");
                    // One is subtracted so that the +1 below returns the configured start itself.
                    // For example, a setting of 1000 gives 999 and then 1000. With no setting the
                    // result is 1. A non-numeric setting value makes long.Parse throw.
                    maxRadif = startRadif != null ? long.Parse(startRadif.Value.ToString()) - 1 : 0;
                }
            }
            return maxRadif.Value + 1;
        }
        /// <summary>
        /// Computes the next number from the highest ID, not from Code, so an empty table gives 1
        /// and a maximum ID of 41 gives 42.
        /// </summary>
        public int GetMaxCode()
        {
            var maxCode = _db.Invoice.Max(c => (int?)c.ID);
            if (maxCode == null)
            {
                maxCode = 0;
            }
            return maxCode.Value + 1;
        }
        /// <summary>
        /// True when any invoice already uses this Radif, so a caller can reject duplicates before
        /// inserting.
        /// </summary>
        public bool CheckRadif(int radif)
        {
            return _db.Invoice.Any(c => c.Radif == radif);
        }
        /// <summary>
        /// True when some invoice names this tax ID in its Marja field, meaning another invoice
        /// refers back to it.
        /// </summary>
        public bool UseInMarja(string taxid)
        {
            return _db.Invoice.Any(c => c.Marja == taxid);
        }

        /// <summary>
        /// Like UseInMarja, but counts only referring invoices whose Mozoo equals 3.
        /// </summary>
        public bool UseInMarjaForEbtali(string taxid)
        {
            return _db.Invoice.Any(c => c.Marja == taxid && c.Mozoo==3);
        }
        public int GetCount()
        {
            return _db.Invoice.Count();
        }
        /// <summary>
        /// Counts invoices with Status 2, the same status value that GetKhalesForoosh and
        /// UpdateStatusToOk use.
        /// </summary>
        public int GetCountAccept()
        {
            return _db.Invoice.Where(i=>i.Status==2).Count();
        }
        /// <summary>
        /// Counts invoices with Status 1, the value that UpdateStatusToFaild assigns.
        /// </summary>
        public int GetCountReject()
        {
            return _db.Invoice.Where(i=>i.Status==1).Count();
        }
        public int GetCountForush()
        {
            return _db.Invoice.Where(i=>i.Mozoo==(int)Enums.IdMozooInvoice.Foroosh).Count();
        }
        /// <summary>
        /// Sums SumMabBaadTakhfif for Status-2 invoices of the Foroosh, Eslah or Bargasht kinds
        /// issued within the inclusive date range. Both bounds are always applied, so an empty
        /// toDate sorts before any non-empty date and matches nothing.
        /// </summary>
        public double GetKhalesForoosh(string fromDate, string toDate)
        {

            // Collects every TaxId that some Status-2 invoice points to through Marja. An invoice
            // listed here has a later accepted invoice built on it, so it is excluded below and
            // only the newest one in each chain is counted.
            var invalidInvoiceIds = _db.Invoice
                .Where(i => i.Marja != null && i.Status == 2)
                .Select(i => i.Marja)
                .Distinct()
                .ToList();
            // The Marja list is sent to SQL as an IN list through Contains. For example, if A has
            // TaxId T1 and B has Marja T1 and both have Status 2, only B's amount is summed, even
            // when A falls inside the date range.
            var query = _db.Invoice
                .Where(i => i.Status == 2 && (i.Mozoo == (int)Enums.IdMozooInvoice.Foroosh || i.Mozoo == (int)Enums.IdMozooInvoice.Eslah || i.Mozoo == (int)Enums.IdMozooInvoice.Bargasht)
                            && string.Compare(i.DateSodoorInvoice, fromDate) >= 0
                            && string.Compare(i.DateSodoorInvoice, toDate) <= 0 && !invalidInvoiceIds.Contains(i.TaxId))
                    .Select(a => new
                    {
                        a.SumMabBaadTakhfif,
                    }).ToList();
            // The sum is taken in memory over the selected amounts. With no matching rows the
            // method returns 0.
            double SumInvoice = 0;
            if (query.Count > 0)
            {

                 SumInvoice = query.Sum(a => a.SumMabBaadTakhfif);
                return SumInvoice;
            }
            else
            {
                return SumInvoice;
            }


        }
        /// <summary>
        /// Counts every invoice of the Eslah kind, regardless of status.
        /// </summary>
        public int GetCountEslah()
        {
            return _db.Invoice.Where(i=>i.Mozoo==(int)Enums.IdMozooInvoice.Eslah).Count();
        }
        /// <summary>
        /// Counts invoices whose Mozoo equals 3, the same value UseInMarjaForEbtali tests.
        /// </summary>
        public int GetCountEbtal()
        {
            return _db.Invoice.Where(i=>i.Mozoo==3).Count();
        }
        public int GetCountBargasht()
        {
            return _db.Invoice.Where(i=>i.Mozoo==(int)Enums.IdMozooInvoice.Bargasht).Count();
        }
        /// <summary>
        /// Only marks the entity as Deleted, and the row is removed at the next SaveChanges. If
        /// setting the state throws, for example when inv is null, the method returns false.
        /// </summary>
        public bool Delete(InvoiceModel inv)
        {
            try
            {
                _db.Entry(inv).State = EntityState.Deleted;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Fetches through GetById, which can return a tracked instance, and passes it to Delete.
        /// Removal still waits for Save.
        /// </summary>
        public bool DeleteById(int id)
        {
            try
            {
                var inv = GetById(id);
                Delete(inv);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Disposes the shared context, after which neither this repository nor any deferred query
        /// it returned can be used.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }
        /// <summary>
        /// Returns the DbSet typed as IEnumerable, so any further LINQ the caller applies runs in
        /// memory after loading every invoice.
        /// </summary>
        public IEnumerable<InvoiceModel> GetAll()
        {
            return _db.Invoice;
        }
        /// <summary>
        /// Deferred projection of every invoice's TaxId. The query runs when enumerated.
        /// </summary>
        public IEnumerable<InvoiceViewModel.ForListMarja> GetForListMarja()
        {
            return _db.Invoice.Select(i => new InvoiceViewModel.ForListMarja()
            {
                TaxId = i.TaxId
            });
        }
        /// <summary>
        /// Find checks entities already tracked by the context before querying, and returns null
        /// when no invoice has this key.
        /// </summary>
        public InvoiceModel GetById(int id)
        {
            return _db.Invoice.Find(id);
        }
        /// <summary>
        /// Returns the first invoice with this tax ID, or null if there is none.
        /// </summary>
        public InvoiceModel GetByTaxId(string taxid)
        {
            return _db.Invoice.Where(i=>i.TaxId==taxid).FirstOrDefault();
        }
        /// <summary>
        /// Returns the first invoice with this RefrenceId, or null if there is none.
        /// </summary>
        public InvoiceModel GetByRefrence(string refr)
        {
            return _db.Invoice.Where(i => i.RefrenceId == refr).FirstOrDefault();
        }
        /// <summary>
        /// Compares only the first ten characters of DateIjadInvoice and of the argument, so any
        /// time text stored after the date part is ignored.
        /// </summary>
        public List<InvoiceModel> GetByDateIjad(string date)
        {
            return _db.Invoice.Where(i => i.DateIjadInvoice.Substring(0,10)==date.Substring(0,10)).ToList();
        }
        /// <summary>
        /// Uses the same ten-character date match as GetByDateIjad, loads those invoices, sets each
        /// Status to 2 and saves at once. The save also commits anything else pending on the
        /// context.
        /// </summary>
        public void UpdateStatusToOk(string date)
        {
            _db.Invoice.Where(i => i.DateIjadInvoice.Substring(0, 10) == date.Substring(0, 10)).ToList().ForEach(a => a.Status = 2);
            _db.SaveChanges();
        }
        /// <summary>
        /// Gives every invoice carrying this reference the supplied status and saves immediately.
        /// Change tracking on the loaded entities produces the UPDATE statements.
        /// </summary>
        public void UpdateStatusByReference(string reference, int status)
        {
            _db.Invoice.Where(i => i.RefrenceId == reference).ToList().ForEach(a => a.Status = status);
            _db.SaveChanges();
        }
        /// <summary>
        /// Adds the invoice in the Added state, and it gets written at the next Save. The return
        /// value is false only if Add throws.
        /// </summary>
        public bool Insert(InvoiceModel inv)
        {
            try
            {
                _db.Invoice.Add(inv);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Commits every pending insert, update and delete on the shared context in one SaveChanges
        /// call.
        /// </summary>
        public void Save()
        {
            _db.SaveChanges();
        }
        /// <summary>
        /// Replaces a tracked copy with the supplied object and marks it Modified, so Save writes
        /// all of its columns.
        /// </summary>
        public bool Update(InvoiceModel inv)
        {
            try
            {
                // Local holds only the entities this context already tracks. Detaching a copy with
                // the same ID stops EF from throwing when inv is attached under a key that is
                // already in use.
                var local = _db.Set<InvoiceModel>().Local ?.FirstOrDefault (c => c.ID == inv.ID);
                if (local != null)
                {
                    _db.Entry(local).State = EntityState.Detached;
                }
                _db.Entry(inv).State = EntityState.Modified;
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Sets Status 1 on every invoice whose RefrenceId is null or empty. It does not save, so
        /// the change persists only when Save or another SaveChanges call runs later on this
        /// context.
        /// </summary>
        public void UpdateStatusToFaild()
        {
            _db.Invoice.Where(i => i.RefrenceId==null || i.RefrenceId=="").ToList().ForEach(a => a.Status = 1);
        }
    }
}
