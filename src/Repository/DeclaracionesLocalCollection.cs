/*
 * Reads signed declarations from the MongoDB "declaraciones" collection, with non-public fields
 * removed by a projection, and rebuilds each one as a document with an id, a metadata block and a
 * declaracion split into situacionPatrimonial and interes. ObtenerFiltrado drives the work: it
 * sorts each top-level section into one of the two buckets using SituacionPatrimonial and Interes,
 * then copies it through recursivo and recursivoArray, which call each other to walk nested
 * documents and arrays while dropping, renaming or normalising values. The walk relies on instance
 * fields that ObtenerFiltrado resets for each declaration, namely the declaration type, the
 * current parent name and the date flag, so a declaration's tipoDeclaracion only affects sections
 * that come after it in stored order. Every finished declaration goes through IProcesarPrivados,
 * and the call returns either the published documents or, if any declaration failed, only the
 * error entries.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using TorviNix.S1.PDN.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace TorviNix.S1.PDN.Repository

{
    public class DeclaracionesLocalCollection : IDeclaracionesLocalCollection
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IMongoDBRepository _repository;
        /// <summary>
        /// Receives each assembled declaration and returns the documents to publish; any returned
        /// document that carries an "error" field turns that declaration into an error entry.
        /// </summary>
        private IProcesarPrivados procesarPrivados;
        /// <summary>
        /// Collection and collectionResult are reassigned on every ObtenerFiltrado call and hold
        /// nothing between calls.
        /// </summary>
        private IMongoCollection<BsonDocument> Collection;
        IAggregateFluent<BsonDocument> collectionResult;
        private readonly IHttpClientFactory _clientFactory;
        private readonly IConfiguration Configuration;
        /// <summary>
        /// Reset to true for each declaration. recursivo sets it to false when a field whose name
        /// contains "fecha" does not hold a valid date, and ObtenerFiltrado then drops that
        /// declaration without recording an error.
        /// </summary>
        private bool fechaValida;
        /// <summary>
        /// The string form of the current declaration's _id, used only to build error messages.
        /// </summary>
        private string idDec = "";
        /// <summary>
        /// The raw stored tipoDeclaracion of the current declaration, for example "CONCLUSION"
        /// without an accent. recursivo compares it against "MODIFICACION" and "CONCLUSION" to
        /// rename income keys. It is reset to "" for each declaration, so a declaration without the
        /// field gets no renames.
        /// </summary>
        private string tipoDeclaracionActual = "";

       

        /// <summary>
        /// The name of the nested document whose fields recursivo is currently copying. It is "" or
        /// a left-over value when ObtenerFiltrado calls recursivo on a top-level section.
        /// </summary>
        private string padre = "";
        private string paisNacimiento = "";
        public DeclaracionesLocalCollection(IHttpContextAccessor httpContextAccessor,IMongoDBRepository repository, IConfiguration configuration, IProcesarPrivados procesarPrivados)
        {
            _repository = repository;
            Configuration = configuration;
            this.procesarPrivados = procesarPrivados;
            this._httpContextAccessor = httpContextAccessor;
        }


        /// <summary>
        /// Returns the converted declarations as dynamic objects, or, when at least one declaration
        /// failed, only ResError entries. Both come back as List&lt;object&gt;, so callers must
        /// tell them apart by element type.
        /// </summary>
        public async Task<List<Object>> ObtenerFiltrado()
        {

            // This one configured value is written into metadata.institucion of every output
            // declaration.
            String entePublico = Configuration.GetValue<String>("EntePublico");
            List<string> obtenerSituacionPatrimonial = this.SituacionPatrimonial();
            List<string> obtenerInteres = this.Interes();
            Collection = _repository.ObtenerInstancia().GetCollection<BsonDocument>("declaraciones");

            var builder = Builders<BsonDocument>.Filter;
            var filter = builder.Empty;

            var filterId = new BsonDocument();
            var isFilter = 0;
           

            // Only declarations that have all four of these sections and firmada equal to true are
            // read. Anything else never reaches the conversion loop and produces no error.
            filter = filter & builder.Exists("datosGenerales");
            filter = filter & builder.Exists("datosCurricularesDeclarante");
            filter = filter & builder.Exists("datosEmpleoCargoComision");
            filter = filter & builder.Exists("ingresos");
            filter = filter & builder.Eq("firmada", true); 


            if (isFilter==0)
            {
                // The pipeline runs $addFields, then $match, then $project. strId holds a string
                // copy of _id for the stages between, and the projection excludes it again, so it
                // never reaches the loop.
                collectionResult = Collection.Aggregate().AppendStage<BsonDocument>(new BsonDocument("$addFields", new BsonDocument("strId", new BsonDocument("$toString", "$_id")))).Match(filter).Project(NoPublicos());               
            }
            else
            {
                collectionResult = Collection.Aggregate().AppendStage<BsonDocument>(new BsonDocument("$addFields", new BsonDocument("strId", new BsonDocument("$toString", "$_id")))).AppendStage<BsonDocument>(filterId).Match(filter).Project(NoPublicos());
            }

  
            // The whole filtered and projected result is loaded into memory before conversion
            // starts.
            var declaracionesGuardadas = await collectionResult.ToListAsync();

         
            var listaDocumento = new List<object>();
            var listaErrores = new List<object>();

            // Declared outside the loop so the catch block can report the last top-level field
            // visited. Once the field loop ends it keeps the final field's name, so a failure in
            // the later steps still names that field.
            String nombre = "";
            foreach (var declaracionGuardada in declaracionesGuardadas)
            {

                try
                {
                    // raiz receives "id" first, then "metadata", then "declaracion", and that
                    // order is the order of the output document.
                    BsonDocument raiz = new BsonDocument();
                    BsonDocument metadata = new BsonDocument();
                    BsonDocument situacionPatrimonial = new BsonDocument();
                    BsonDocument interes = new BsonDocument();


                    string actualizacion = "";
                    string tipo = "";
                    bool declaracionCompleta = false;
                    int totalConflictoIntereses = 0;

                    // These fields are per-declaration state that recursivo reads, so they are
                    // cleared before each declaration's fields are walked.
                    this.paisNacimiento = "";
                    this.tipoDeclaracionActual = "";
                    this.fechaValida = true;

                    // Top-level fields are handled in stored order. A section that comes before
                    // tipoDeclaracion is copied while tipoDeclaracionActual is still "", so its
                    // income keys are not renamed.
                    foreach (var documento in declaracionGuardada)
                    {
                        nombre = documento.Name;
                       
                        if (documento.Name.Equals("_id"))
                        {
                            this.idDec = documento.Value.ToString();
                            raiz.Add(new BsonElement("id", documento.Value.ToString()));
                        }
                        else if (documento.Name.Equals("updatedAt"))
                        {
                            // The value's text is split at "T" and the time is cut to eight
                            // characters, so "YYYY-MM-DDThh:mm:ss.fffZ" becomes
                            // "YYYY-MM-DDThh:mm:ssZ". Text without a "T" makes fechaSeparar[1]
                            // throw, and the declaration becomes an error entry.
                            string fechaObtenida = documento.Value.ToString();

                            string[] fechaSeparar= fechaObtenida.Split("T");
                            string fechaParse = fechaSeparar[0] + "T" + fechaSeparar[1].Substring(0, 8)+ "Z";

                            actualizacion = fechaParse;
                        }
                        else if (documento.Name.Equals("tipoDeclaracion"))
                        {
                            // The raw value is kept for recursivo, while tipo is mapped for
                            // metadata: "INICIAL" stays as it is, "CONCLUSION" becomes
                            // "CONCLUSIÓN", and any other value becomes "MODIFICACIÓN".
                            this.tipoDeclaracionActual = documento.Value.ToString();
                            if (documento.Value.ToString().Equals("INICIAL")){
                                tipo = documento.Value.ToString();
                            } else
                            {
                                tipo = documento.Value.ToString().Equals("CONCLUSION") ? "CONCLUSIÓN":"MODIFICACIÓN";

                            }
                            
                        }
                        else if (documento.Name.Equals("declaracionCompleta"))
                        {
                            declaracionCompleta = documento.Value.ToBoolean();
                        }
                        else
                        {
                            // Top-level fields that are not documents are dropped here, for
                            // example firmada. So are document fields that appear in neither the
                            // SituacionPatrimonial nor the Interes list.
                            if (documento.Value.IsBsonDocument)
                            {

                                if (obtenerSituacionPatrimonial.Exists(x => x.Equals(documento.Name)))
                                {

                                    var obtenerDatos = await this.recursivo(documento.Value.ToBsonDocument());

                                    // When the stored experienciaLaboral has no "ninguno", one is
                                    // inserted as the first field. It is true when there is no
                                    // experiencia array or the array is empty, and false when the
                                    // array has one or more entries.
                                    if (documento.Name.Equals("experienciaLaboral"))
                                    {

                                        bool ningunoExiste = documento.Value.ToBsonDocument().TryGetValue("ninguno", out _);

                                        if (!ningunoExiste)
                                        {

                                            if (!documento.Value.ToBsonDocument().Contains("experiencia"))
                                            {
                                                obtenerDatos.InsertAt(0, new BsonElement("ninguno", true));
                                            }
                                            else
                                            {
                                               

                                                // AsBsonArray throws if experiencia is not an array,
                                                // which sends the whole declaration to the catch
                                                // block.
                                                int valor = documento.Value.ToBsonDocument().GetElement("experiencia").Value.AsBsonArray.Count();

                                                if (valor > 0)
                                                {
                                                    obtenerDatos.InsertAt(0, new BsonElement("ninguno", false));
                                                }
                                                else
                                                {
                                                    obtenerDatos.InsertAt(0, new BsonElement("ninguno", true));
                                                }

                                            }

                                        }

                                    }

                                    // A stored bienesInmuebles without "ninguno" always gets
                                    // ninguno false at the front, whatever its contents are.
                                    if (documento.Name.Equals("bienesInmuebles"))
                                    {
                                        
                                        bool ningunoExiste = documento.Value.ToBsonDocument().TryGetValue("ninguno", out _);
                                        if (!ningunoExiste)
                                        {
                                            obtenerDatos.InsertAt(0, new BsonElement("ninguno", false));
                                        }

                                    }

                                    // Appends the processed section under its original name. A
                                    // second field with the same name would make AddRange throw.
                                    situacionPatrimonial.AddRange(new BsonDocument(documento.Name, obtenerDatos));
                                }
                                else if (obtenerInteres.Exists(x => x.Equals(documento.Name)))
                                {
                                    interes.AddRange(new BsonDocument(documento.Name, await this.recursivo(documento.Value.ToBsonDocument())));
                                }
                            }
                        }

                        // Counts which of these interest sections are present at the top level,
                        // whether or not they are documents. For example, a declaration with only
                        // apoyos and fideicomisos counts 2, which sets
                        // actualizacionConflictoInteres to true.
                        if (documento.Name.Equals("participacion") ||
                            documento.Name.Equals("participacionTomaDecisiones")||
                            documento.Name.Equals("apoyos") ||
                            documento.Name.Equals("representacion") ||
                            documento.Name.Equals("clientesPrincipales") ||
                            documento.Name.Equals("beneficiosPrivados") ||
                            documento.Name.Equals("fideicomisos"))
                        {

                            totalConflictoIntereses++;
                        }

                    }


                    // A declaration without actividadAnualAnterior gets {
                    // servidorPublicoAnioAnterior: false } in its place.
                    bool existeActividadAnualAnterior = situacionPatrimonial.TryGetValue("actividadAnualAnterior", out _);
                    if (!existeActividadAnualAnterior)
                    {
                        situacionPatrimonial.AddRange(new BsonDocument("actividadAnualAnterior", new BsonDocument("servidorPublicoAnioAnterior", false)));
                    }



                    BsonDocument declaracion = new BsonDocument();

                    var listaObjetosNinguno = new ListaObjetosNinguno();

                    // Each ObjetosNinguno entry names a section (Objeto), its list field (Array,
                    // possibly "") and its bucket (Tipo, where "interes" means interes and
                    // anything else means situacionPatrimonial).
                    foreach (ObjetosNinguno obi in listaObjetosNinguno.Obtener())
                    {
                        // Presence is checked on the stored, projected declaration, but every
                        // change below is made to the processed buckets built above.
                        var existeObjeto = declaracionGuardada.Contains(obi.Objeto);
                        if (!existeObjeto)
                        {
                            BsonDocument objetoNinguno = new BsonDocument(obi.Objeto, new BsonDocument());
                            objetoNinguno.GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument("ninguno", true));
                            if (!obi.Array.Equals(""))
                            {
                                objetoNinguno.GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument(obi.Array, new BsonArray()));
                            }
                            if (obi.Tipo.Equals("interes"))
                                interes.AddRange(objetoNinguno);
                            else
                                situacionPatrimonial.AddRange(objetoNinguno);
                        }
                        else
                        {
                            
                            // GetElement throws when the stored section was not copied into the
                            // chosen bucket, for instance because it is not a document or its Tipo
                            // points at the other bucket. The declaration then becomes an error
                            // entry.
                            bool ningunoExiste = (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().Contains("ninguno");
                            if (!ningunoExiste)
                            {
                                
                                // With an existing section and no "ninguno", the flag is derived
                                // from the list. A non-empty array gives ninguno false, an empty
                                // one gives true, and a missing one gives true plus an empty
                                // array. These flags are appended at the end, whereas the
                                // experienciaLaboral flag is inserted first.
                                bool arrayExiste = (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().TryGetValue(obi.Array, out BsonValue arrayValor);
                                if (arrayExiste)
                                {
                                    if (arrayValor.AsBsonArray.Count > 0)
                                    {
                                        (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument("ninguno", false));
                                    }
                                    else
                                    {
                                        (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument("ninguno", true));
                                    }

                                }
                                else
                                {
                                    (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument("ninguno", true));

                                    if (!obi.Array.Equals(""))
                                    {
                                        (obi.Tipo.Equals("interes") ? interes : situacionPatrimonial).GetElement(obi.Objeto).Value.ToBsonDocument().AddRange(new BsonDocument(obi.Array, new BsonArray()));

                                    }
                                }

                            }

                        }
                    }


                   
                    declaracion.AddRange(new BsonDocument("situacionPatrimonial", situacionPatrimonial));
                    declaracion.AddRange(new BsonDocument("interes", interes));

                    // The list holds only this declaration, so ObtenerPublicos processes
                    // declarations one at a time.
                    List<BsonDocument> bsonElements = new List<BsonDocument>();
                    metadata.AddRange(new BsonDocument("actualizacion", actualizacion));
                    metadata.AddRange(new BsonDocument("institucion", entePublico));
                    metadata.AddRange(new BsonDocument("tipo", tipo));
                    metadata.AddRange(new BsonDocument("declaracionCompleta", declaracionCompleta));

                    // Records only whether any interest section was present, not how many there
                    // were.
                    metadata.AddRange(new BsonDocument("actualizacionConflictoInteres", (totalConflictoIntereses > 0)));

                    raiz.AddRange(new BsonDocument("metadata", metadata));
                    raiz.AddRange(new BsonDocument("declaracion", declaracion));
                    // When a date check has failed, this declaration adds neither a document nor
                    // an error, so it silently disappears from the result.
                    if (this.fechaValida)
                    {
                        bsonElements.Add(raiz);
                        var publicos = this.procesarPrivados.ObtenerPublicos(bsonElements);

                        bool contieneError = publicos.Any(p => p.Contains("error"));

                        if (contieneError)
                        {
                            // Only the first returned document's "error" value goes into the
                            // message, and it overwrites nombre.
                            var elementoConError = publicos.FirstOrDefault(p => p.Contains("error"));
                            BsonValue valorError = elementoConError["error"];
                            nombre = valorError.ToString();
                            ResError errorResponse = new ResError { code = 400, message =   " Error en la declaración con el id:" + this.idDec + " en " + nombre};
                            listaErrores.Add(errorResponse);
                        }
                        else
                        {
                            foreach (var element in publicos)
                            {

                                // Each BSON document is deserialized to a dynamic object so the
                                // list holds plain objects rather than BsonDocuments.
                                listaDocumento.Add(BsonSerializer.Deserialize<dynamic>(element));
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                  
                        // The exception message is appended to the declaration id and the field
                        // name reached, and processing moves on to the next declaration.
                        ResError errorResponse = new ResError { code = 400, message = " Error en la declaración con el id:" + this.idDec + " en " + nombre + " " + e.Message};
                        listaErrores.Add(errorResponse);

                  
                }


            }
            // Errors take precedence: if any declaration failed, the successfully converted ones
            // are discarded and only the errors are returned.
            if(listaErrores.Count > 0)
            {
                return listaErrores;

            }

            return listaDocumento;



        }

        /// <summary>
        /// Copies an array through recursivo and keeps its shape. Nested arrays are recursed with
        /// the same name, and scalar items such as strings or numbers are left out of the result.
        /// </summary>
        public async Task<BsonArray> recursivoArray(BsonArray bsonArray, string nombreElemento)
        {

            BsonArray resultado = new BsonArray();
            foreach (BsonValue item in bsonArray)
            {
                if (item.IsBsonDocument)
                {
                    BsonDocument element = item.AsBsonDocument;
                    // Only arrays named "participacion" are filtered. An item is kept when its
                    // tipoOperacion is one of the four listed values and its
                    // porcentajeParticipacion is greater than zero. For example, { tipoOperacion:
                    // "BAJA", porcentajeParticipacion: 0 } is dropped.
                    if (nombreElemento.Equals("participacion"))
                    {

                        bool existeTipoOperacion = element.TryGetValue("tipoOperacion", out BsonValue tipoOperacion);
                        if (existeTipoOperacion)
                        {
                            var operacion = "";
                            // A null tipoOperacion leaves operacion as "", which matches none of
                            // the accepted values, so the item is dropped, just as it is when the
                            // field is missing.
                            if (!tipoOperacion.IsBsonNull)
                            {
                                operacion = tipoOperacion.ToString();
                            }

            


                            if (operacion.Equals("AGREGAR") || operacion.Equals("MODIFICAR") || operacion.Equals("SIN_CAMBIOS") || operacion.Equals("BAJA"))
                            {
                                 
                                if (element.TryGetValue("porcentajeParticipacion", out BsonValue participacion))
                                {
                                    // The number is compared through BsonValue ordering against
                                    // zero. An item without porcentajeParticipacion is dropped.
                                    if ( participacion > 0)
                                    {
                                        resultado.Add(await recursivo(element));

                                    }

                                }

                            }

                        }

                    }
                    else
                    {

                        resultado.Add(await recursivo(element));
                    }
                    
                }
                else if (item.IsBsonArray)
                {
                   
                        // The inner array is added as one nested element, so arrays of arrays keep
                        // their nesting.
                        resultado.Add(await recursivoArray(item.AsBsonArray, nombreElemento));
                }
            }


            return resultado;

        }
        /// <summary>
        /// Builds a new document from documento field by field. Nested documents are recursed and
        /// may be renamed, arrays go to recursivoArray, and scalar values are dropped, converted or
        /// copied by name. It depends on tipoDeclaracionActual and padre, and may clear
        /// fechaValida.
        /// </summary>
        public async Task<BsonDocument> recursivo(BsonDocument documento)
        {

            BsonDocument resultado = new BsonDocument();
            foreach (var elemento in documento)
            {

                string nombreElemento = elemento.Name;

                if (elemento.Value.IsBsonDocument)
                {
                   
                        string nombreTipo = nombreElemento;
                        // Set before descending and restored once the nested document returns,
                        // so later siblings see the name of the document they are in.
                        string padreAnterior = padre;
                        // While a child document is being copied, padre names that child, so the
                        // superficie checks below apply only to fields directly inside
                        // superficieTerreno or superficieConstruccion.
                        padre = nombreElemento;

                    // The income keys are renamed by declaration type. For example,
                    // remuneracionMensualCargoPublico becomes remuneracionAnualCargoPublico for
                    // "MODIFICACION" and remuneracionConclusionCargoPublico for "CONCLUSION", and
                    // keeps its name for any other type.
                    if (nombreElemento.Equals("remuneracionMensualCargoPublico"))
                    {
                        if (this.tipoDeclaracionActual.Equals("MODIFICACION"))
                        {
                            nombreTipo = "remuneracionAnualCargoPublico";
                        }
                        else if (this.tipoDeclaracionActual.Equals("CONCLUSION"))
                        {
                            nombreTipo = "remuneracionConclusionCargoPublico";
                        }
                       
                     }
                    else if (nombreElemento.Equals("ingresoMensualNetoDeclarante")) {

                        if (this.tipoDeclaracionActual.Equals("MODIFICACION"))
                        {
                            nombreTipo = "ingresoAnualNetoDeclarante";
                        }
                        else if (this.tipoDeclaracionActual.Equals("CONCLUSION"))
                        {
                            nombreTipo = "ingresoConclusionNetoDeclarante";
                        }
                    }
                    else if (nombreElemento.Equals("totalIngresosMensualesNetos"))
                    {
                        if (this.tipoDeclaracionActual.Equals("MODIFICACION"))
                        {
                            nombreTipo = "totalIngresosAnualesNetos";
                        }
                        else if (this.tipoDeclaracionActual.Equals("CONCLUSION"))
                        {
                            nombreTipo = "totalIngresosConclusionNetos";
                        }
                    }
                    else if (nombreElemento.Equals("otrosIngresosMensualesTotal"))
                    {
                        if (this.tipoDeclaracionActual.Equals("MODIFICACION"))
                        {
                            nombreTipo = "otrosIngresosAnualesTotal";
                        }
                        else if (this.tipoDeclaracionActual.Equals("CONCLUSION"))
                        {
                            nombreTipo = "otrosIngresosConclusionTotal";
                        }
                    }
                    else if (nombreElemento.Equals("ingresoMensualNetoParejaDependiente"))
                    {
                        if (this.tipoDeclaracionActual.Equals("MODIFICACION"))
                        {
                            nombreTipo = "ingresoAnualNetoParejaDependiente";
                        }
                        else if (this.tipoDeclaracionActual.Equals("CONCLUSION"))
                        {
                            nombreTipo = "ingresoConclusionNetoParejaDependiente";
                        }
                    }

                    

                    // Only the key changes; the nested content is copied by the same rules at
                    // every depth.
                    resultado.AddRange(new BsonDocument(nombreTipo, await this.recursivo(elemento.Value.ToBsonDocument())));
                    padre = padreAnterior;
                    
                }
                else if (elemento.Value.IsBsonArray)
                {

                    resultado.AddRange(new BsonDocument(nombreElemento, await this.recursivoArray(elemento.Value.AsBsonArray, nombreElemento)));
                    
                } else
                {
                    
                    // _id, paisNacimiento and nacionalidad scalars are left out at every nesting
                    // level.
                    if (!nombreElemento.Equals("_id")){
                        if (nombreElemento.Equals("paisNacimiento"))
                        {
                        }
                        else
                        {
                            if(this.padre.Equals("superficieTerreno") && nombreElemento.Equals("valor"))
                            {
                                try
                                {
                                    // A value that Convert.ToInt32 cannot turn into an int, such
                                    // as non-numeric text, makes the catch swallow the error, so
                                    // valor is left out of the copied surface.
                                    var valor = Convert.ToInt32(elemento.Value);
                                    resultado.AddRange(new BsonDocument(nombreElemento, valor));

                                }
                                catch (Exception)
                                {
                                }
                               
                                

                                
                            } else if (this.padre.Equals("superficieConstruccion") && nombreElemento.Equals("valor")) {
                                try
                                {
                                    var valor = Convert.ToInt32(elemento.Value);

                                    resultado.AddRange(new BsonDocument(nombreElemento, valor));
                                }
                                catch (Exception)
                                {
                                }
                            } else {

                                if (nombreElemento.Equals("nacionalidad"))
                                {

                                    continue;
                                }
                                else
                                {
                                    if (nombreElemento.Equals("domicilioExtranjero"))
                                    {

                                        // An empty string or null domicilioExtranjero is replaced
                                        // with an empty document, and any other value is copied
                                        // unchanged.
                                        if (elemento.Value.ToString() == "" || elemento.Value.IsBsonNull)
                                        {
                                            resultado.AddRange(new BsonDocument(nombreElemento, new BsonDocument()));
                                        }
                                        else
                                        {
                                            resultado.AddRange(new BsonDocument(nombreElemento, elemento.Value));
                                        }


                                    }
                                    else
                                    {

                                        // This applies to any field whose name contains "fecha",
                                        // at any depth.
                                        if (nombreElemento.Contains("fecha"))
                                        {

                                            // The first ten characters of the value's text are
                                            // taken before validity is checked, so a value whose
                                            // text is shorter than ten characters throws, and the
                                            // declaration becomes an error entry.
                                            string fecha = elemento.Value.ToString().Substring(0, 10);
                                            var fechaObtencion = elemento.Value;
                                            
                                            // A value that does not report as a valid date time
                                            // clears fechaValida, which drops the whole
                                            // declaration later. A valid one is stored as its
                                            // first ten characters, the date part "YYYY-MM-DD".
                                            if (!fechaObtencion.IsValidDateTime)
                                            {

                                                this.fechaValida = false;

                                            }
                                             else
                                            {

                                                resultado.AddRange(new BsonDocument(nombreElemento,fecha));

                                            }
                                            
                                                


                                        }
                                        else {

                                            // Every scalar named unidad is replaced with "m2",
                                            // whatever was stored.
                                            if (nombreElemento.Equals("unidad"))
                                            {
                                                
                                                    resultado.AddRange(new BsonDocument(nombreElemento, "m2"));

                                            }
                                            else  {
                                                // These enumeration codes get accented,
                                                // space-separated display text: "ESCRITURA_PUBLICA"
                                                // becomes "ESCRITURA PÚBLICA", "CREDITO" becomes
                                                // "CRÉDITO" and "NO_APLICA" becomes "NO APLICA".
                                                // Other values are copied unchanged.
                                                if (nombreElemento.Equals("valorConformeA")){
                                                    if (elemento.Value.ToString().Equals("ESCRITURA_PUBLICA")){
                                                        resultado.AddRange(new BsonDocument(nombreElemento, "ESCRITURA PÚBLICA"));
                                                        
                                                    } else  {
                                                        resultado.AddRange(new BsonDocument(nombreElemento, elemento.Value));
                                                    }
                                                    
                                                } else if (nombreElemento.Equals("formaPago")) {
                                                    if (elemento.Value.ToString().Equals("CREDITO")) {
                                                        resultado.AddRange(new BsonDocument(nombreElemento, "CRÉDITO"));
                                                        
                                                        
                                                    } else if (elemento.Value.ToString().Equals("NO_APLICA")) {
                                                        resultado.AddRange(new BsonDocument(nombreElemento, "NO APLICA"));
                                                        
                                                        
                                                    } else  {
                                                        resultado.AddRange(new BsonDocument(nombreElemento, elemento.Value));
                                                    }
                                                } else  {
                                                    // For any remaining field, a null motivoBaja becomes
                                                    // an empty document, any other null becomes "", and
                                                    // non-null values are copied unchanged.
                                                    if (elemento.Value.IsBsonNull)
                                                    {

                                                        if (nombreElemento.Equals("motivoBaja"))
                                                        {

                                                            resultado.AddRange(new BsonDocument(nombreElemento, new BsonDocument()));

                                                        }
                                                        else
                                                        {
                                                            resultado.AddRange(new BsonDocument(nombreElemento, ""));
                                                        }

                                                    }
                                                    else
                                                    {

                                                        resultado.AddRange(new BsonDocument(nombreElemento, elemento.Value));
                                                    }

                                                }
                                                    

                                            }



                                        }

                                    }

                                }
                            }
                    }

                    }

                }


            }
            return resultado;
        }

        

        /// <summary>
        /// Reports whether all six named sections are present. GetElement throws on a missing name,
        /// and the first missing one returns false.
        /// </summary>
        public bool RequeridosCompletos(BsonDocument documento) {

            string[] arregloRequeridos = { "datosGenerales", "datosCurricularesDeclarante","datosEmpleoCargoComision", "experienciaLaboral", "ingresos", "actividadAnualAnterior"};
            var completo = true;
            for (int i = 0; i < arregloRequeridos.Count();i++)
            {
                try
                {
                    documento.GetElement(arregloRequeridos[i]);

                }
                catch (Exception)
                {
                    completo = false;
                    return false;

                }

            }


            return completo;
        }

        /// <summary>
        /// Returns false for every value of dato.
        /// </summary>
        public bool DatosPublicos(string dato)
        {
          return false;
        }

        /// <summary>
        /// An exclusion-only projection: every field not listed, including _id, is kept. A dotted
        /// path that runs through an array removes that field from each array element, and
        /// datosPareja and datosDependienteEconomico are removed entirely.
        /// </summary>
        public ProjectionDefinition<BsonDocument> NoPublicos()
        {
            return Builders< BsonDocument >.Projection
                .Exclude("datosGenerales.curp")
                .Exclude("datosGenerales.rfc")
                .Exclude("datosGenerales.correoElectronico.personal")
                .Exclude("datosGenerales.telefono")
                .Exclude("datosGenerales.situacionPersonalEstadoCivil")
                .Exclude("datosGenerales.domicilioDeclarante")
                .Exclude("datosGenerales.aclaracionesObservaciones")
                .Exclude("  ")
                .Exclude("datosEmpleoCargoComision.aclaracionesObservaciones")
                .Exclude("datosCurricularesDeclarante.aclaracionesObservaciones")
                .Exclude("experienciaLaboral.aclaracionesObservaciones")
                .Exclude("datosPareja")
                .Exclude("datosDependienteEconomico")
                .Exclude("ingresos.ingresoMensualNetoParejaDependiente")
                .Exclude("ingresos.ingresoAnualNetoParejaDependiente")
                .Exclude("ingresos.aclaracionesObservaciones")
                .Exclude("actividadAnualAnterior.ingresoNetoAnualParejaDependiente")
                .Exclude("actividadAnualAnterior.aclaracionesObservaciones")
                .Exclude("bienesInmuebles.bienInmueble.tercero.tipoPersona")
                .Exclude("bienesInmuebles.bienInmueble.transmisor")
                .Exclude("bienesInmuebles.bienInmueble.datoIdentificacion")
                .Exclude("bienesInmuebles.bienInmueble.domicilioMexico")
                .Exclude("bienesInmuebles.aclaracionesObservaciones")
                .Exclude("vehiculos.vehiculo.numeroSerieRegistro")
                .Exclude("vehiculos.vehiculo.transmisor")
                .Exclude("vehiculos.vehiculo.tercero.tipoPersona")
                .Exclude("vehiculos.vehiculo.lugarRegistro")
                .Exclude("vehiculos.aclaracionesObservaciones")
                .Exclude("bienesMuebles.aclaracionesObservaciones")
                .Exclude("bienesMuebles.bienMueble.transmisor")
                .Exclude("bienesMuebles.bienMueble.tercero.tipoPersona")
                .Exclude("inversiones.aclaracionesObservaciones")
                .Exclude("inversiones.inversion.tercero.tipoPersona")
                .Exclude("inversiones.inversion.numeroCuentaContrato")
                .Exclude("inversiones.inversion.saldoSituacionActual")
                .Exclude("adeudos.aclaracionesObservaciones")
                .Exclude("adeudos.adeudo.numeroCuentaContrato")
                .Exclude("adeudos.adeudo.tercero.tipoPersona")
                .Exclude("adeudos.adeudo.saldoInsolutoSituacionActual")
                .Exclude("adeudos.adeudo.otorganteCredito")
                .Exclude("prestamoOComodato.aclaracionesObservaciones")
                .Exclude("prestamoOComodato.prestamo.tipoBien.inmueble.domicilioMexico")
                .Exclude("prestamoOComodato.prestamo.tipoBien.vehiculo.numeroSerieRegistro")
                .Exclude("prestamoOComodato.prestamo.tipoBien.vehiculo.lugarRegistro")
                .Exclude("prestamoOComodato.prestamo.duenoTitular")
                .Exclude("participacion.aclaracionesObservaciones")
                .Exclude("participacionTomaDecisiones.aclaracionesObservaciones")
                .Exclude("participacionTomaDecisiones.participacion.nombreInstitucion")
                .Exclude("apoyos.aclaracionesObservaciones")
                .Exclude("apoyos.apoyo.tipoPersona")
                .Exclude("apoyos.apoyo.institucionOtorgante")
                .Exclude("clientesPrincipales.aclaracionesObservaciones")
                .Exclude("clientesPrincipales.cliente.clientePrincipal")
                .Exclude("beneficiosPrivados.aclaracionesObservaciones")
                .Exclude("beneficiosPrivados.beneficio.otorgante")
                .Exclude("fideicomisos.aclaracionesObservaciones")
                .Exclude("fideicomisos.fideicomiso.fideicomitente")
                .Exclude("fideicomisos.fideicomiso.fideicomisario")
                .Exclude("strId")
                ;

        }
        /// <summary>
        /// Top-level sections that ObtenerFiltrado copies into declaracion.situacionPatrimonial,
        /// provided they are documents.
        /// </summary>
        public List<string> SituacionPatrimonial()
        {

            List<string> situacionPatrimonial = new List<string>();
            situacionPatrimonial.Add("datosGenerales");
            situacionPatrimonial.Add("datosCurricularesDeclarante");
            situacionPatrimonial.Add("datosEmpleoCargoComision");
            situacionPatrimonial.Add("experienciaLaboral");
            situacionPatrimonial.Add("ingresos");
            situacionPatrimonial.Add("actividadAnualAnterior");
            situacionPatrimonial.Add("bienesInmuebles");
            situacionPatrimonial.Add("vehiculos");
            situacionPatrimonial.Add("bienesMuebles");
            situacionPatrimonial.Add("inversiones");
            situacionPatrimonial.Add("adeudos");
            situacionPatrimonial.Add("prestamoOComodato");

            return situacionPatrimonial;

        }

        /// <summary>
        /// Top-level sections that ObtenerFiltrado copies into declaracion.interes. The same seven
        /// names are counted there for actualizacionConflictoInteres.
        /// </summary>
        public List<string> Interes()
        {

            List<string> interes = new List<string>();
            interes.Add("participacion");
            interes.Add("participacionTomaDecisiones");
            interes.Add("apoyos");
            interes.Add("representacion");
            interes.Add("clientesPrincipales");
            interes.Add("beneficiosPrivados");
            interes.Add("fideicomisos");

            return interes;

        }
    }
}
