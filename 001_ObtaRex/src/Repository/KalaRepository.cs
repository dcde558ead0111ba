/*
 * Reads and writes Kala rows through an Entity Framework context supplied by the caller, mostly as
 * deferred queries that run only when enumerated. Insert, Update and Delete only change the
 * tracking state on that context, and nothing reaches the database until Save calls SaveChanges,
 * so callers make those calls first and then call Save. The paged list methods and the count
 * methods use the same text and status rules so that a page and its total agree. Dispose disposes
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
    public class KalaRepository
    {
        /// <summary>
        /// Context passed to the constructor; every method queries or tracks entities through it.
        /// </summary>
        DbContextEf _db;
        public KalaRepository(DbContextEf Db)
        {
            _db = Db;
        }

        public long GetMaxCode()
        {
            // The cast to long? makes Max return null on an empty table instead of throwing. Codes
            // 5 and 9 give 10, and an empty table gives 1.
            var Maxcode = _db.Kala.Max(c=>(long?)c.Code);
            if(!Maxcode.HasValue)
            {
                Maxcode = 0;
            }
            return Maxcode.Value + 1;
        }
        public bool CheckCode(long code)
        {
            return _db.Kala.Any(c => c.Code == code);
        }
        public bool CheckUseInInvoice(long code)
        {
            // True when any invoice line has IDKala equal to the argument.
            return _db.InvoiceDetail.Any(c => c.IDKala == code);
        }
        public IEnumerable<KalaModel> GetByFilter(string filtertxt)
        {
            // Keeps only Status 1 rows matched by name or by the text of the code. ToList runs the
            // query at once, unlike the other list methods, which stay deferred.
            return _db.Kala.Where(k=>(k.KalaName.Contains(filtertxt) || k.Code.ToString().Contains(filtertxt)) && k.Status == 1).ToList();
        }
        public IEnumerable<KalaViewModel.ForList> GetByFilterForList(string filtertxt,int skip,int take,int status)
        {
            // Matches the text against the name, code, tax id, ID or barcode. A status of -1 turns
            // the status test off, and any other value keeps only that status. OrderByDescending
            // must come before Skip and puts the highest IDs first, so skip 20 and take 10 yield
            // the 21st to 30th matches.
            return _db.Kala.Where(k => (k.KalaName.Contains(filtertxt) || k.Code.ToString().Contains(filtertxt) || k.TaxId.Contains(filtertxt) || k.ID.ToString().Contains(filtertxt) || k.Barcode.Contains(filtertxt)) 
            && (status != -1 ? k.Status == status : true))
                .Select(k => new KalaViewModel.ForList()
                {
                    BgColor = k.BgColor,
                    CharName = k.CharName,
                    ID = k.ID,
                    Code = k.Code,
                    KalaName = k.KalaName,
                    Status = k.Status,
                    TaxId = k.TaxId,
                    NerkhArzesh = k.NerkhArzesh,
                    StatusName = k.statusModel.StatusName,
                    VahedName = k.vahedModel.VahedName,

                }).OrderByDescending(k=>k.ID).Skip(skip).Take(take);
        }
        public IEnumerable<KalaViewModel.ForList> GetAllForList(int skip,int take,int status)
        {
            // Uses the same projection and paging as GetByFilterForList but without the text
            // match; GetCount(status) gives its total.
            return _db.Kala.Where(k => status != -1 ? k.Status == status : true)
                .Select(k => new KalaViewModel.ForList()
                {
                    BgColor = k.BgColor,
                    CharName = k.CharName,
                    ID = k.ID,
                    Code = k.Code,
                    KalaName = k.KalaName,
                    Status = k.Status,
                    TaxId = k.TaxId,
                    NerkhArzesh = k.NerkhArzesh,
                    StatusName = k.statusModel.StatusName,
                    VahedName = k.vahedModel.VahedName,

                }).OrderByDescending(k => k.ID).Skip(skip).Take(take);
        }
        public IEnumerable<KalaViewModel.ForInvice> GetAllForInvoiceDetail()
        {
            // Only Status 1 rows, with the unit name read through vahedModel.
            return _db.Kala.Where(k=>k.Status == 1)
                .Select(k=>new KalaViewModel.ForInvice()
                {
                    KalaName = k.KalaName,
                    Code = k.Code,
                    TaxId = k.TaxId,
                    Vahed = k.vahedModel.VahedName

                });
        }
        public int GetCount()
        {
            return _db.Kala.Count();
        }
        public int GetCount(int status)
        {
            // A status of -1 counts every row, matching the rule in GetAllForList.
            return _db.Kala.Count(k => status != -1 ? k.Status == status : true);
        }
        public int GetCountByFilter(string filtertxt, int status)
        {
            // The predicate must stay identical to the one in GetByFilterForList, or the total
            // will not match the pages that method returns.
            return _db.Kala.Count(k => (k.KalaName.Contains(filtertxt) || k.Code.ToString().Contains(filtertxt) || k.TaxId.Contains(filtertxt) || k.ID.ToString().Contains(filtertxt) || k.Barcode.Contains(filtertxt))
            && (status != -1 ? k.Status == status : true));
        }
        public bool Delete(KalaModel kala)
        {
            try
            {
                // Only marks the entity as Deleted; the row is removed on the next Save.
                _db.Entry(kala).State = EntityState.Deleted;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool DeleteById(long id)
        {
            try
            {
                // Find looks among the entities the context already tracks before it queries the
                // database.
                var kala = GetById(id);
                Delete(kala);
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
        public IEnumerable<KalaViewModel.ForExportExcel> GetAllForExportExcel()
        {
            // Returns every row regardless of status, unordered, with kind, unit and status names
            // taken through navigation properties.
            return _db.Kala
                .Select(k => new KalaViewModel.ForExportExcel()
                {
                    ID = k.ID,
                    Code = k.Code,
                    TaxId = k.TaxId,
                    KalaName = k.KalaName,
                    Kind = k.Kind,
                    KindName = k.kindkalaModel.KindName,
                    Vahed = k.Vahed,
                    VahedName = k.vahedModel.VahedName,
                    NerkhArzesh = k.NerkhArzesh,
                    NerkhVojooh = k.NerkhVojooh,
                    MozooVojooh = k.MozooVojooh,
                    MozooSaierMaliat = k.MozooSaierMaliat,
                    NerkhSaierMaliat = k.NerkhSaierMaliat,
                    Status = k.Status,
                    StatusName = k.statusModel.StatusName,
                    Barcode = k.Barcode
                });

        }
        public IEnumerable<KalaModel> GetAll()
        {
            // Returns the set itself, so each enumeration runs a fresh query.
            return _db.Kala;
        }
        public IEnumerable<KalaModel> GetAllActive()
        {
            return _db.Kala.Where(k => k.Status == 1);
        }
        public KalaModel GetById(long id)
        {
            return _db.Kala.Find(id);
        }
        public KalaModel GetByCode(long code)
        {
            // Returns the first row with this code, or null when there is none.
            return _db.Kala.Where(k => k.Code == code).FirstOrDefault();
        }
        public KalaModel GetByName(string name)
        {
            return _db.Kala.Where(k => k.KalaName == name).FirstOrDefault();
        }
        public bool Insert(KalaModel kala)
        {
            try
            {
                // Add only marks the entity as Added; Save writes it.
                _db.Kala.Add(kala);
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
        public bool Update(KalaModel kala)
        {
            try
            {
                // The context cannot track two instances with the same key. A tracked copy with
                // this ID is therefore detached before the given instance is attached as Modified,
                // and Save then writes all of its columns.
                var local = _db.Set<KalaModel>().Local.FirstOrDefault(k => k.ID == kala.ID);
                if (local != null)
                    _db.Entry(local).State = EntityState.Detached;
                _db.Entry(kala).State = EntityState.Modified;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
