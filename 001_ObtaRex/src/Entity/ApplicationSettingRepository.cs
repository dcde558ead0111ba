using ObtaRex.Models;
using System.Linq;

namespace ObtaRex.Entity
{
    /// <summary>
    /// Reads the application settings of Maindb, such as StoreState and Theme.
    /// </summary>
    public class ApplicationSettingRepository
    {
        DbContextEf _db;

        public ApplicationSettingRepository(DbContextEf Db)
        {
            _db = Db;
        }

        public ApplicationSettingModel GetByKey(string key)
        {
            return _db.ApplicationSetting.Where(a => a.Key == key).FirstOrDefault();
        }
    }
}
