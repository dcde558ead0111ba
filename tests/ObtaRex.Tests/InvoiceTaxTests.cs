/*
 * Tests the tax token request made through AppSetting, and the invoice status changes that follow
 * inquiry results, on the Default company. A token needs the company's row in Maindb to carry a
 * memory ID and a private key. Statuses are read back through a fresh UnitOfWork after each Save.
 */
using System.Linq;
using ObtaRex.Models;
using Xunit;

namespace ObtaRex.Tests
{
    public class InvoiceTaxTests : DatabaseTest
    {
        [Fact]
        public void TokenIsGivenOnlyForACompanyWithItsMemoryIdAndKey()
        {
            // The seeded company has no memory ID or key yet, so the request fails, ConnectToTax
            // stays false and no token is kept.
            Assert.False(AppSetting.RequestTheToken());
            Assert.False(AppSetting.ConnectToTax);
            Assert.Null(AppSetting.TokenTax);

            using (var unit = new UnitOfWork("Maindb"))
            {
                var company = unit.CompanyRepository.GetByDbName("Default");
                // The memory ID is six letters and digits, the form TaxApis.RequestToken demands.
                company.IdTax = "A1B2C3";
                company.PvKey = "private key text";
                unit.CompanyRepository.Save();
            }
            Assert.True(AppSetting.RequestTheToken());
            Assert.True(AppSetting.ConnectToTax);
            Assert.False(string.IsNullOrEmpty(AppSetting.TokenTax));

            // A company name with no row makes the request fail, and it clears ConnectToTax even
            // though a token was obtained just before.
            AppSetting.DbName = "NoSuchCompany";
            Assert.False(AppSetting.RequestTheToken());
            Assert.False(AppSetting.ConnectToTax);
        }

        [Fact]
        public void InquiryResultsSetTheStatusOfTheInvoicesSent()
        {
            using (var unit = new UnitOfWork("Default"))
            {
                unit.CustomerRepository.Insert(new CustomerModel { ID = 1, Code = 1, CustomerName = "علی", Kind = 1, Status = 1 });
                // Radif 1 has reference R1; radif 2 has reference R2 and names T1 as its Marja;
                // radif 3 has no reference. All three start at status 0.
                foreach (var (radif, reference, mozoo, marja) in new[] { (1, "R1", 1, ""), (2, "R2", 3, "T1"), (3, "", 1, "") })
                    unit.InvoiceRepository.Insert(new InvoiceModel { Radif = radif, CustomerCode = 1, Kind = 1, Olgoo = 1, Mozoo = mozoo, Tasvie = 1, KindParvaz = 1, Status = 0, RefrenceId = reference, TaxId = "T" + radif, Marja = marja, DateIjadInvoice = "1403/05/0" + radif + " 10:00:00" });
                unit.InvoiceRepository.Save();
            }
            using (var unit = new UnitOfWork("Default"))
            {
                var invoices = unit.InvoiceRepository;
                invoices.UpdateStatusByReference("R1", 2);
                // The asserts below show the effect: radif 3, which has no reference, becomes 1,
                // while radif 2, which has one, stays at 0.
                invoices.UpdateStatusToFaild();
                invoices.Save();
                // T1 is radif 2's Marja; T2 is only a TaxId, never a Marja.
                Assert.True(invoices.UseInMarjaForEbtali("T1"));
                Assert.False(invoices.UseInMarjaForEbtali("T2"));
                // Only radif 2 matches, though it was made at 10:00 and the argument says 23:00,
                // so the lookup compares the day and not the time.
                Assert.Single(invoices.GetByDateIjad("1403/05/02 23:00:00"));
            }
            using (var unit = new UnitOfWork("Default"))
            {
                var byRadif = unit.InvoiceRepository.GetAll().ToDictionary(i => i.Radif, i => i.Status);
                Assert.Equal(2, byRadif[1]);
                Assert.Equal(0, byRadif[2]);
                Assert.Equal(1, byRadif[3]);
                // Accepted counts status 2 (radif 1) and rejected counts status 1 (radif 3); radif
                // 2 at 0 is in neither.
                Assert.Equal(1, unit.InvoiceRepository.GetCountAccept());
                Assert.Equal(1, unit.InvoiceRepository.GetCountReject());
            }
        }
    }
}
