// Stand-in for a MongoDB server, for running and testing this service here.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoStandIn
{
    /// <summary>
    /// The aggregation stages that the service sends: $addFields with $toString, $match on
    /// top-level fields by equality or $exists, and $project with exclusions only. Any other stage
    /// or operator is an error.
    /// </summary>
    public static class Agregacion
    {
        public static List<BsonDocument> Ejecutar(List<BsonDocument> documentos, BsonArray etapas)
        {
            foreach (var etapa in etapas.Select(e => e.AsBsonDocument))
            {
                var nombre = etapa.GetElement(0).Name;
                var especificacion = etapa[0].AsBsonDocument;
                switch (nombre)
                {
                    case "$addFields":
                        foreach (var documento in documentos)
                        {
                            foreach (var campo in especificacion)
                            {
                                documento[campo.Name] = Evaluar(documento, campo.Value);
                            }
                        }
                        break;
                    case "$match":
                        documentos = documentos.Where(d => especificacion.All(c => Cumple(d, c))).ToList();
                        break;
                    case "$project":
                        foreach (var campo in especificacion)
                        {
                            if (!(campo.Value.IsNumeric || campo.Value.IsBoolean) || campo.Value.ToBoolean())
                            {
                                throw new NotSupportedException("$project supports exclusions only, not '" + campo.Name + "'");
                            }
                            foreach (var documento in documentos)
                            {
                                Excluir(documento, campo.Name.Split('.'), 0);
                            }
                        }
                        break;
                    default:
                        throw new NotSupportedException("Unrecognized pipeline stage name: '" + nombre + "'");
                }
            }
            return documentos;
        }

        private static BsonValue Evaluar(BsonDocument documento, BsonValue expresion)
        {
            if (!expresion.IsBsonDocument || expresion.AsBsonDocument.ElementCount != 1 || expresion.AsBsonDocument.GetElement(0).Name != "$toString"
                || !expresion[0].IsString || !expresion[0].AsString.StartsWith("$"))
            {
                throw new NotSupportedException("Unsupported expression: " + expresion);
            }
            // A missing or null field throws here, whereas MongoDB's $toString gives null for it.
            // Numbers, booleans and dates, which MongoDB converts, also throw here.
            BsonValue valor = documento.GetValue(expresion[0].AsString.Substring(1), BsonNull.Value);
            if (valor.BsonType != BsonType.ObjectId && valor.BsonType != BsonType.String)
            {
                throw new NotSupportedException("Unsupported conversion from " + valor.BsonType + " to string");
            }
            return valor.ToString();
        }

        private static bool Cumple(BsonDocument documento, BsonElement condicion)
        {
            if (condicion.Name.StartsWith("$") || condicion.Name.Contains('.'))
            {
                throw new NotSupportedException("$match supports top-level fields only, not '" + condicion.Name + "'");
            }
            var valor = condicion.Value;
            if (valor.IsBsonDocument && valor.AsBsonDocument.Names.Any(n => n.StartsWith("$")))
            {
                if (valor.AsBsonDocument.ElementCount != 1 || !valor.AsBsonDocument.Contains("$exists"))
                {
                    throw new NotSupportedException("Unsupported query operator in " + valor);
                }
                return documento.Contains(condicion.Name) == valor["$exists"].ToBoolean();
            }
            // An array field is compared as a whole, so it does not match a scalar that is one of
            // its elements, unlike a MongoDB equality match.
            return documento.GetValue(condicion.Name, BsonNull.Value).CompareTo(valor) == 0;
        }

        private static void Excluir(BsonValue valor, string[] partes, int indice)
        {
            if (valor.IsBsonArray)
            {
                foreach (var elemento in valor.AsBsonArray)
                {
                    Excluir(elemento, partes, indice);
                }
            }
            else if (valor.IsBsonDocument)
            {
                var documento = valor.AsBsonDocument;
                if (indice == partes.Length - 1)
                {
                    documento.Remove(partes[indice]);
                }
                else if (documento.TryGetValue(partes[indice], out var hijo))
                {
                    Excluir(hijo, partes, indice + 1);
                }
            }
        }
    }
}
