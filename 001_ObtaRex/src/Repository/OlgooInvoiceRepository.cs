/*
 * Reads OlgooInvoice records through the injected DbContextEf, returning all, those of one IDKind,
 * or one by key, and saves tracked changes.
 */
using ObtaRex.Models;
using System.Collections.Generic;
using System.Linq;

namespace ObtaRex.Repository
{
    public class OlgooInvoiceRepository
    {
        DbContextEf _db;
        public OlgooInvoiceRepository(DbContextEf Db)
        {
            _db = Db;
        }
        /// <summary>
        /// Disposes the injected context, so no caller may use it afterwards.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<OlgooInvoiceModel> GetAll()
        {
            return  _db.OlgooInvoice;
        }
        public IEnumerable<OlgooInvoiceModel> GetByKind(int kind)
        {
            // The filter runs only when the result is enumerated, so enumerate before Dispose.
            return _db.OlgooInvoice.Where(o => o.IDKind == kind);
        }
        public OlgooInvoiceModel GetById(int id)
        {
            // Find returns null when no record has this key.
            return _db.OlgooInvoice.Find(id);
        }
        public void Save()
        {
            // Persists edits made to entities this context returned.
            _db.SaveChanges();

        }
    }
}
