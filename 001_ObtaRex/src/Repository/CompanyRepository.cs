/*
 * Provides data access for company records over one shared Entity Framework context. The list
 * methods project rows into CompanyViewModel shapes for paging, filtering, export and printing.
 * Insert, Update and Delete only change tracked entity states, and nothing reaches the database
 * until Save calls SaveChanges, so callers make their change calls and then Save on the same
 * instance. A status argument of -1 turns the status filter off; any other value keeps only rows
 * with that Status.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObtaRex.Repository
{
    public class CompanyRepository
    {
        /// <summary>
        /// The single context behind every query and change; pending Insert, Update and Delete
        /// states collect here until Save, and Dispose releases it for all methods at once.
        /// </summary>
        DbContextEf _db;
        public CompanyRepository(DbContextEf Db)
        {
            _db = Db;
        }

        /// <summary>
        /// Matches the text against CompanyName, IdTax or CodeEghtesadi, then sorts by descending
        /// ID before paging; skip 20 and take 10 return the 21st to 30th newest matches. ToList
        /// runs the query here, so the list is already filled when returned.
        /// </summary>
        public IEnumerable<CompanyViewModel.ForList> GetByFilter(string filtertxt,int skip,int take,int status)
        {
            var result = _db.Company
                .Where(c => (c.CompanyName.Contains(filtertxt) || c.IdTax.Contains(filtertxt) || c.CodeEghtesadi.Contains(filtertxt)) && (status != -1 ? c.Status == status : true))
                .Select(cv => new CompanyViewModel.ForList
                {
                    ID = cv.ID,
                    BgColor = cv.BgColor,
                    CharName = cv.CharName,
                    CodeEghtesadi = cv.CodeEghtesadi,
                    CompanyName = cv.CompanyName,
                    DbName = cv.DbName,
                    IdTax = cv.IdTax,
                    Tell = cv.Tell,
                    Status = cv.Status,
                    StatusName = cv.statusModel.StatusName
                }).OrderByDescending(i => i.ID).Skip(skip).Take(take).ToList();
            return result;
        }

        /// <summary>
        /// Same status rule and paging order as GetByFilter without text matching, but the query is
        /// returned unexecuted and runs against _db only when enumerated, so it must be read before
        /// Dispose.
        /// </summary>
        public IEnumerable<CompanyViewModel.ForList> GetAllForList(int skip,int take,int status)
        {
            return _db.Company
                .Where(c=>(status!=-1? c.Status==status : true))
                .Select(cv => new CompanyViewModel.ForList
                {
                    ID = cv.ID,
                    BgColor = cv.BgColor,
                    CharName = cv.CharName,
                    CodeEghtesadi = cv.CodeEghtesadi,
                    CompanyName = cv.CompanyName,
                    DbName=cv.DbName,
                    IdTax = cv.IdTax,
                    Tell = cv.Tell,
                    Status=cv.Status,
                    StatusName=cv.statusModel.StatusName
                }).OrderByDescending(i=>i.ID).Skip(skip).Take(take);
        }
        /// <summary>
        /// Every company regardless of status, with the fuller ForExportExcel field set including
        /// PvKey, as a deferred query.
        /// </summary>
        public IEnumerable<CompanyViewModel.ForExportExcel> GetAllForExportExcel()
        {
            return _db.Company.Select(c => new CompanyViewModel.ForExportExcel
            {
                ID = c.ID,
                CompanyName =c.CompanyName,
                IdTax=c.IdTax,
                SabtGharardadId=c.SabtGharardadId,
                CodeGomrokEzhar=c.CodeGomrokEzhar,
                CodeEghtesadi=c.CodeEghtesadi,
                PostalCode=c.PostalCode,
                Tell=c.Tell,
                Address=c.Address,
                CodeShobe=c.CodeShobe,
                CodeEghtesadiAzhans=c.CodeEghtesadiAzhans,
                PvKey=c.PvKey,
                Status = c.Status,
                StatusName = c.statusModel.StatusName
            });
        }
        /// <summary>
        /// Looks the company up by DbName and yields null when none matches; if several share the
        /// name, the first row the database returns is used.
        /// </summary>
        public CompanyViewModel.ForExportExcel GetForPrint(string dbname)
        {
            return _db.Company
                .Where(g => g.DbName == dbname)
                .Select(c=> new CompanyViewModel.ForExportExcel
            {
                    ID = c.ID,
                    CompanyName = c.CompanyName,
                    IdTax = c.IdTax,
                    SabtGharardadId = c.SabtGharardadId,
                    CodeGomrokEzhar = c.CodeGomrokEzhar,
                    CodeEghtesadi = c.CodeEghtesadi,
                    PostalCode = c.PostalCode,
                    Tell = c.Tell,
                    Address = c.Address,
                    CodeShobe = c.CodeShobe,
                    CodeEghtesadiAzhans = c.CodeEghtesadiAzhans,
                    PvKey = c.PvKey,
                    Status = c.Status,
                    StatusName = c.statusModel.StatusName
                }).FirstOrDefault();
        }
        public int GetCount()
        {
            return _db.Company.Count();
        }
        public int GetCount(int status)
        {
            // With status -1 the condition is always true, so the result equals GetCount().
            return _db.Company.Count(c => status != -1 ? c.Status == status : true);
        }
        public int GetCountByFilter(string filtertxt, int status)
        {
            // Uses the same predicate as GetByFilter, so the total fits the rows that its paging
            // walks through.
            return _db.Company.Count(c => (c.CompanyName.Contains(filtertxt) || c.IdTax.Contains(filtertxt) || c.CodeEghtesadi.Contains(filtertxt)) && (status != -1 ? c.Status == status : true));
        }

        public bool Delete(CompanyModel com)
        {
            try
            {
                // Only marks the entity for removal; the row is deleted at the next Save, and
                // false comes back if setting the state throws.
                _db.Entry(com).State = System.Data.Entity.EntityState.Deleted;
                return true;
            }
            catch (Exception mex)
            {
                return false;
            }
        }
        public bool DeleteById(int id)
        {
            try
            {
                // Loads through GetById so Delete receives a tracked instance.
                var cu = GetById(id);
                Delete(cu);
                return true;
            }
            catch (Exception mex)
            {
                return false;
            }
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<CompanyModel> GetActiveAll()
        {
            return _db.Company.Where(g => g.Status == 1);
        }
        public CompanyModel GetByDbName(string dbname)
        {
            return _db.Company.Where(g => g.DbName == dbname).FirstOrDefault();
        }
        public IEnumerable<CompanyModel> GetAll()
        {
            return _db.Company;
        }
        public CompanyModel GetById(int id)
        {
            return _db.Company.Find(id);
        }

        public bool Insert(CompanyModel com)
        {
            try
            {
                // Add only tracks the entity as Added; the INSERT runs at Save.
                _db.Company.Add(com);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public void Save()
        {
            _db.SaveChanges();
        }
        public bool Update(CompanyModel com)
        {
            try
            {
                // Another instance with the same ID may already be tracked, for example after
                // GetById; EF refuses two tracked objects with one key, so that instance is
                // detached before com is attached.
                var local = _db.Set<CompanyModel>().Local.FirstOrDefault(c => c.ID == com.ID);
                if (local != null)
                {
                    _db.Entry(local).State = System.Data.Entity.EntityState.Detached;
                }
                // Modified flags every property of com as changed, so all its columns are written
                // at Save.
                _db.Entry(com).State = System.Data.Entity.EntityState.Modified;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
