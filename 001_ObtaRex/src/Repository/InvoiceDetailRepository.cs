/*
 * Reads and changes invoice line rows through an Entity Framework context that the caller
 * supplies. GetByIDInvoice joins each line to its goods row to build view models. Insert, Update
 * and the Delete methods only set entity states, so nothing reaches the database until Save calls
 * SaveChanges, and they turn any exception into false.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ObtaRex.ViewModels;
namespace ObtaRex.Repository
{
    public class InvoiceDetailRepository
    {
        /// <summary>
        /// Supplied by the constructor. Dispose disposes it, and Save commits every pending change
        /// in it, including changes made by other code that shares the same instance.
        /// </summary>
        private DbContextEf _db;
        public InvoiceDetailRepository(DbContextEf Db)
        {
            _db = Db;

        }
        public List<InvoiceDetailViewModel> GetByIDInvoice(int idinvoice)
        {
            // This is an inner join on IDKala equal to Kala.Code, so a line whose goods code has
            // no Kala row is left out. Amounts come from the line, while the name, tax id, rates,
            // unit name and barcode come from the Kala row. The IDInvoice filter and the Radif
            // sort still run in the database query.
            return _db.InvoiceDetail.Join(_db.Kala,
                inde=>inde.IDKala,kala=>kala.Code,
                (inde,kala)=>new InvoiceDetailViewModel()
                {
                    ID=inde.ID,
                    IDInvoice=inde.IDInvoice,
                    Radif=inde.Radif,
                    IDKala=inde.IDKala,
                    KalaName=kala.KalaName,
                    KalaIdTax=kala.TaxId,
                    Vahed=kala.vahedModel.VahedName,
                    VahedId=kala.Vahed,
                    Tedad=inde.Tedad,
                    VaznKhales=inde.VaznKhales,
                    Mablagh=inde.Mablagh,
                    MizanArz=inde.MizanArz,
                    NoeArz=inde.NoeArz,
                    NerkhArzBaRial=inde.NerkhArzBaRial,
                    ArzeshArzi=inde.ArzeshArzi,
                    ArzeshRiali=inde.ArzeshRiali,
                    MabGhablTakhfif=inde.MabGhablTakhfif,
                    MabTakhfif=inde.MabTakhfif,
                    MabBaadTakhfif=inde.MabBaadTakhfif,
                    NerkhMaliat=kala.NerkhArzesh,
                    MabMaliat=inde.MabMaliat,

                    MozooSaierMaliat=kala.MozooSaierMaliat,
                    NerkhSaierMaliat=kala.NerkhSaierMaliat,
                    MabSaierMaliat=inde.MabSaierMaliat,
                    MozooSaierVojooh=kala.MozooVojooh,
                    NerkhSaierVojooh=kala.NerkhVojooh,
                    MabSaierVojooh=inde.MabSaierVojooh,
                    OjratSakht=inde.OjratSakht,
                    SoodForooshande=inde.SoodForooshande,
                    HagholAmal=inde.HagholAmal,
                    SumOjrat=inde.SumOjrat,
                    Naghd=inde.Naghd,
                    SumMaliatAzPardakht=inde.SumMaliatAzPardakht,
                    HagholAmalId=inde.HagholAmalId,
                    SumMablagh=inde.SumMablagh,
                    DiffBuySellArz=inde.DiffBuySellArz,
                    AyarTala=inde.AyarTala,
                    Barcode=kala.Barcode,
                    MakhazMaliatArz=inde.MakhazMaliatArz,
                    NerkhMaliatSoodOjrat=inde.NerkhMaliatSoodOjrat
                }).Where(indet=>indet.IDInvoice==idinvoice).OrderBy(i=>i.Radif).ToList();
        }

        public int GetCount()
        {
            return _db.InvoiceDetail.Count();
        }

        public bool Delete(InvoiceDetailModel invdet)
        {
            try
            {
                // Only marks the entity as Deleted, attaching it first if it is untracked. The row
                // is removed when Save runs.
                _db.Entry(invdet).State = EntityState.Deleted;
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
                // Find returns null when no row has this ID.
                var invdet = GetById(id);
                Delete(invdet);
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
                // ToList finishes the query before any entity state changes. An invoice with no
                // lines skips the loop and still returns true.
                foreach (var item in _db.InvoiceDetail.Where(d => d.IDInvoice == idinvoice).ToList())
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

        public IEnumerable<InvoiceDetailModel> GetAll()
        {
            // Returns the set itself, so each enumeration queries the table again, and any further
            // LINQ on this result runs in memory.
            return _db.InvoiceDetail;
        }

        public InvoiceDetailModel GetById(int id)
        {
            // Find checks entities the context already tracks before it queries the database.
            return _db.InvoiceDetail.Find(id);
        }

        public int GetMaxCode()
        {
            // Casting to int? makes Max yield null on an empty table instead of throwing. For
            // example, IDs 3, 5 and 9 give 10, and an empty table gives 1.
            var max = _db.InvoiceDetail.Max(c => (int?)c.ID);
            if (max == null)
                max = 0;
            return (int)max + 1;
        }

        public bool Insert(InvoiceDetailModel invdet)
        {
            try
            {
                // Add only marks the entity as Added; the row is written on Save.
                _db.InvoiceDetail.Add(invdet);
                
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

        public bool Update(InvoiceDetailModel invdet)
        {
            try
            {
                // Attaching invdet while the context tracks another instance with the same ID
                // would fail on the duplicate key, so that instance is detached first.
                var exitingrecord = _db.Set<InvoiceDetailModel>().Local.FirstOrDefault(c => c.ID == invdet.ID);
                if (exitingrecord != null) _db.Entry(exitingrecord).State = EntityState.Detached;

                // Modified marks every property as changed, so Save updates all columns from
                // invdet.
                _db.Entry(invdet).State = EntityState.Modified;
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
    }
}
