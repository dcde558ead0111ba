/*
 * Gives read access to MozooInvoice lookup rows through a caller-supplied Entity Framework
 * context, as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class MozooInvoiceRepository
    {
        DbContextEf _db;
        public MozooInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<MozooInvoiceModel> GetAll()
        {
            return _db.MozooInvoice;
        }
        public MozooInvoiceModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.MozooInvoice.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
