/*
 * Gives read access to KindInvoice lookup rows through a caller-supplied Entity Framework context,
 * as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindInvoiceRepository
    {
        DbContextEf _db;
        public KindInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindInvoiceModel> GetAll()
        {
            return _db.KindInvoice;
        }
        public KindInvoiceModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.KindInvoice.Find(id);
        }
        
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
