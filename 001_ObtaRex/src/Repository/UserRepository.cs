/*
 * Reads and changes User rows through an Entity Framework context supplied by the caller, and
 * answers login checks against the stored Password column. Insert, Update and Delete only change
 * tracking state; Save commits them with SaveChanges. Dispose disposes the shared context.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ObtaRex.Repository
{
    public class UserRepository
    {
        DbContextEf _db;
        public UserRepository(DbContextEf Db)
        {
            _db = Db;
        }

        public bool Login(string pass)
        {
            // True when any user row's Password equals the argument exactly; no user name is
            // involved, so a match on any row is enough.
            if (_db.User.Any(u => u.Password == pass))
                return true;
            return false;
        }
        public int GetCount()
        {
            return _db.User.Count();
        }
        public bool Delete(UserModel user)
        {
            try
            {
                // Only marks the entity as Deleted; the row is removed on the next Save.
                _db.Entry(user).State = EntityState.Deleted;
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
                var user = GetById(id);
                Delete(user);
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
        public IEnumerable<UserModel> GetAll()
        {
            return _db.User;
        }

        public UserModel GetById(int id)
        {
            return _db.User.Find(id);
        }
        public bool Insert(UserModel user)
        {
            try
            {
                // Add only marks the entity as Added; Save writes it.
                _db.User.Add(user);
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
        public bool Update(UserModel user)
        {
            try
            {
                // A tracked copy with the same ID would clash with attaching the given instance,
                // so it is detached first. The given instance is then marked Modified, and Save
                // writes all of its columns.
                var local = _db.Set<UserModel>().Local.FirstOrDefault(u => u.ID == user.ID);
                if (local != null)
                    _db.Entry(local).State = EntityState.Detached;
                _db.Entry(user).State = EntityState.Modified;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
