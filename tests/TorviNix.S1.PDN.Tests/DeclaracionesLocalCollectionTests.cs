using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace TorviNix.S1.PDN.Tests
{
    public class DeclaracionesLocalCollectionTests : IClassFixture<ServicioFixture>
    {
        private readonly ServicioFixture servicio;

        public DeclaracionesLocalCollectionTests(ServicioFixture servicio)
        {
            this.servicio = servicio;
        }

        private static JsonNode Situacion(JsonNode resultado)
        {
            return resultado["declaracion"]["situacionPatrimonial"];
        }

        [Fact]
        public async Task ActividadAnualAnterior_se_publica_como_se_guardo_y_falta_como_false()
        {
            // The first declaration stores the flag as true; the second has no
            // actividadAnualAnterior at all. The second must still come back with the section
            // present and the flag false, not with the section omitted.
            var (estado, cuerpo) = await servicio.Publicar(
                ServicioFixture.Firmada(", actividadAnualAnterior: { servidorPublicoAnioAnterior: true }"), ServicioFixture.Firmada());

            Assert.Equal(200, estado);
            Assert.True((bool)Situacion(cuerpo["results"][0])["actividadAnualAnterior"]["servidorPublicoAnioAnterior"]);
            Assert.False((bool)Situacion(cuerpo["results"][1])["actividadAnualAnterior"]["servidorPublicoAnioAnterior"]);
        }

        [Fact]
        public async Task Ingresos_por_tipo_y_fechas_cortadas_a_la_fecha()
        {
            // The same bienMueble prefix is completed twice, once with a BSON date and once with a
            // plain string, so both stored forms of fechaAdquisicion are exercised.
            string bienMueble = ", bienesMuebles: { bienMueble: [ { titular: [ { valor: 'DECLARANTE' } ], fechaAdquisicion: ";
            var (estado, cuerpo) = await servicio.Publicar(
                ServicioFixture.Firmada(bienMueble + "ISODate('2020-06-15T10:00:00Z') } ] }"),
                ServicioFixture.Firmada(tipo: "MODIFICACION"),
                ServicioFixture.Firmada(bienMueble + "'2020-06-15' } ] }"),
                ServicioFixture.Firmada(tipo: "CONCLUSION"));

            // Four declarations are stored but only three results are expected, with status 200.
            // So one of them is expected to be dropped without becoming a ResError.
            Assert.Equal(200, estado);
            var resultados = cuerpo["results"].AsArray();
            Assert.Equal(3, resultados.Count);
            // A BSON date holding a time of day, 2020-06-15T10:00:00Z, is expected to come out as
            // the date alone.
            Assert.Equal("2020-06-15", (string)Situacion(resultados[0])["bienesMuebles"]["bienMueble"][0]["fechaAdquisicion"]);
            // Single fails unless each result's ingresos holds exactly one key. All four stored
            // documents carry ingresoMensualNetoDeclarante, so for MODIFICACION and CONCLUSION
            // that key must be replaced by the one for their type, not kept beside it.
            Assert.Equal(new[] { "ingresoMensualNetoDeclarante", "ingresoAnualNetoDeclarante", "ingresoConclusionNetoDeclarante" },
                resultados.Select(r => Situacion(r)["ingresos"].AsObject().Single().Key));
        }

        [Fact]
        public async Task Participaciones_secciones_ninguno_y_valores_de_catalogo()
        {
            var (estado, cuerpo) = await servicio.Publicar(ServicioFixture.Firmada(
                ", participacion: { participacion: [ { n: 1, tipoRelacion: 'DECLARANTE', tipoOperacion: 'SIN_CAMBIOS', porcentajeParticipacion: 5 }, " +
                "{ n: 2, tipoRelacion: 'DECLARANTE', tipoOperacion: 'AGREGAR', porcentajeParticipacion: 0 }, " +
                "{ n: 3, tipoRelacion: 'DECLARANTE', tipoOperacion: 'OTRA', porcentajeParticipacion: 5 }, " +
                "{ n: 4, tipoRelacion: 'DECLARANTE', tipoOperacion: null, porcentajeParticipacion: 5 } ] }" +
                ", inversiones: { ninguno: true, inversion: [ { tipoInversion: 'BANCARIA' } ] }" +
                ", vehiculos: { vehiculo: [ { titular: [ { valor: 'DECLARANTE' } ], formaPago: 'NO_APLICA' }, [ { titular: [ { valor: 'DECLARANTE' } ], formaPago: 'CREDITO' } ] ] }" +
                ", bienesInmuebles: { bienInmueble: [ { formaPago: 'CREDITO', valorConformeA: 'ESCRITURA_PUBLICA', " +
                "superficieTerreno: { valor: 120.4, unidad: 'M2' }, titular: [ { valor: 'DECLARANTE' } ], motivoBaja: null, tipoInmueble: null } ] }"));

            Assert.Equal(200, estado);
            var resultado = cuerpo["results"][0];
            var situacion = Situacion(resultado);
            var participaciones = resultado["declaracion"]["interes"]["participacion"]["participacion"].AsArray();
            // Only item 1 may survive. Item 2 is AGREGAR with a percentage of 0, item 3 has an
            // operation other than SIN_CAMBIOS or AGREGAR, and item 4 has a null operation.
            Assert.Equal(new[] { 1 }, participaciones.Select(p => (int)p["n"]));

            // fideicomisos is absent from the stored declaration, yet it must appear with ninguno
            // true and an empty fideicomiso list.
            Assert.True((bool)resultado["declaracion"]["interes"]["fideicomisos"]["ninguno"]);
            Assert.Empty(resultado["declaracion"]["interes"]["fideicomisos"]["fideicomiso"].AsArray());
            // The stored ninguno: true is kept even though the list holds an item. That item,
            // which has no titular, is kept as well.
            Assert.True((bool)situacion["inversiones"]["ninguno"]);
            Assert.Single(situacion["inversiones"]["inversion"].AsArray());

            var inmueble = situacion["bienesInmuebles"]["bienInmueble"][0];
            // Catalog codes are expected in display form: underscores become spaces and the
            // accents are restored.
            Assert.Equal("CRÉDITO", (string)inmueble["formaPago"]);
            Assert.Equal("ESCRITURA PÚBLICA", (string)inmueble["valorConformeA"]);
            // The int read only succeeds if the service writes an integral number, so 120.4 is
            // expected to be cut to 120.
            Assert.Equal(120, (int)inmueble["superficieTerreno"]["valor"]);
            Assert.Equal("m2", (string)inmueble["superficieTerreno"]["unidad"]);
            // A null motivoBaja is expected as an empty object, while a null tipoInmueble is
            // expected as an empty string.
            Assert.Empty(inmueble["motivoBaja"].AsObject());
            Assert.Equal("", (string)inmueble["tipoInmueble"]);
            Assert.Equal("NO APLICA", (string)situacion["vehiculos"]["vehiculo"][0]["formaPago"]);
            // The second vehiculo entry is an array wrapping a document, so the catalog mapping
            // must also reach documents nested inside arrays.
            Assert.Equal("CRÉDITO", (string)situacion["vehiculos"]["vehiculo"][1][0]["formaPago"]);
        }
    }
}
