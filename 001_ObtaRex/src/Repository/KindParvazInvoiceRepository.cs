/*
 * Gives read access to KindParvazInvoice lookup rows through a caller-supplied Entity Framework
 * context, as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindParvazInvoiceRepository
    {
        DbContextEf _db;
        public KindParvazInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindParvazInvoiceModel> GetAll()
        {
            return _db.KindParvazInvoice;
        }
        public KindParvazInvoiceModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.KindParvazInvoice.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
