/*
 * Tests licence file loading, the seeded StoreState setting, and a company added and removed
 * together with its file. The last test runs FirstInitDatabase twice more. It shows that a start
 * works with an extra company present, and again after that company's row and file are gone.
 */
using System;
using System.IO;
using System.Linq;
using ObtaRex.Models;
using Xunit;

namespace ObtaRex.Tests
{
    public class LicenseAndCompanyTests : DatabaseTest
    {
        [Fact]
        public void MissingOrMalformedLicenceFileGivesNoLicence()
        {
            string path = Path.Combine(BaseDir, "test_licence.lic");
            // Deleting first makes this the missing-file case even if a previous run left the file
            // behind.
            File.Delete(path);
            Assert.Null(LicenseApplication.LoadLicenseFromFile(path));

            File.WriteAllLines(path, new[] { "0912", "Serial", "1" });
            Assert.Null(LicenseApplication.LoadLicenseFromFile(path));

            // Shown is cleared so that the single-message assert counts only what the next load
            // reports.
            winMessageDialog.Shown.Clear();
            // Seven lines whose fourth is not a date: the load gives null and records exactly one
            // message.
            File.WriteAllLines(path, new[] { "0912", "Serial", "1", "not a date", "2030/01/01", "ID", "AAAA" });
            Assert.Null(LicenseApplication.LoadLicenseFromFile(path));
            Assert.Single(winMessageDialog.Shown);
        }

        [Fact]
        public void SeededStoreStateLeavesTheInvoiceCounterOff()
        {
            using (var unit = new UnitOfWork("Maindb"))
            {
                string storeState = unit.ApplicationSettingRepository.GetByKey("StoreState").Value;
                // In the seeded value, the character at index 10 (the eleventh) must be 0.
                Assert.Equal("0", storeState.Substring(10, 1));
            }
        }

        [Fact]
        public void CompanyAddedWithItsFileThenDeletedWithItLetsTheNextStartRun()
        {
            // The file is made before the row is added, so the start below finds the company with
            // its file in place.
            new NewDatabaseContext("Company2");
            using (var unit = new UnitOfWork("Maindb"))
            {
                unit.CompanyRepository.Insert(new CompanyModel { CompanyName = "دوم", CharName = "د", DbName = "Company2", Status = 1 });
                unit.CompanyRepository.Save();
            }
            using (var unit = new UnitOfWork("Company2"))
                Assert.Equal(0, unit.InvoiceRepository.GetCount());
            new FirstInitDatabase();

            using (var unit = new UnitOfWork("Maindb"))
            {
                var added = unit.CompanyRepository.GetByDbName("Company2");
                unit.CompanyRepository.DeleteById(added.ID);
                unit.CompanyRepository.Save();
                Assert.Equal(new[] { "Default" }, unit.CompanyRepository.GetAll().Select(c => c.DbName));
            }
            // Clearing the pools ensures that no pooled connection holds the company file open
            // while it is deleted.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            File.Delete(DbFile("Company2"));

            // With the row gone, a start must not recreate the deleted company's file.
            new FirstInitDatabase();
            Assert.False(File.Exists(DbFile("Company2")));
        }
    }
}
