/*
 * Gives read access to KindCustomer lookup rows through a caller-supplied Entity Framework
 * context, either the whole set as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindCustomerRepository
    {
        DbContextEf _db;
        public KindCustomerRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindCustomerModel> GetAll()
        {
            return _db.KindCustomer;
        }
        public KindCustomerModel GetById(int id)
        {
            // Find checks entities already tracked before querying; it returns null when no row
            // has this key.
            return _db.KindCustomer.Find(id);
        }
        
        public void Save()
        {
        }
    }
}
