/*
 * Opens the declarations database using settings under DeclaracionesConnection. It builds a
 * connection string from the host, port and database name, and resolves authentication against the
 * admin database.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using Microsoft.Extensions.Configuration;

namespace TorviNix.S1.PDN.Repository
{
    public class MongoDBRepositoryLocal : IMongoDBRepository
    {
        private readonly IConfiguration Configuration;
        public MongoDBRepositoryLocal(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IMongoDatabase ObtenerInstancia()
        {
            var userName = Configuration["DeclaracionesConnection:UserName"];
            var password = Configuration["DeclaracionesConnection:Password"];
            var hostName = Configuration["DeclaracionesConnection:HostName"];
            var port = Configuration["DeclaracionesConnection:Port"];
            var dataBase = Configuration["DeclaracionesConnection:DatabaseName"];
            // Any missing setting is concatenated as empty text, so the string is still built and
            // any failure surfaces only when the driver parses or uses it.
            var connectionString = "mongodb://" + hostName + ":" + port + "/" + dataBase + "?authSource=" + "admin";
            // A new MongoClient is created on every call rather than shared between calls.
            var connectionInstance = new MongoClient(connectionString);
            return connectionInstance.GetDatabase(dataBase);
        }
    }
}
