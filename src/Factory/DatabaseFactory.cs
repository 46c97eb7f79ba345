/*
 * Hands out one cached SqLiteAccessLayer built from storage, the mapper, the logger, a phone
 * number and a ck. Later calls return that same instance whatever they pass, until DeleteInstance
 * drops it.
 */
using Microsoft.Extensions.Logging;
using LantaVia.Storage;
using LantaVia.Storage.Db;

namespace LantaVia.Factory;

public class DatabaseFactory
{
    private readonly ISmallDataStorage _storage;
    private readonly Storage.OnlyDbModels.SqLiteToModelsMapper _mapper;
    private IDataAccessLayer _dbInstance = null;
    ILogger<DatabaseFactory> logger;

    public DatabaseFactory(ISmallDataStorage storage, Storage.OnlyDbModels.SqLiteToModelsMapper mapper, ILogger<DatabaseFactory> logger)
    {
        this._storage = storage;
        this._mapper = mapper;
        this.logger = logger;
    }

    public async Task<IDataAccessLayer> GetDatabaseInstance(string phoneNumberDefault = null, string ckDefault = null)
    {
        string phoneNumber = phoneNumberDefault ?? "default";
        string ck = ckDefault ?? "default";

        // Stored credentials are read only when both arguments are null; an argument left null
        // otherwise stays "default".
        if (ckDefault == null && phoneNumberDefault == null)
        {
            phoneNumber = await this._storage.getPhoneNumber();
            ck = await this._storage.getCk();
        }

        // The credentials only take effect on the first call, or after DeleteInstance, though
        // storage is still read on every call where both arguments are null.
        if (this._dbInstance == null)
        {
            this._dbInstance = new SqLiteAccessLayer(this._storage, this._mapper, logger, phoneNumber, ck);
        }
        return this._dbInstance;
    }

    /// <summary>
    /// Clears only the cached reference and returns false when nothing was cached; the next
    /// GetDatabaseInstance builds a new layer.
    /// </summary>
    public bool DeleteInstance()
    {
        if (this._dbInstance != null)
        {
            this._dbInstance = null;
            return true;
        }
        else
        {
            return false;
        }
    }
}
