/*
 * Contract that maps a list of BSON declarations to a new list.
 */
using System.Collections.Generic;
using MongoDB.Bson;

namespace TorviNix.S1.PDN.Repository
{
    public interface IProcesarPrivados
    {
        List<BsonDocument> ObtenerPublicos(List<BsonDocument> insertar);
    }
}
