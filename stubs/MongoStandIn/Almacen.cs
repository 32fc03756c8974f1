// Stand-in for a MongoDB server, for running and testing this service here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn
{
    /// <summary>
    /// Documents kept in memory, by namespace "database.collection".
    /// </summary>
    public class Almacen
    {
        private readonly Dictionary<string, List<BsonDocument>> colecciones = new Dictionary<string, List<BsonDocument>>();

        /// <summary>
        /// Stores copies of the documents, adding an ObjectId _id where one is missing, and
        /// returns how many were stored.
        /// </summary>
        public int Insertar(string espacio, IEnumerable<BsonValue> documentos)
        {
            lock (colecciones)
            {
                if (!colecciones.TryGetValue(espacio, out var coleccion))
                {
                    coleccion = new List<BsonDocument>();
                    colecciones[espacio] = coleccion;
                }
                int n = 0;
                foreach (var documento in documentos)
                {
                    var copia = documento.AsBsonDocument.DeepClone().AsBsonDocument;
                    if (!copia.Contains("_id"))
                    {
                        copia.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                    }
                    coleccion.Add(copia);
                    n++;
                }
                return n;
            }
        }

        /// <summary>
        /// Loads a file holding a MongoDB Extended JSON array of documents.
        /// </summary>
        public void Cargar(string espacio, string archivo)
        {
            Insertar(espacio, BsonSerializer.Deserialize<BsonArray>(File.ReadAllText(archivo)));
        }

        /// <summary>
        /// Runs an aggregation pipeline on copies of the stored documents.
        /// </summary>
        public List<BsonDocument> Agregar(string espacio, BsonArray etapas)
        {
            List<BsonDocument> copias;
            lock (colecciones)
            {
                copias = colecciones.TryGetValue(espacio, out var coleccion)
                    ? coleccion.Select(d => d.DeepClone().AsBsonDocument).ToList()
                    : new List<BsonDocument>();
            }
            return Agregacion.Ejecutar(copias, etapas);
        }
    }
}
