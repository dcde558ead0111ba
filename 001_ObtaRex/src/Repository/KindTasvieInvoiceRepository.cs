/*
 * Gives read access to KindTasvieInvoice lookup rows through a caller-supplied Entity Framework
 * context, as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindTasvieInvoiceRepository
    {
        DbContextEf _db;
        public KindTasvieInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindTasvieInvoiceModel> GetAll()
        {
            return _db.KindTasvieInvoice;
        }
        public KindTasvieInvoiceModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.KindTasvieInvoice.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
