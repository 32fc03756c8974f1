using System;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoStandIn;
using TorviNix.S1.PDN;

namespace TorviNix.S1.PDN.Tests
{
    /// <summary>
    /// Starts the MongoDB stand-in in-process on a free port and the real Program pointed at it.
    /// Each call to Publicar uses a database of its own.
    /// </summary>
    public class ServicioFixture : IDisposable
    {
        private readonly int puerto;
        private readonly WebApplicationFactory<Program> fabrica;

        public ServicioFixture()
        {
            puerto = new Servidor(new Almacen()).Iniciar(0);
            fabrica = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("DeclaracionesConnection:Port", puerto.ToString()));
        }

        /// <summary>
        /// Inserts the declarations with MongoDB.Driver and calls POST /v2/declaraciones.
        /// </summary>
        public async Task<(int estado, JsonNode cuerpo)> Publicar(params BsonDocument[] declaraciones)
        {
            string baseDatos = "pruebas" + Guid.NewGuid().ToString("N");
            var cliente = new MongoClient("mongodb://127.0.0.1:" + puerto);
            await cliente.GetDatabase(baseDatos).GetCollection<BsonDocument>("declaraciones").InsertManyAsync(declaraciones);
            var http = fabrica.WithWebHostBuilder(b => b.UseSetting("DeclaracionesConnection:DatabaseName", baseDatos)).CreateClient();
            var respuesta = await http.PostAsync("/v2/declaraciones", null);
            return ((int)respuesta.StatusCode, JsonNode.Parse(await respuesta.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// A signed declaration with the four base sections, followed by the given fields.
        /// </summary>
        public static BsonDocument Firmada(string campos = "", string tipo = "INICIAL")
        {
            return BsonDocument.Parse("{ firmada: true, tipoDeclaracion: '" + tipo + "', declaracionCompleta: true, " +
                "updatedAt: ISODate('2024-05-10T14:23:45.123Z'), datosGenerales: { nombre: 'ANA', curp: 'LORA800101MDFPZN09' }, " +
                "datosCurricularesDeclarante: {}, datosEmpleoCargoComision: {}, experienciaLaboral: { experiencia: [] }, " +
                "ingresos: { ingresoMensualNetoDeclarante: { valor: 100 } } " + campos + " }");
        }

        public void Dispose()
        {
            fabrica.Dispose();
        }
    }
}
