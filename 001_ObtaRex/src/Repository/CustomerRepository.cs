/*
 * Provides data access for customer records over a shared Entity Framework context, with the same
 * paging, status filter (-1 means any status) and deferred change tracking as the company
 * repository, where changes reach the database only at Save. It adds helpers for assigning the
 * next customer code, checking whether a code or national code exists, listing active customers
 * for invoices, and testing the Invoice set for use of a code. Failures in Insert, Update, Delete
 * and DeleteById open a modal winMessageDialog with the exception message before returning false.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObtaRex.Repository
{
    public class CustomerRepository
    {
        /// <summary>
        /// Shared by all methods; changes from Insert, Update and Delete stay pending here until
        /// Save, and Dispose ends it for every method.
        /// </summary>
        DbContextEf _db;
        public CustomerRepository(DbContextEf Db)
        {
            _db = Db;
        }
        public int GetCount()
        {
            return _db.Customer.Count();
        }
        public int GetCount(int status)
        {
            // Status -1 makes the condition always true, so the count then equals GetCount().
            return _db.Customer.Count(c => status != -1 ? c.Status == status : true);
        }
        public int GetCountByFilter(string filtertxt, int status)
        {
            // ID and Code are numbers compared as text, so a filter such as "12" also matches ID
            // 112 or Code 1203 by their digits; the predicate equals GetByFilter's, so the count
            // fits its pages.
            return _db.Customer.Count(c => (c.CustomerName.Contains(filtertxt) || c.ID.ToString().Contains(filtertxt) || c.CodeEghtesadi.Contains(filtertxt) || c.Code.ToString().Contains(filtertxt)) && (status != -1 ? c.Status == status : true));
        }
        public IEnumerable<CustomerViewModel.ForInvice> GetForInvoice()
        {
            // Only customers with Status 1 are offered, projected to CustomerName, Code, Tell and
            // Address; the query runs when enumerated.
            return _db.Customer.Where(c => c.Status == 1)
                .Select(c => new CustomerViewModel.ForInvice {
                    CustomerName=c.CustomerName,
                    Code=c.Code,
                    Tell=c.Tell,
                    Address=c.Address
                });
        }

        /// <summary>
        /// Sorted by descending ID before Skip and Take, so skip 0 and take 10 give the ten highest
        /// IDs; the query is deferred and must be enumerated before Dispose.
        /// </summary>
        public IEnumerable<CustomerViewModel.ForList> GetAllForList(int skip,int take,int status)
        {
            return _db.Customer
                .Where(c=>(status != -1 ? c.Status == status : true))
                .Select(cv =>
                 new CustomerViewModel.ForList
                {
                    ID = cv.ID,
                    BgColor = cv.BgColor,
                    CharName = cv.CharName,
                    CustomerName = cv.CustomerName,
                    Code=cv.Code,
                    CodeEghtesadi=cv.CodeEghtesadi,
                    CodePosti=cv.CodePosti,
                    Kind=cv.Kind,
                    KindName=cv.kindCustomerModel.KindName,
                    NationalCode=cv.NationalCode,
                    Tell=cv.Tell,
                    Status = cv.Status,
                    StatusName = cv.statusModel.StatusName
                }).OrderByDescending(i=>i.ID).Skip(skip).Take(take);
        }
        /// <summary>
        /// Text matching as in GetCountByFilter; ToList executes the query immediately, unlike
        /// GetAllForList.
        /// </summary>
        public IEnumerable<CustomerViewModel.ForList> GetByFilter(string filtertxt,int skip,int take,int status)
        {
            var result = _db.Customer
                .Where(c => (c.CustomerName.Contains(filtertxt)||c.ID.ToString().Contains(filtertxt)||c.CodeEghtesadi.Contains(filtertxt)||c.Code.ToString().Contains(filtertxt)) && (status != -1 ? c.Status == status : true))
                .Select(cv => new CustomerViewModel.ForList
                {
                    ID = cv.ID,
                    BgColor = cv.BgColor,
                    CharName = cv.CharName,
                    CustomerName = cv.CustomerName,
                    Code = cv.Code,
                    CodeEghtesadi = cv.CodeEghtesadi,
                    CodePosti = cv.CodePosti,
                    Kind = cv.Kind,
                    KindName = cv.kindCustomerModel.KindName,
                    NationalCode = cv.NationalCode,
                    Tell = cv.Tell,
                    Status = cv.Status,
                    StatusName = cv.statusModel.StatusName
                }).OrderByDescending(i => i.ID).Skip(skip).Take(take).ToList();
            return result;
        }
        /// <summary>
        /// All customers of any status with the full export field set, as a deferred query.
        /// </summary>
        public IEnumerable<CustomerViewModel.ForExportExcel> GetAllForExportExcel()
        {
            return _db.Customer
                .Select(cv =>
                 new CustomerViewModel.ForExportExcel
                {
                    ID = cv.ID,
                    Code = cv.Code,
                    CustomerName = cv.CustomerName,
                     Kind = cv.Kind,
                     KindName = cv.kindCustomerModel.KindName,
                     NationalCode = cv.NationalCode,
                     CodeEghtesadi = cv.CodeEghtesadi,
                     CodePosti = cv.CodePosti,
                     Tell = cv.Tell,
                     Address = cv.Address,
                     CodeShobe = cv.CodeShobe,
                     PassportId = cv.PassportId,
                     Status = cv.Status,
                     StatusName = cv.statusModel.StatusName
                });
        }
        /// <summary>
        /// Finds by Code rather than ID and returns null when no customer has it; if several share
        /// a code, the first returned is used.
        /// </summary>
        public CustomerViewModel.ForExportExcel GetForPrint(long code)
        {
            return _db.Customer
                .Where(k=>k.Code==code)
                .Select(cv =>
                 new CustomerViewModel.ForExportExcel
                 {
                     ID = cv.ID,
                     CustomerName = cv.CustomerName,
                     Kind = cv.Kind,
                     KindName = cv.kindCustomerModel.KindName,
                     NationalCode = cv.NationalCode,
                     CodeEghtesadi = cv.CodeEghtesadi,
                     CodePosti = cv.CodePosti,
                     Tell = cv.Tell,
                     Address = cv.Address,
                     CodeShobe = cv.CodeShobe,
                     PassportId = cv.PassportId,
                     Status = cv.Status,
                     StatusName = cv.statusModel.StatusName
                 }).FirstOrDefault();
        }
        public long GetMaxCode()
        {
            // Casting to long? lets Max return null on an empty table instead of throwing.
            var maxcus = _db.Customer.Max(c => (long?)c.Code);
            if (maxcus == null)
                maxcus = 0;
            // Returns one past the highest code: codes 5 and 9 give 10, and no customers give 1.
            return maxcus.Value + 1;
        }
        public bool CheckCode(long code)
        {
            // Any becomes an existence test in the query, so no customer rows are loaded to answer
            // whether the code is taken.
            var result = _db.Customer.Any(c => c.Code == code);
            return result;
        }
        public bool CheckNationalCode(string nationalcode)
        {
            // Exact comparison on NationalCode, telling whether any customer already has that
            // value.
            var result = _db.Customer.Any(c => c.NationalCode == nationalcode);
            return result;
        }
        public bool CheckUseInInvoice(long code)
        {
            // Queries the Invoice set, not Customer: true when any invoice carries this code in
            // CustomerCode.
            var result = _db.Invoice.Any(c => c.CustomerCode == code);
            return result;
        }

        public bool Delete(CustomerModel cus)
        {
            try
            {
                // Only marks for removal; the row is deleted at the next Save.
                _db.Entry(cus).State = System.Data.Entity.EntityState.Deleted;
                return true;
            }
            catch (Exception mex)
            {
                // On failure the user sees a modal error dialog with the exception message, and
                // false is returned.
                winMessageDialog mes = new winMessageDialog(false, "خطا", "عملیات با خطا مواجه شد" + Environment.NewLine + mex.Message,"error");
                mes.ShowDialog();
                return false;
            }
        }

        public bool DeleteById(long id)
        {
            try
            {
                // Find looks among tracked entities before querying the database, so Delete gets
                // the tracked instance.
                var cu = GetById(id);
                Delete(cu);
                return true;
            }
            catch (Exception mex)
            {
                winMessageDialog mes = new winMessageDialog(false, "خطا", "عملیات با خطا مواجه شد" + Environment.NewLine + mex.Message,"error");
                mes.ShowDialog();
                return false;
            }
        }
        public void Dispose()
        {
            _db.Dispose();
        }
        public IEnumerable<CustomerModel> GetActiveAll()
        {
            return _db.Customer.Where(g => g.Status == 1);
        }
        public IEnumerable<CustomerModel> GetAll()
        {
            return _db.Customer;
        }
        /// <summary>
        /// Same query as GetActiveAll: customers whose Status is 1.
        /// </summary>
        public IEnumerable<CustomerModel> GetAllActive()
        {
            return _db.Customer.Where(c => c.Status == 1);
        }
        public CustomerModel GetById(long id)
        {
            return _db.Customer.Find(id);
        }
        /// <summary>
        /// Exact name match; with duplicate names the first row the database returns is used, and
        /// null comes back when none matches.
        /// </summary>
        public CustomerModel GetByName(string name)
        {
            return _db.Customer.Where(c => c.CustomerName == name).FirstOrDefault();
        }
        public CustomerModel GetByCode(long code)
        {
            return _db.Customer.Where(k => k.Code == code).FirstOrDefault();
        }

        public bool Insert(CustomerModel cus)
        {
            try
            {
                // Add only tracks the entity as Added; the INSERT runs at Save.
                _db.Customer.Add(cus);
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog mes = new winMessageDialog(false, "خطا", "عملیات با خطا مواجه شد" + Environment.NewLine + ex.Message,"error");
                mes.ShowDialog();
                return false;
            }
        }

        public void Save()
        {
            _db.SaveChanges();
        }
        public bool Update(CustomerModel cus)
        {
            try
            {
                // Detaching any tracked instance with the same ID, such as one loaded by GetById,
                // avoids EF's error for two objects sharing one key when cus is attached.
                var local = _db.Set<CustomerModel>().Local.FirstOrDefault(c => c.ID == cus.ID);
                if (local != null)
                {
                    _db.Entry(local).State = System.Data.Entity.EntityState.Detached;
                }
                // Modified flags every column of cus for update at Save, so every field it holds
                // is written.
                _db.Entry(cus).State = System.Data.Entity.EntityState.Modified;
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog mes = new winMessageDialog(false, "خطا", "عملیات با خطا مواجه شد"+Environment.NewLine+ex.Message,"error");
                mes.ShowDialog();
                return false;
            }
        }
    }
}
