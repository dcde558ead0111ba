/*
 * Sets up an Entity Framework context over a SQLite file chosen by name. The constructor hands the
 * base class a connection built by the static helper, and each DbSet property maps one model type
 * to its table for queries and saves.
 */
using System.Data.Entity;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;
using ObtaRex.Models;
using System;

namespace ObtaRex
{
    public class DbContextEf : DbContext
    {
        /// <summary>
        /// Passing true lets the context own the connection, so disposing the context also disposes
        /// the connection.
        /// </summary>
        public DbContextEf(string databaseName) : base(CreateConnection(databaseName), true)
        {
        }

        /// <summary>
        /// Entity Framework fills these DbSet properties when the context is constructed.
        /// </summary>
        public DbSet<CompanyModel> Company { get; set; }
        public DbSet<UserModel> User { get; set; }

        public DbSet<VahedModel> Vahed { get; set; }

        public DbSet<KalaModel> Kala { get; set; }

        public DbSet<CustomerModel> Customer { get; set; }

        public DbSet<KindKalaModel> KindKala { get; set; }

        public DbSet<StatusModel> Status { get; set; }

        public DbSet<KindCustomerModel> KindCustomer { get; set; }

        public DbSet<KindInvoiceModel> KindInvoice { get; set; }

        public DbSet<OlgooInvoiceModel> OlgooInvoice { get; set; }

        public DbSet<MozooInvoiceModel> MozooInvoice { get; set; }

        public DbSet<KindTasvieInvoiceModel> KindTasvieInvoice { get; set; }

        public DbSet<KindParvazInvoiceModel> KindParvazInvoice { get; set; }

        public DbSet<KindPardakhtModel> KindPardakht { get; set; }

        public DbSet<InvoiceModel> Invoice { get; set; }

        public DbSet<InvoiceDetailModel> InvoiceDetail { get; set; }

        public DbSet<InvoicePayModel> InvoicePay { get; set; }

        public DbSet<StatusInvoiceModel> StatusInvoice { get; set; }

        public DbSet<ApplicationSettingModel> ApplicationSetting { get; set; }

        public DbSet<SettingModel> Setting { get; set; }

        public DbSet<NotificationModel> Notification { get; set; }

        /// <summary>
        /// This must be static because it runs inside the base constructor call, before the
        /// instance exists. For databaseName "Shop" the path becomes the application base directory
        /// plus Databases\Shop.sqlite3, whatever the current working directory is.
        /// </summary>
        private static DbConnection CreateConnection(string databaseName)
        {
            // ساخت مسیر کامل و مطمئن فایل دیتابیس
            string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases\\" + databaseName + ".sqlite3");

            // بازگشت کانکشن SQLite با مسیر مطلق
            return new SQLiteConnection($"Data Source={dbPath}");
        }
    }
}
