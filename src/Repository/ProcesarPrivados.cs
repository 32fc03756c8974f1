/*
 * Produces public copies of declaration documents by removing private content and then flagging
 * empty sections. ObtenerPublicos passes each input to recursivo, which copies the document field
 * by field and sends every array to recursivoArray. recursivoArray keeps or drops each item by
 * testing titular, tipoPersona, tipoRelacion, beneficiario or beneficiarioPrograma, and recurses
 * into recursivo for kept items. ObtenerPublicos then walks the ListaObjetosNinguno sections and
 * sets ninguno on each section whose array ended up empty.
 */
namespace TorviNix.S1.PDN.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MongoDB.Bson;
    using TorviNix.S1.PDN.Models;

    public class ProcesarPrivados : IProcesarPrivados
    {
        /// <summary>
        /// Names of arrays whose items are kept only when tipoRelacion is DECLARANTE. The test
        /// applies only to items with neither titular nor tipoPersona, because those fields are
        /// checked first.
        /// </summary>
        public List<string> tipoRelacionObjetos = new List<string>() { "participacion", "representacion", "cliente", "fideicomiso" };

        /// <summary>
        /// Returns the filtered documents in input order. If any step throws for any document, it
        /// instead returns one document with an error field in place of the whole batch, so callers
        /// must check for that field.
        /// </summary>
        public List<BsonDocument> ObtenerPublicos(List<BsonDocument> insertar)
        {
            List<BsonDocument> documentErrores = new List<BsonDocument>();
            // Records which section was being checked, for use in the error text. It is not reset
            // per document, so a failure inside recursivo reports the last name that was set, or
            // empty text on the first document.
            string objetoError = "";

            try
            {
                List<BsonDocument> documentGuardar = new List<BsonDocument>();
                foreach (var item in insertar)
                {
                    BsonDocument declaracionDocument = new BsonDocument(recursivo(item));

                    var lObjetos = new ListaObjetosNinguno();
                    foreach (var objeto in lObjetos.Obtener())
                    {
                        // recursivo removes datosPareja, so its path no longer exists here and
                        // GetElement would throw.
                        if (!objeto.Objeto.Equals("datosPareja"))
                        {
                            objetoError = objeto.Objeto;
                            // Follows declaracion, then Tipo, Objeto and Array. GetElement throws
                            // if any level is missing, and AsBsonArray throws if the last value is
                            // not an array; both cases end in the catch.
                            var arrayValidacion = declaracionDocument.GetElement("declaracion").Value.ToBsonDocument().GetElement(objeto.Tipo).Value.ToBsonDocument().GetElement(objeto.Objeto).Value.ToBsonDocument().GetElement(objeto.Array).Value.AsBsonArray;
                            // The count is taken after filtering. A section whose items were all
                            // removed, such as bienInmueble entries with a titular other than
                            // DECLARANTE alone, is flagged ninguno too.
                            if (arrayValidacion.Count == 0)
                                declaracionDocument.GetElement("declaracion").Value.ToBsonDocument().GetElement(objeto.Tipo).Value.ToBsonDocument().GetElement(objeto.Objeto).Value.ToBsonDocument().Set("ninguno", true);
                        }
                    }

                    documentGuardar.Add(declaracionDocument);
                }
                return documentGuardar;
            }
            catch (Exception e)
            {
                var error = objetoError + " " + e.Message;
                documentErrores.Add(new BsonDocument("error", error));
                return documentErrores;
            }
        }

        /// <summary>
        /// Copies scalars and rebuilds subdocuments recursively, passing each array and its field
        /// name to recursivoArray. A subdocument named datosPareja and a scalar named
        /// situacionPersonalEstadoCivil are both left out.
        /// </summary>
        public BsonDocument recursivo(BsonDocument declaracion)
        {
            BsonDocument nuevodocument = new BsonDocument();
            foreach (var element in declaracion)
            {
                var nombre = element.Name;
                if (element.Value.IsBsonDocument)
                {
                    if (!nombre.Equals("datosPareja"))
                    {
                        if (nombre.Equals("situacionPersonalEstadoCivil"))
                        {
                            var valor = element.Value.ToBsonDocument();
                            // A situacionPersonalEstadoCivil subdocument without a valor field is
                            // dropped entirely.
                            if (valor.TryGetValue("valor", out var mivalor))
                            {
                                // A valor containing the shortened text is replaced by the full
                                // text, placed first, and the subdocument is added without
                                // recursion.
                                if (mivalor.ToString().Contains("CONCUBINA/CONCUBINARIO/UNI"))
                                {
                                    valor.Remove("valor");
                                    valor.InsertAt(0, new BsonElement("valor", "CONCUBINA/CONCUBINARIO/UNIÓN LIBRE"));
                                    nuevodocument.AddRange(new BsonDocument(nombre, valor));
                                }
                                else
                                {
                                    nuevodocument.AddRange(new BsonDocument(nombre, recursivo(valor)));
                                }
                            }
                        }
                        else
                        {
                            nuevodocument.AddRange(new BsonDocument(nombre, recursivo(element.Value.ToBsonDocument())));
                        }
                    }
                }
                else if (element.Value.IsBsonArray)
                {
                    nuevodocument.AddRange(new BsonDocument(nombre, recursivoArray(element.Value.AsBsonArray, nombre)));
                }
                else
                {
                    if (nombre.Equals("situacionPersonalEstadoCivil"))
                    {
                    }
                    else
                    {
                        nuevodocument.AddRange(new BsonDocument(nombre, element.Value));
                    }
                }
            }
            return nuevodocument;
        }

        /// <summary>
        /// Returns a filtered copy of an array, where nombre is the field holding it and is passed
        /// unchanged to nested arrays. Only subdocuments and nested arrays are carried over, so
        /// scalar items are dropped. The branches below are tried in order, and the first field
        /// found decides the item's rule.
        /// </summary>
        public BsonArray recursivoArray(BsonArray bsonArray, string nombre)
        {
            BsonArray nuevoArray = new BsonArray();
            foreach (var item in bsonArray)
            {
                if (item.IsBsonDocument)
                {
                    var elem = item.ToBsonDocument();
                    if (elem.TryGetValue("titular", out var titularbson))
                    {
                        // The item is kept only when titular has exactly one entry and its valor
                        // is DECLARANTE. An empty titular, two or more titulares, or any other
                        // valor drops the item; a titular that is not an array makes AsBsonArray
                        // throw.
                        var arrayTit = titularbson.AsBsonArray;
                        if (arrayTit.Count() == 1)
                        {
                            if (arrayTit[0].ToBsonDocument().GetElement("valor").Value.Equals("DECLARANTE"))
                            {
                                nuevoArray.Add(recursivo(elem));
                            }
                            if (arrayTit[0].ToBsonDocument().GetElement("valor").Value.Equals("CONYUGÉ"))
                            {

                            }
                        }
                    }
                    else if (elem.TryGetValue("tipoPersona", out var tipoPersona))
                    {
                        // An item with tipoPersona is handled here even if it also has a
                        // beneficiario field.
                        if (!tipoPersona.Equals(""))
                        {
                            nuevoArray.Add(recursivo(elem));
                        }
                    }
                    else if (tipoRelacionObjetos.Contains(nombre))
                    {
                        // Items in these arrays that have no tipoRelacion field are dropped.
                        if (elem.TryGetValue("tipoRelacion", out var tipoRelacion))
                        {
                            if (tipoRelacion == "DECLARANTE")
                            {
                                nuevoArray.Add(recursivo(elem));
                            }
                        }

                    }

                    else if (elem.TryGetValue("beneficiario", out var beneficiario))
                    {
                        // A beneficiario that is not an array drops the item.
                        if (beneficiario.IsBsonArray)
                        {
                            var beneficiarioarray = beneficiario.AsBsonArray;
                            // Only the first beneficiario is checked for a nested
                            // beneficiariosPrograma array; an empty array has no declarant.
                            var validaHerencia = beneficiarioarray.Count > 0 && beneficiarioarray[0].ToBsonDocument().TryGetValue("beneficiariosPrograma", out _);
                            var obtenerDeclarante = false;
                            // When the first beneficiario carries beneficiariosPrograma, that
                            // nested array is tested instead of the beneficiario list itself.
                            if (validaHerencia)
                                obtenerDeclarante = beneficiariosPrograma(beneficiarioarray[0].ToBsonDocument().GetElement("beneficiariosPrograma").Value.AsBsonArray);
                            else
                                obtenerDeclarante = beneficiariosPrograma(beneficiarioarray);
                            if (obtenerDeclarante)
                            {
                                nuevoArray.Add(recursivo(elem));
                            }
                        }
                    }

                    else if (elem.TryGetValue("beneficiarioPrograma", out var beneficiarioPrograma))
                    {
                        // beneficiarioPrograma must contain valor or GetElement throws. Here the
                        // accepted text is OTRO(A), whereas beneficiariosPrograma accepts OTRO.
                        var tipovalor = beneficiarioPrograma.ToBsonDocument().GetElement("valor").Value;
                        if (tipovalor.Equals("DECLARANTE") || tipovalor.Equals("OTRO(A)"))
                        {
                            nuevoArray.Add(recursivo(elem));
                        }
                    }
                    else
                    {
                        // An item with none of the tested fields is always kept, and its own
                        // content is filtered recursively.
                        nuevoArray.Add(recursivo(elem));
                    }
                }
                else if (item.IsBsonArray)
                {
                    nuevoArray.Add(recursivoArray(item.AsBsonArray, nombre));
                }
            }
            return nuevoArray;
        }

        /// <summary>
        /// True only for one or two entries of which one has valor "DECLARANTE" or "OTRO".
        /// </summary>
        public bool beneficiariosPrograma(BsonArray beneficiario)
        {
            var respuesta = false;
            for (int i = 0; i < beneficiario.Count(); i++)
            {
                // Lists of three or more entries never pass, so [{valor: HIJO}, {valor:
                // DECLARANTE}] gives true, but adding a third entry gives false. An entry without
                // valor makes GetElement throw.
                if (beneficiario.Count() <= 2)
                {
                    if (beneficiario[i].ToBsonDocument().GetElement("valor").Value.Equals("DECLARANTE") || beneficiario[i].ToBsonDocument().GetElement("valor").Value.Equals("OTRO"))
                    {
                        respuesta = true;
                        break;
                    }
                }

            }
            return respuesta;
        }
    }
}
