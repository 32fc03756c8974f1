/*
 * Unit tests that call ProcesarPrivados.ObtenerPublicos directly, with no HTTP or MongoDB, on
 * declarations already grouped under situacionPatrimonial and interes. Declaracion builds such a
 * declaration from the sections ListaObjetosNinguno lists, then overlays the sections a test
 * passes in. Numeros reads the n markers so a test can see which items survived the filtering.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using TorviNix.S1.PDN.Models;
using TorviNix.S1.PDN.Repository;
using Xunit;

namespace TorviNix.S1.PDN.Tests
{
    public class ProcesarPrivadosTests
    {
        /// <summary>
        /// A reshaped declaration in which every listed section has an empty list, then the given
        /// sections as JSON.
        /// </summary>
        private static BsonDocument Declaracion(params (string tipo, string objeto, string json)[] secciones)
        {
            var declaracion = new BsonDocument { { "situacionPatrimonial", new BsonDocument() }, { "interes", new BsonDocument() } };
            // Entries with an empty Array name get no placeholder section.
            foreach (var objeto in new ListaObjetosNinguno().Obtener().Where(o => o.Array != ""))
            {
                // declaracion[Tipo] is read with the BsonDocument indexer, so every Tipo listed
                // must be situacionPatrimonial or interes; any other throws KeyNotFoundException.
                declaracion[objeto.Tipo][objeto.Objeto] = new BsonDocument(objeto.Array, new BsonArray());
            }
            foreach (var seccion in secciones)
            {
                // The passed JSON replaces the placeholder whole, so the section holds only the
                // fields in that JSON.
                declaracion[seccion.tipo][seccion.objeto] = BsonDocument.Parse(seccion.json);
            }
            return new BsonDocument("declaracion", declaracion);
        }

        private static IEnumerable<int> Numeros(BsonValue lista)
        {
            // AsInt32 throws unless n is an Int32, so every item in a list that is checked needs
            // an integer n.
            return lista.AsBsonArray.Select(item => item["n"].AsInt32);
        }

        [Fact]
        public void Quita_lo_que_no_es_del_declarante_y_marca_las_listas_vacias()
        {
            var declaracion = Declaracion(
                ("situacionPatrimonial", "datosPareja", "{ nombre: 'LUIS' }"),
                ("situacionPatrimonial", "bienesInmuebles", "{ bienInmueble: [ { n: 1, titular: [ { valor: 'DECLARANTE' } ], datosPareja: { nombre: 'LUIS' } }, " +
                    "{ n: 2, titular: [ { valor: 'CÓNYUGE' } ] }, { n: 3, titular: [ { valor: 'DECLARANTE' }, { valor: 'CÓNYUGE' } ] } ] }"),
                ("situacionPatrimonial", "vehiculos", "{ vehiculo: [ { n: 1, titular: [ { valor: 'CÓNYUGE' } ] } ] }"),
                ("interes", "participacion", "{ participacion: [ { n: 1, tipoRelacion: 'DECLARANTE' }, { n: 2, tipoRelacion: 'PAREJA' } ] }"),
                ("interes", "apoyos", "{ apoyo: [ { n: 1, beneficiarioPrograma: { valor: 'DECLARANTE' } }, " +
                    "{ n: 2, beneficiarioPrograma: { valor: 'OTRO(A)' } }, { n: 3, beneficiarioPrograma: { valor: 'HIJO(A)' } } ] }"),
                ("interes", "beneficiosPrivados", "{ beneficio: [ { n: 1, tipoRelacion: 'PAREJA' }, { n: 2, beneficiario: [ { valor: 'CÓNYUGE' }, { valor: 'DECLARANTE' } ] }, " +
                    "{ n: 3, beneficiario: [ { valor: 'HIJO(A)' } ] }, { n: 4, beneficiario: [] } ] }"));

            var publica = Assert.Single(new ProcesarPrivados().ObtenerPublicos(new List<BsonDocument> { declaracion }));

            var situacion = publica["declaracion"]["situacionPatrimonial"];
            var interes = publica["declaracion"]["interes"];
            // datosPareja is expected to go both as a section and from inside the bienInmueble
            // item that is kept.
            Assert.False(situacion.AsBsonDocument.Contains("datosPareja"));
            // Only item 1, whose only titular is DECLARANTE, survives. Item 3, co-owned with
            // CÓNYUGE, is dropped as well, so a single non-declarant titular removes an item.
            Assert.Equal(new[] { 1 }, Numeros(situacion["bienesInmuebles"]["bienInmueble"]));
            Assert.False(situacion["bienesInmuebles"]["bienInmueble"][0].AsBsonDocument.Contains("datosPareja"));
            // bienesInmuebles still has an item and gets no ninguno. vehiculos loses its only item
            // and must get ninguno true.
            Assert.False(situacion["bienesInmuebles"].AsBsonDocument.Contains("ninguno"));
            Assert.Empty(situacion["vehiculos"]["vehiculo"].AsBsonArray);
            Assert.True(situacion["vehiculos"]["ninguno"].AsBoolean);
            Assert.Equal(new[] { 1 }, Numeros(interes["participacion"]["participacion"]));
            // Item 1 has no beneficiario list, and its tipoRelacion PAREJA does not remove it.
            // Item 2 lists DECLARANTE beside CÓNYUGE and stays. Item 3, only HIJO(A), and item 4,
            // an empty list, are removed. So a mixed list keeps an item here, unlike a mixed
            // titular.
            Assert.Equal(new[] { 1, 2 }, Numeros(interes["beneficiosPrivados"]["beneficio"]));
            // OTRO(A) is expected to be kept like DECLARANTE, while HIJO(A) is removed.
            Assert.Equal(new[] { 1, 2 }, Numeros(interes["apoyos"]["apoyo"]));
        }

        [Fact]
        public void Una_seccion_listada_que_falta_da_un_solo_error_que_la_nombra()
        {
            var incompleta = Declaracion();
            // The section is removed entirely, not just emptied; that is the case under test.
            incompleta["declaracion"]["situacionPatrimonial"].AsBsonDocument.Remove("vehiculos");

            var resultado = new ProcesarPrivados().ObtenerPublicos(new List<BsonDocument> { Declaracion(), incompleta });

            // Two declarations go in and a single document is expected out: the complete
            // declaration produces nothing here. The error text must begin with the missing
            // section's name followed by a space.
            var error = Assert.Single(resultado);
            Assert.StartsWith("vehiculos ", error["error"].AsString);
        }
    }
}
