/*
 * Keeps ABP settings as rows of the Setting repository. Reads filter rows by an exact tenant and
 * user match. Writes insert rows, or change or delete every row matching tenant, user and name.
 * The async methods run the synchronous ones and return completed tasks. The UnitOfWork attribute
 * wraps each call in a unit of work.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// ABP's setting store over the Setting table, so that setting changes persist.
    /// </summary>
    [UnitOfWork]
    public class SettingStore : ISettingStore
    {
        private readonly IRepository<Setting, long> _settingRepository;

        public SettingStore(IRepository<Setting, long> settingRepository)
        {
            _settingRepository = settingRepository;
        }

        /// <summary>
        /// The first ToList loads the matching rows before the projection, so the SettingInfo
        /// constructor runs in memory and not in the query; a null tenantId or userId matches rows
        /// whose column is null.
        /// </summary>
        public virtual List<SettingInfo> GetAllList(int? tenantId, long? userId) =>
            _settingRepository.GetAll().Where(s => s.TenantId == tenantId && s.UserId == userId).ToList()
                .Select(s => new SettingInfo(s.TenantId, s.UserId, s.Name, s.Value)).ToList();

        public virtual Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId) => Task.FromResult(GetAllList(tenantId, userId));

        /// <summary>
        /// Loads every setting of the tenant and user, then picks by name in memory; gives null
        /// when no row has that name.
        /// </summary>
        public virtual SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name) =>
            GetAllList(tenantId, userId).FirstOrDefault(s => s.Name == name);

        public virtual Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name) => Task.FromResult(GetSettingOrNull(tenantId, userId, name));

        public virtual void Create(SettingInfo setting) =>
            _settingRepository.Insert(new Setting { TenantId = setting.TenantId, UserId = setting.UserId, Name = setting.Name, Value = setting.Value });

        public virtual Task CreateAsync(SettingInfo setting)
        {
            Create(setting);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Changes the tracked rows in place without calling the repository's Update, so the new
        /// values are written when the unit of work saves. With no matching row nothing happens.
        /// </summary>
        public virtual void Update(SettingInfo setting)
        {
            foreach (var stored in Find(setting))
            {
                stored.Value = setting.Value;
            }
        }

        public virtual Task UpdateAsync(SettingInfo setting)
        {
            Update(setting);
            return Task.CompletedTask;
        }

        public virtual void Delete(SettingInfo setting)
        {
            foreach (var stored in Find(setting))
            {
                _settingRepository.Delete(stored);
            }
        }

        public virtual Task DeleteAsync(SettingInfo setting)
        {
            Delete(setting);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns every row with the same tenant, user and name, so Update and Delete handle
        /// duplicate rows together.
        /// </summary>
        private List<Setting> Find(SettingInfo setting) =>
            _settingRepository.GetAll().Where(s => s.TenantId == setting.TenantId && s.UserId == setting.UserId && s.Name == setting.Name).ToList();
    }
}
