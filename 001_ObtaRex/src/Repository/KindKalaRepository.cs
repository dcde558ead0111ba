/*
 * Gives read access to KindKala lookup rows through a caller-supplied Entity Framework context, as
 * a deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class KindKalaRepository
    {
        DbContextEf _db;
        public KindKalaRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<KindKalaModel> GetAll()
        {
            return _db.KindKala;
        }
        public KindKalaModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.KindKala.Find(id);
        }
        
        public void Save()
        {
        }
    }
}
