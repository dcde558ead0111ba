/*
 * Gives read access to Vahed rows through a caller-supplied Entity Framework context: the whole
 * set, a single row by key, or rows found by a name prefix. All of these are returned as deferred
 * queries.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObtaRex.Repository
{
    public class VahedRepository
    {
        DbContextEf _db;
        public VahedRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<VahedModel> GetByFilter(string filtertxt)
        {
            // Matches only at the start of the name, so "Ki" finds "Kilo" but not "Skin".
            return _db.Vahed.Where(v=>v.VahedName.StartsWith(filtertxt));
        }
        public IEnumerable<VahedModel> GetAll()
        {
            return _db.Vahed;
        }
        public VahedModel GetById(int id)
        {
            return _db.Vahed.Find(id);
        }
        
        public void Save()
        {
            _db.SaveChanges();

        }
    }
}
