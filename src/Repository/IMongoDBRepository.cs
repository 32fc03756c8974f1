/*
 * Contract for handing out an IMongoDatabase, registered as a singleton.
 */
using MongoDB.Driver;

namespace TorviNix.S1.PDN.Repository
{
    public interface IMongoDBRepository
    {
        IMongoDatabase ObtenerInstancia();
    }
}
