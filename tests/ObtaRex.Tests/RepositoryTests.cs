/*
 * Exercises the repositories through UnitOfWork: customers and products on Default, companies on
 * Maindb, and an invoice with one line and one payment. Each test writes in one unit, saves, then
 * reads through a new unit, so the asserts check stored data. The builder helpers fill every field
 * the inserts need and take status as a parameter, which the filter asserts depend on.
 */
using System.Linq;
using ObtaRex.Models;
using Xunit;

namespace ObtaRex.Tests
{
    public class RepositoryTests : DatabaseTest
    {
        /// <summary>
        /// ID and Code get the same value, and CharName is the name's first letter, so the name
        /// must not be empty.
        /// </summary>
        private static CustomerModel Customer(long code, string name, int status = 1)
        {
            return new CustomerModel { ID = code, Code = code, CustomerName = name, CharName = name.Substring(0, 1), Kind = 1, Status = status, CodeEghtesadi = "", NationalCode = "" };
        }

        private static KalaModel Kala(long code, string name, int status = 1)
        {
            // Every product gets the same unit, tax ID and rate of 9.5; that rate reappears on
            // invoice lines that use the product.
            return new KalaModel { ID = code, Code = code, KalaName = name, Kind = 1, Vahed = 1627, Status = status, TaxId = "2720000000001", NerkhArzesh = 9.5, Barcode = "" };
        }

        private static InvoiceModel Invoice(int radif, long customerCode, string date, int status = 3)
        {
            // Code equals Radif, one date serves as both issue and creation date, and the status
            // defaults to 3.
            return new InvoiceModel { Radif = radif, Code = radif, CustomerCode = customerCode, Kind = 1, Olgoo = 1, Mozoo = 1, Tasvie = 1, KindParvaz = 1, Status = status, DateSodoorInvoice = date, DateIjadInvoice = date, TaxId = "A1B2C3" + radif, Marja = "" };
        }

        [Fact]
        public void CustomersAreAddedFoundFilteredUpdatedAndDeleted()
        {
            using (var unit = new UnitOfWork("Default"))
            {
                // On an empty table the next free code is 1; after codes 10 and 11 it is 12.
                Assert.Equal(1, unit.CustomerRepository.GetMaxCode());
                unit.CustomerRepository.Insert(Customer(10, "علی رضایی"));
                unit.CustomerRepository.Insert(Customer(11, "مینا احمدی", 0));
                unit.CustomerRepository.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                var repo = unit.CustomerRepository;
                Assert.Equal(12, repo.GetMaxCode());
                Assert.True(repo.CheckCode(11));
                Assert.Equal(2, repo.GetCount());
                Assert.Equal("مینا احمدی", repo.GetById(11).CustomerName);
                // The text matches part of a name; -1 lets any status through, returning this
                // status-1 customer here and a status-0 product in the product test.
                Assert.Equal(new long[] { 10 }, repo.GetByFilter("رضا", 0, 10, -1).Select(c => c.Code));
                Assert.Equal(new[] { 1, 1 }, new[] { repo.GetCountByFilter("رضا", -1), repo.GetCount(0) });
                // A third argument of 0 lists only status-0 customers; 1 lists only status-1 ones,
                // whose Kind 1 shows as حقیقی.
                Assert.Equal(new long[] { 11 }, repo.GetAllForList(0, 10, 0).Select(c => c.Code));
                Assert.Equal("حقیقی", repo.GetAllForList(0, 10, 1).Single().KindName);
                // The two customers differ only in name and status, and just one of them is
                // offered for invoices.
                Assert.Single(repo.GetForInvoice());

                // A new object with the same ID replaces the stored customer's fields.
                var edited = Customer(10, "علی رضایی نیا");
                repo.Update(edited);
                repo.Save();
                // The delete is checked through a new unit, where GetById gives null.
                repo.DeleteById(11);
                repo.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                Assert.Equal("علی رضایی نیا", unit.CustomerRepository.GetById(10).CustomerName);
                Assert.Null(unit.CustomerRepository.GetById(11));
            }
        }

        [Fact]
        public void ProductsAreAddedFoundFilteredUpdatedAndDeleted()
        {
            using (var unit = new UnitOfWork("Default"))
            {
                unit.KalaRepository.Insert(Kala(5, "قند"));
                unit.KalaRepository.Insert(Kala(6, "چای", 0));
                unit.KalaRepository.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                var repo = unit.KalaRepository;
                // After codes 5 and 6, the next free code is 7.
                Assert.Equal(7, repo.GetMaxCode());
                Assert.Equal(2, repo.GetCount());
                Assert.Equal(new long[] { 6 }, repo.GetByFilterForList("چا", 0, 10, -1).Select(k => k.Code));
                // A status of 1 with the same text gives 0, because the only name match has status
                // 0.
                Assert.Equal(new[] { 1, 1, 0 }, new[] { repo.GetCountByFilter("چا", -1), repo.GetCount(0), repo.GetCountByFilter("چا", 1) });
                // The unit's name comes from the seeded lookup and not from the product row.
                Assert.Equal("عدد", repo.GetAllForList(0, 10, 1).Single().VahedName);
                // Only product 5, the status-1 one, is offered for invoice lines.
                Assert.Equal(new long[] { 5 }, repo.GetAllForInvoiceDetail().Select(k => k.Code));
                Assert.Equal(9.5, repo.GetAllForExportExcel().First().NerkhArzesh);

                var edited = Kala(6, "چای سبز", 1);
                // The stored name is read before Update, which returns true; one Save below then
                // stores both the update and the delete.
                Assert.Equal("چای", repo.GetById(6).KalaName);
                Assert.True(repo.Update(edited));
                repo.DeleteById(5);
                repo.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                Assert.Equal("چای سبز", unit.KalaRepository.GetByCode(6).KalaName);
                Assert.Null(unit.KalaRepository.GetById(5));
            }
        }

        [Fact]
        public void CompaniesAreAddedFoundFilteredUpdatedAndDeleted()
        {
            using (var unit = new UnitOfWork("Maindb"))
            {
                unit.CompanyRepository.Insert(new CompanyModel { CompanyName = "شرکت نمونه", CharName = "ش", IdTax = "ABC123", CodeEghtesadi = "", DbName = "Sample", Status = 1 });
                unit.CompanyRepository.Save();
            }
            using (var unit = new UnitOfWork("Maindb"))
            {
                var repo = unit.CompanyRepository;
                // The seeded Default company plus the one just added.
                Assert.Equal(2, repo.GetCount());
                var added = repo.GetByDbName("Sample");
                // The text matches the tax ID, and both companies have status 1, so the status-0
                // count is 0, and status 1 shows as فعال.
                Assert.Equal("ABC123", repo.GetByFilter("ABC", 0, 10, 1).Single().IdTax);
                Assert.Equal(new[] { 1, 0 }, new[] { repo.GetCountByFilter("ABC", -1), repo.GetCount(0) });
                Assert.Equal("فعال", repo.GetAllForList(0, 10, -1).First().StatusName);
                // Print data is looked up by database name, not by ID.
                Assert.Equal("شرکت نمونه", repo.GetForPrint("Sample").CompanyName);

                added.Tell = "0211234";
                repo.Update(added);
                repo.Save();
                Assert.Equal("0211234", repo.GetById(added.ID).Tell);
                repo.DeleteById(added.ID);
                repo.Save();
                Assert.Null(repo.GetByDbName("Sample"));
            }
        }

        [Fact]
        public void InvoiceWithLinesAndPaymentsIsSavedReadBackAndListed()
        {
            using (var unit = new UnitOfWork("Default"))
            {
                // The customer exists before the invoices so that the print and list queries can
                // join its name.
                unit.CustomerRepository.Insert(Customer(10, "علی"));
                unit.KalaRepository.Insert(Kala(5, "قند"));
                unit.CustomerRepository.Save();
                // GetMaxRadif gives 1 on the empty table, so the first invoice is radif 1; the
                // second is set to 2 by hand.
                var first = Invoice((int)unit.InvoiceRepository.GetMaxRadif(), 10, "1403/01/15");
                unit.InvoiceRepository.Insert(first);
                unit.InvoiceRepository.Insert(Invoice(2, 10, "1403/02/20", 2));
                // Saving first gives the invoice the ID that the line and the payment refer to;
                // the reads below expect it to be 1.
                unit.InvoiceRepository.Save();
                unit.InvoiceDetailRepository.Insert(new InvoiceDetailModel { IDInvoice = first.ID, Radif = 1, IDKala = 5, Tedad = 2, Mablagh = 1000, MabMaliat = 95 });
                unit.InvoicePayRepository.Insert(new InvoicePayModel { IDInvoice = first.ID, Radif = 1, KindPardakht = 1, SumPay = 2000, DatePay = "1403/01/15" });
                // This one Save also stores the payment, as the payment read below shows.
                unit.InvoiceDetailRepository.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                var line = unit.InvoiceDetailRepository.GetByIDInvoice(1).Single();
                Assert.Equal("قند", line.KalaName);
                // The unit name and the tax rate of 9.5 come from product 5, not from the line.
                Assert.Equal("عدد", line.Vahed);
                Assert.Equal(9.5, line.NerkhMaliat);
                Assert.Equal(2000, unit.InvoicePayRepository.GetByIDInvoice(1).Single().SumPay);
                Assert.True(unit.CustomerRepository.CheckUseInInvoice(10));
                Assert.True(unit.KalaRepository.CheckUseInInvoice(5));
                Assert.False(unit.KalaRepository.CheckUseInInvoice(6));

                var invoices = unit.InvoiceRepository;
                // After radifs 1 and 2, the next free one is 3.
                Assert.Equal(3, invoices.GetMaxRadif());
                Assert.Equal("علی", invoices.GetForPrint(1).CustomerName);
                var all = invoices.GetAllForList(0, 10, -1);
                Assert.Equal(2, all.Item2);
                // Item2 is the total count, and the list puts the newer ID first.
                Assert.Equal(new[] { 2, 1 }, all.Item1.Select(i => i.ID));
                // Empty text and -1 do not narrow the list; the date range keeps only the invoice
                // dated 1403/02/20, whose status 2 shows as تایید شده.
                var filtered = invoices.GetByFilterForList("", 0, 10, -1, "1403/02/01", "1403/12/29");
                Assert.Equal(1, filtered.Item2);
                Assert.Equal("تایید شده", filtered.Item1.Single().StatusName);
                Assert.Equal(1, invoices.GetCountAccept());
                Assert.Equal(2, invoices.GetCountForush());
                // Empty filters export both invoices and the only line.
                Assert.Equal(2, invoices.GetFilteredForExportExcel("", -1, "", "").Count());
                Assert.Equal("قند", invoices.GetFilteredDetailForExportExcel("", -1, "", "").Single().KalaName);
                Assert.Equal("علی", unit.CustomerRepository.GetAllForExportExcel().Single().CustomerName);
            }
        }
    }
}
