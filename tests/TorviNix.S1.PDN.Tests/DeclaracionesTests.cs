/*
 * Integration tests through ServicioFixture on the response of POST /v2/declaraciones as a whole.
 * They check which stored declarations are published, the pagination block, the metadata, which
 * fields are removed, and the 400 answer when one declaration cannot be built.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Threading.Tasks;
using MongoDB.Bson;
using TorviNix.S1.PDN.Models;
using Xunit;

namespace TorviNix.S1.PDN.Tests
{
    public class DeclaracionesTests : IClassFixture<ServicioFixture>
    {
        private readonly ServicioFixture servicio;

        public DeclaracionesTests(ServicioFixture servicio)
        {
            this.servicio = servicio;
        }

        [Fact]
        public async Task Publica_solo_las_firmadas_en_forma_publica()
        {
            // Starts as a normal signed declaration with only firmada flipped, so its absence from
            // the results tests the firmada filter on its own.
            var sinFirmar = ServicioFixture.Firmada();
            sinFirmar["firmada"] = false;
            var (estado, cuerpo) = await servicio.Publicar(
                ServicioFixture.Firmada(", inversiones: { inversion: [ { titular: [ { valor: 'DECLARANTE' } ], numeroCuentaContrato: '0123' } ] }, datosDependienteEconomico: { dependienteEconomico: [ { nombre: 'PEDRO' } ] }"), ServicioFixture.Firmada(", representacion: { representacion: [] }", "MODIFICACION"), sinFirmar);

            Assert.Equal(200, estado);
            Assert.Equal(2, (int)cuerpo["pagination"]["total"]);
            // The block is read with web defaults (camelCase names, case-insensitive matching) and
            // then checked against pagination's data-annotation attributes, all properties
            // included.
            var paginacion = cuerpo["pagination"].Deserialize<pagination>(new JsonSerializerOptions(JsonSerializerDefaults.Web));
            Assert.True(Validator.TryValidateObject(paginacion, new ValidationContext(paginacion), null, true));
            var resultados = cuerpo["results"].AsArray();
            Assert.Equal(2, resultados.Count);
            // An ObjectId is 12 bytes, which is 24 hex characters, so id is expected to be the
            // stored _id written as text.
            Assert.Equal(24, ((string)resultados[0]["id"]).Length);
            var metadata = resultados[0]["metadata"];
            // updatedAt is stored as 14:23:45.123Z, but actualizacion is expected without the
            // milliseconds.
            Assert.Equal("2024-05-10T14:23:45Z", (string)metadata["actualizacion"]);
            // No stored declaration contains institucion, so this value has to come from the
            // service.
            Assert.Equal("Institución de ejemplo", (string)metadata["institucion"]);
            Assert.Equal("MODIFICACIÓN", (string)resultados[1]["metadata"]["tipo"]);
            // False for the INICIAL declaration and true for the MODIFICACION one, which also
            // carries an empty representacion.
            Assert.False((bool)metadata["actualizacionConflictoInteres"]);
            Assert.True((bool)resultados[1]["metadata"]["actualizacionConflictoInteres"]);
            var datosGenerales = resultados[0]["declaracion"]["situacionPatrimonial"]["datosGenerales"];
            Assert.Equal("ANA", (string)datosGenerales["nombre"]);
            // curp is stored, but it must be absent or null in the output; the JsonNode indexer
            // gives null in both cases.
            Assert.Null(datosGenerales["curp"]);
            var inversion = resultados[0]["declaracion"]["situacionPatrimonial"]["inversiones"]["inversion"].AsArray();
            // The inversion item itself stays; only numeroCuentaContrato must be removed from it.
            Assert.Null(Assert.Single(inversion)["numeroCuentaContrato"]);
            // The stored dependiente is expected to be removed, leaving an empty list.
            Assert.Empty(resultados[0]["declaracion"]["situacionPatrimonial"]["datosDependienteEconomico"]["dependienteEconomico"].AsArray());
        }

        [Fact]
        public async Task Una_declaracion_que_no_se_puede_construir_da_400()
        {
            // A vehiculos section with ninguno false and no vehiculo list is expected to make this
            // declaration impossible to build.
            var mala = ServicioFixture.Firmada(", vehiculos: { ninguno: false }");
            var (estado, cuerpo) = await servicio.Publicar(ServicioFixture.Firmada(), mala);

            Assert.Equal(400, estado);
            // The 400 body must hold only the one error, not the valid declaration. Its message
            // must name both the failing _id and the section.
            var error = Assert.Single(cuerpo.AsArray());
            Assert.Equal(400, (int)error["code"]);
            Assert.Contains(mala["_id"].ToString(), (string)error["message"]);
            Assert.Contains("vehiculos", (string)error["message"]);
        }
    }
}
