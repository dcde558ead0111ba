/*
 * Checks the data layer on the files that DatabaseTest makes fresh for each test. It covers four
 * things: extra starts of FirstInitDatabase must not seed twice, the seeded login, a company file
 * made by NewDatabaseContext, and the notification queries. Writes go through one UnitOfWork and
 * are checked through a new one after Save, so the asserts read what reached the file.
 */
using System.Linq;
using ObtaRex.Models;
using Xunit;

namespace ObtaRex.Tests
{
    public class DataLayerTests : DatabaseTest
    {
        [Fact]
        public void FirstStartSeedsBothFilesAndLaterStartsDoNotDoubleThem()
        {
            Assert.Equal(1, Scalar("Maindb", "SELECT COUNT(*) FROM Company WHERE DbName='Default'"));
            Assert.Equal(8, Scalar("Maindb", "SELECT COUNT(*) FROM ApplicationSetting"));
            // These counts are recorded, not fixed, so the test holds whatever the seed puts in
            // the company file; only the eight application settings are pinned.
            long settings = Scalar("Default", "SELECT COUNT(*) FROM Setting");
            long statuses = Scalar("Default", "SELECT COUNT(*) FROM StatusInvoice");
            long columns = Scalar("Default", "SELECT COUNT(*) FROM pragma_table_info('Invoice')");

            // These are two starts on top of the one the fixture already ran; a duplicate row or
            // column from either would change a count below.
            new FirstInitDatabase();
            new FirstInitDatabase();

            Assert.Equal(8, Scalar("Maindb", "SELECT COUNT(*) FROM ApplicationSetting"));
            Assert.Equal(settings, Scalar("Default", "SELECT COUNT(*) FROM Setting"));
            Assert.Equal(statuses, Scalar("Default", "SELECT COUNT(*) FROM StatusInvoice"));
            Assert.Equal(columns, Scalar("Default", "SELECT COUNT(*) FROM pragma_table_info('Invoice')"));
            // The seeded Theme value must still read light after three starts.
            using (var unit = new UnitOfWork("Maindb"))
                Assert.Equal("light", unit.ApplicationSettingRepository.GetByKey("Theme").Value);
        }

        [Fact]
        public void LoginAcceptsTheSeededPasswordOnly()
        {
            using (var unit = new UnitOfWork("Maindb"))
            {
                // The seeded password is 8; any other string, such as 9, must be refused.
                Assert.True(unit.UserRepository.Login("8"));
                Assert.False(unit.UserRepository.Login("9"));
            }
        }

        [Fact]
        public void NewCompanyFileGetsTheCompanySchemaAndLookups()
        {
            // Constructing the context is enough to create the file that DbFile names.
            new NewDatabaseContext("Second");

            Assert.True(System.IO.File.Exists(DbFile("Second")));
            using (var unit = new UnitOfWork("Second"))
            {
                Assert.Equal(0, unit.CustomerRepository.GetCount());
                Assert.NotEmpty(unit.VahedRepository.GetAll());
                // On an empty invoice table this gives 1, the first free row number, not the
                // largest stored one.
                Assert.Equal(1, unit.InvoiceRepository.GetMaxRadif());
            }
        }

        [Fact]
        public void NotificationsAreListedByExpiryAndMarkedRead()
        {
            using (var unit = new UnitOfWork("Maindb"))
            {
                // One notification expires in three days and one expired two days ago, so the new
                // and expired queries must each return exactly one.
                unit.notificationRepository.Insert(new NotificationModel { Title = "new", Created_at = System.DateTime.Now, Expire_at = System.DateTime.Now.AddDays(3), IdSystem = 1 });
                unit.notificationRepository.Insert(new NotificationModel { Title = "old", Created_at = System.DateTime.Now.AddDays(-9), Expire_at = System.DateTime.Now.AddDays(-2), IdSystem = 2 });
                unit.notificationRepository.Save();
            }
            using (var unit = new UnitOfWork("Maindb"))
            {
                Assert.Equal("new", unit.notificationRepository.GetNewNotifications().Single().Title);
                Assert.Equal("old", unit.notificationRepository.GetExpiredNotifications().Single().Title);
                var read = unit.notificationRepository.GetAll().First(n => n.Title == "new");
                // Read is numeric and 1 marks it read; after saving, only the expired one is left
                // unread, so the count is 1.
                read.Read = 1;
                unit.notificationRepository.Update(read);
                unit.notificationRepository.Save();
                Assert.Equal("old", unit.notificationRepository.GetAllUnRead().Single().Title);
                Assert.Equal(1, unit.notificationRepository.GetCountUnRead());
            }
        }
    }
}
