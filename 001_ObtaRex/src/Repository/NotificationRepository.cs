/*
 * Reads, counts and changes Notification rows through an Entity Framework context supplied by the
 * caller. The list methods project rows into NotificationViewModel.ForList as deferred queries,
 * choosing rows by their Read value or by comparing Expire_at with the current time. Insert,
 * Update and Delete only set tracking state; Save commits it with SaveChanges. Dispose disposes
 * the shared context.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ObtaRex.Repository
{
    public class NotificationRepository
    {
        /// <summary>
        /// Context passed to the constructor and shared by every method here.
        /// </summary>
        DbContextEf _db;
        public NotificationRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public int GetCountAll()
        {
            return _db.Notification.Count();
        }
        public int GetCountUnRead()
        {
            // Counts rows whose Read is 0, the same test GetAllUnRead applies, so this count
            // matches the length of that list.
            return _db.Notification.Where(g=>g.Read == 0).Count();
        }
        public bool Delete(NotificationModel notif)
        {
            try
            {
                // Only marks the entity as Deleted; the row is removed on the next Save.
                _db.Entry(notif).State = EntityState.Deleted;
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
                var notif = GetById(id);
                Delete(notif);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public void Dispose()
        {
            // Disposes the context that was passed in, so no other holder of that context can use
            // it afterwards.
            _db.Dispose();
        }
        public IEnumerable<NotificationViewModel.ForList> GetAllUnRead()
        {
            // Rows with Read equal to 0; the dates are turned into strings inside the projection.
            return _db.Notification
                .Where(g=>g.Read == 0)
                .Select(n=>new NotificationViewModel.ForList()
                {
                    ID = n.ID,
                    Title = n.Title,
                    Description = n.Description,
                    Created_at = n.Created_at.ToString(),
                    Expire_at = n.Expire_at.ToString(),
                    IdSystem = n.IdSystem,
                    Read = n.Read,
                });
        }
        public IEnumerable<NotificationViewModel.ForList> GetNewNotifications()
        {
            // Keeps rows expiring at or after the current time. A row expiring exactly now counts
            // here, and GetExpiredNotifications uses the strict opposite test, so at any moment
            // each row falls in only one of the two lists.
            return _db.Notification
                .Where(g => g.Expire_at >= DateTime.Now)
                .Select(n => new NotificationViewModel.ForList()
                {
                    ID = n.ID,
                    Title = n.Title,
                    Description = n.Description,
                    Created_at = n.Created_at.ToString(),
                    Expire_at = n.Expire_at.ToString(),
                    IdSystem = n.IdSystem,
                    Read = n.Read,
                });
        }
        public IEnumerable<NotificationViewModel.ForList> GetExpiredNotifications()
        {
            // Keeps rows whose Expire_at is strictly before the current time.
            return _db.Notification
                .Where(g => g.Expire_at < DateTime.Now)
                .Select(n => new NotificationViewModel.ForList()
                {
                    ID = n.ID,
                    Title = n.Title,
                    Description = n.Description,
                    Created_at = n.Created_at.ToString(),
                    Expire_at = n.Expire_at.ToString(),
                    IdSystem = n.IdSystem,
                    Read = n.Read,
                });
        }
        public bool CheckByIdSystem(int idSys)
        {
            // True when any row already carries this IdSystem value, so a caller can test for it
            // before calling Insert.
            return _db.Notification.Any(g => g.IdSystem == idSys);
        }
        public IEnumerable<NotificationModel> GetAll()
        {
            return _db.Notification;
        }
        public NotificationModel GetById(int id)
        {
            return _db.Notification.Find(id);
        }
        public bool Insert(NotificationModel notif)
        {
            try
            {
                // Add only marks the entity as Added; Save writes it.
                _db.Notification.Add(notif);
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
        public bool Update(NotificationModel notif)
        {
            try
            {
                // The context cannot track two instances with one key. A tracked copy with this ID
                // is therefore detached before the given instance is attached as Modified, and
                // Save then writes all of its columns.
                var local = _db.Set<NotificationModel>().Local.FirstOrDefault(c => c.ID == notif.ID);
                if (local != null)
                    _db.Entry(local).State = EntityState.Detached;
                _db.Entry(notif).State = EntityState.Modified;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
