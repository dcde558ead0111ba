/*
 * Reads and changes payment rows of an invoice through an Entity Framework context that the caller
 * supplies, in the same way as the invoice line repository. GetByIDInvoice filters by invoice and
 * projects each payment together with its payment kind name. Insert, Update and the Delete methods
 * only set entity states, which Save commits, and they turn any exception into false.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ObtaRex.ViewModels;
namespace ObtaRex.Repository
{
    public class InvoicePayRepository
    {
        private DbContextEf _db;
        public InvoicePayRepository(DbContextEf Db)
        {
            _db = Db;

        }
        public List<InvoicePayViewModel> GetByIDInvoice(int invoiceid)
        {
            // Filters before projecting, and reads KindPardakhtName through the kindPardakhtModel
            // navigation inside the same query. There is no OrderBy, so the database decides the
            // row order.
            return _db.InvoicePay.Where(ip => ip.IDInvoice == invoiceid)
                .Select(ip => new InvoicePayViewModel()
                {
                    ID = ip.ID,
                    Radif = ip.Radif,
                    NumSwich = ip.NumSwich,
                    NumPazirande = ip.NumPazirande,
                    NumPayane = ip.NumPayane,
                    KindPardakht = ip.KindPardakht,
                    KindPardakhtName = ip.kindPardakhtModel.KindName,
                    NumPeygiri = ip.NumPeygiri,
                    NumKart = ip.NumKart,
                    NationalCode = ip.NationalCode,
                    DatePay = ip.DatePay,
                    SumPay = ip.SumPay
                }).ToList();
        }

        public int GetCount()
        {
            return _db.InvoicePay.Count();
        }

        public bool Delete(InvoicePayModel invpay)
        {
            try
            {
                // Only sets the state; the row is deleted when Save runs.
                _db.Entry(invpay).State = EntityState.Deleted;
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
                var invpay = GetById(id);
                Delete(invpay);
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
        public bool DeleteByIdInvoice(int idinvoice)
        {
            try
            {
                // ToList completes the query before any state changes. An invoice with no payments
                // marks nothing and returns true.
                foreach (var item in _db.InvoicePay.Where(d => d.IDInvoice == idinvoice).ToList())
                {
                    Delete(item);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        public void Dispose()
        {
            _db.Dispose();
        }

        public IEnumerable<InvoicePayModel> GetAll()
        {
            // Returns the set itself, so each enumeration reads the whole table again.
            return _db.InvoicePay;
        }

        public InvoicePayModel GetById(int id)
        {
            // Returns null when no row has this ID, and checks tracked entities before it queries
            // the database.
            return _db.InvoicePay.Find(id);
        }

        public bool Insert(InvoicePayModel invpay)
        {
            try
            {
                _db.InvoicePay.Add(invpay);
                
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

        public bool Update(InvoicePayModel invpay)
        {
            try
            {
                // Detaches any tracked instance with the same ID so that attaching invpay as
                // Modified does not hit a duplicate key. Save then updates all of its columns.
                var exitingrecord = _db.Set<InvoicePayModel>().Local.FirstOrDefault(c => c.ID == invpay.ID);
                if (exitingrecord != null) _db.Entry(exitingrecord).State = EntityState.Detached;

                _db.Entry(invpay).State = EntityState.Modified;
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
    }
}
