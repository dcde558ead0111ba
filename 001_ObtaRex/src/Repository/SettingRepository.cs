/*
 * Reads and changes Setting rows through an Entity Framework context supplied by the caller,
 * looking them up by numeric ID or by their Key string. Insert, Update and Delete only change
 * tracking state; Save commits them with SaveChanges. Dispose disposes the shared context.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ObtaRex.Repository
{
    public class SettingRepository
    {


        DbContextEf _db;

        public SettingRepository(DbContextEf Db)
        {
            _db = Db;
        }


        public bool Delete(SettingModel app)
        {
            try
            {
                // Only marks the entity as Deleted; the row is removed on the next Save.
                _db.Entry(app).State = EntityState.Deleted;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool DeleteById(int id)
        {
            try
            {
                // Find looks among the entities the context already tracks before it queries the
                // database.
                var app = GetById(id);
                Delete(app);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<SettingModel> GetAll()
        {
            return _db.Setting;
        }

        public SettingModel GetById(int id)
        {
            return _db.Setting.Find(id);
        }
        public SettingModel GetByKey(string key)
        {
            // Returns the first row whose Key equals the argument exactly, or null when there is
            // none.
            return _db.Setting.Where(a => a.Key == key).FirstOrDefault();
        }
        public bool Insert(SettingModel app)
        {
            try
            {
                // Add only marks the entity as Added; Save writes it.
                _db.Setting.Add(app);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public void Save()
        {
            _db.SaveChanges();
        }
        public bool Update(SettingModel app)
        {
            try
            {
                // A tracked copy with the same ID would clash with attaching the given instance,
                // so it is detached first. The given instance is then marked Modified, and Save
                // writes all of its columns.
                var local = _db.Set<SettingModel>().Local.FirstOrDefault(c => c.ID == app.ID);
                if (local != null)
                    _db.Entry(local).State = EntityState.Detached;
                _db.Entry(app).State = EntityState.Modified;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
