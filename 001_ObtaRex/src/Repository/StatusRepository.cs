/*
 * Gives read access to Status lookup rows through a caller-supplied Entity Framework context, as a
 * deferred query or a single row by key.
 */
using ObtaRex.Models;
using System.Collections.Generic;

namespace ObtaRex.Repository
{
    public class StatusRepository
    {
        DbContextEf _db;
        public StatusRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<StatusModel> GetAll()
        {
            return _db.Status;
        }
        public StatusModel GetById(int id)
        {
            // Find returns null when no row has this key.
            return _db.Status.Find(id);
        }
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
