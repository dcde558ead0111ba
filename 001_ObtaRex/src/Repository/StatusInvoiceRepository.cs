/*
 * Gives read access to StatusInvoice lookup rows through a caller-supplied Entity Framework
 * context, as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class StatusInvoiceRepository
    {
        DbContextEf _db;
        public StatusInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<StatusInvoiceModel> GetAll()
        {
            return _db.StatusInvoice;
        }
        public StatusInvoiceModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.StatusInvoice.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
