/*
 * Gives callers one database context and a set of repositories that all share it, so work done
 * through different repositories goes through the same context. Each repository is created on
 * first access through its property and then reused for the life of the unit. Dispose disposes
 * only the shared context.
 */
using System;
using ObtaRex.Entity;
using ObtaRex.Repository;

namespace ObtaRex
{
    public class UnitOfWork : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every repository below receives this
        /// same instance.
        /// </summary>
        private DbContextEf _db;
        /// <summary>
        /// The constructor does not set any repository field; each one stays null until its
        /// property is first read.
        /// </summary>
        private KalaRepository _kalaRepository;
        private CompanyRepository _companyRepository;
        private CustomerRepository _customerRepository;
        private UserRepository _userRepository;
        private VahedRepository _vahedRepository;
        private KindKalaRepository _kindKalaRepository;
        private StatusRepository _statusRepository;
        private KindCustomerRepository _kindCustomerRepository;
        private KindInvoiceRepository _kindInvoiceRepository;
        private OlgooInvoiceRepository _OlgooInvoiceRepository;
        private MozooInvoiceRepository _mozooInvoiceRepository;
        private KindTasvieInvoiceRepository _kindTasvieInvoiceRepository;
        private KindParvazInvoiceRepository _kindParvazInvoiceRepository;
        private KindPardakhtRepository _kindPardakhtRepository;
        private InvoiceRepository _invoiceRepository;
        private InvoiceDetailRepository _invoiceDetailRepository;
        private InvoicePayRepository _invoicePayRepository;
        private StatusInvoiceRepository _statusInvoiceRepository;
        private ApplicationSettingRepository _applicationSettingRepository;
        private SettingRepository _settingRepository;
        private NotificationRepository _notificationRepository;

        /// <summary>
        /// dbName is passed straight to the context constructor, which decides what it selects.
        /// </summary>
        public UnitOfWork(string dbName)
        {
            _db = new DbContextEf(dbName);
        }

        /// <summary>
        /// The null check makes the first read create the repository and later reads return the
        /// same object. Entities loaded through it therefore stay tracked by the one shared
        /// context.
        /// </summary>
        public KalaRepository KalaRepository
        {
            get
            {
                if (this._kalaRepository == null)
                {
                    this._kalaRepository = new KalaRepository(this._db);
                }
                return _kalaRepository;
            }
        }
        public CompanyRepository CompanyRepository
        {
            get
            {
                if (this._companyRepository == null)
                {
                    this._companyRepository = new CompanyRepository(this._db);
                }
                return _companyRepository;
            }
        }
        public CustomerRepository CustomerRepository
        {
            get
            {
                if (this._customerRepository == null)
                {
                    this._customerRepository = new CustomerRepository(this._db);
                }
                return _customerRepository;
            }
        }
        public UserRepository UserRepository
        {
            get
            {
                if (this._userRepository == null)
                {
                    this._userRepository = new UserRepository(this._db);
                }
                return _userRepository;
            }
        }
        public VahedRepository VahedRepository
        {
            get
            {
                if (this._vahedRepository == null)
                {
                    this._vahedRepository = new VahedRepository(this._db);
                }
                return _vahedRepository;
            }
        }
        public KindKalaRepository KindKalaRepository
        {
            get
            {
                if (this._kindKalaRepository == null)
                {
                    this._kindKalaRepository = new KindKalaRepository(this._db);
                }
                return _kindKalaRepository;
            }
        }
        public StatusRepository StatusRepository
        {
            get
            {
                if (this._statusRepository == null)
                {
                    this._statusRepository = new StatusRepository(this._db);
                }
                return _statusRepository;
            }
        }
        public KindCustomerRepository KindCustomerRepository
        {
            get
            {
                if (this._kindCustomerRepository == null)
                {
                    this._kindCustomerRepository = new KindCustomerRepository(this._db);
                }
                return _kindCustomerRepository;
            }
        }
        public KindInvoiceRepository KindInvoiceRepository
        {
            get
            {
                if (this._kindInvoiceRepository == null)
                {
                    this._kindInvoiceRepository = new KindInvoiceRepository(this._db);
                }
                return _kindInvoiceRepository;
            }
        }
        public OlgooInvoiceRepository OlgooInvoiceRepository
        {
            get
            {
                if (this._OlgooInvoiceRepository == null)
                {
                    this._OlgooInvoiceRepository = new OlgooInvoiceRepository(this._db);
                }
                return _OlgooInvoiceRepository;
            }
        }
        public MozooInvoiceRepository MozooInvoiceRepository
        {
            get
            {
                if (this._mozooInvoiceRepository == null)
                {
                    this._mozooInvoiceRepository = new MozooInvoiceRepository(this._db);
                }
                return _mozooInvoiceRepository;
            }
        }
        public KindTasvieInvoiceRepository KindTasvieInvoiceRepository
        {
            get
            {
                if (this._kindTasvieInvoiceRepository == null)
                {
                    this._kindTasvieInvoiceRepository = new KindTasvieInvoiceRepository(this._db);
                }
                return _kindTasvieInvoiceRepository;
            }
        }
        public KindParvazInvoiceRepository KindParvazInvoiceRepository
        {
            get
            {
                if (this._kindParvazInvoiceRepository == null)
                {
                    this._kindParvazInvoiceRepository = new KindParvazInvoiceRepository(this._db);
                }
                return _kindParvazInvoiceRepository;
            }
        }
        public KindPardakhtRepository KindPardakhtRepository
        {
            get
            {
                if (this._kindPardakhtRepository == null)
                {
                    this._kindPardakhtRepository = new KindPardakhtRepository(this._db);
                }
                return _kindPardakhtRepository;
            }
        }
        /// <summary>
        /// This getter and the invoice detail and invoice pay getters below build three separate
        /// repositories over the same context instance.
        /// </summary>
        public InvoiceRepository InvoiceRepository
        {
            get
            {
                if (this._invoiceRepository == null)
                {
                    this._invoiceRepository = new InvoiceRepository(this._db);
                }
                return _invoiceRepository;
            }
        }
        public InvoiceDetailRepository InvoiceDetailRepository
        {
            get
            {
                if (this._invoiceDetailRepository == null)
                {
                    this._invoiceDetailRepository = new InvoiceDetailRepository(this._db);
                }
                return _invoiceDetailRepository;
            }
        }
        public InvoicePayRepository InvoicePayRepository
        {
            get
            {
                if (this._invoicePayRepository == null)
                {
                    this._invoicePayRepository = new InvoicePayRepository(this._db);
                }
                return _invoicePayRepository;
            }
        }
        public StatusInvoiceRepository StatusInvoiceRepository
        {
            get
            {
                if (this._statusInvoiceRepository == null)
                {
                    this._statusInvoiceRepository = new StatusInvoiceRepository(this._db);
                }
                return _statusInvoiceRepository;
            }
        }
        public ApplicationSettingRepository ApplicationSettingRepository
        {
            get
            {
                if (this._applicationSettingRepository == null)
                {
                    this._applicationSettingRepository = new ApplicationSettingRepository(this._db);
                }
                return _applicationSettingRepository;
            }
        }
        public SettingRepository SettingRepository
        {
            get
            {
                if (this._settingRepository == null)
                {
                    this._settingRepository = new SettingRepository(this._db);
                }
                return _settingRepository;
            }
        }
        /// <summary>
        /// Unlike the other properties, this one starts with a lowercase letter, and callers must
        /// use that exact name.
        /// </summary>
        public NotificationRepository notificationRepository
        {
            get
            {
                if (this._notificationRepository == null)
                {
                    this._notificationRepository = new NotificationRepository(this._db);
                }
                return _notificationRepository;
            }
        }

        /// <summary>
        /// Repository objects are neither disposed nor cleared. A property read after this returns
        /// an existing or new repository over the disposed context.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }
    }
}
