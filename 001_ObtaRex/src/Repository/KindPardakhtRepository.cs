/*
 * Gives read access to KindPardakht lookup rows through a caller-supplied Entity Framework
 * context, as a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindPardakhtRepository
    {
        DbContextEf _db;
        public KindPardakhtRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindPardakhtModel> GetAll()
        {
            return _db.KindPardakht;
        }
        public KindPardakhtModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.KindPardakht.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
