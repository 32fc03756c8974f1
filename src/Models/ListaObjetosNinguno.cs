/*
 * Supplies the fixed list of declaration sections that ProcesarPrivados.ObtenerPublicos checks for
 * emptiness. In each entry, Tipo is the group under declaracion, Objeto is the section inside that
 * group and Array is the list inside the section. Together they give the path to a list, and when
 * that list is empty the section gets a ninguno flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TorviNix.S1.PDN.Models
{
    public class ListaObjetosNinguno
    {
        /// <summary>
        /// Builds a new list on every call, so a caller can change the result without affecting
        /// later calls. The order is nine situacionPatrimonial sections followed by seven interes
        /// sections.
        /// </summary>
        public List<ObjetosNinguno> Obtener()
        {
            // datosPareja has an empty Array and is skipped by name in ObtenerPublicos.
            // participacion and participacionTomaDecisiones both point to an array named
            // participacion.
            var objetosNinguno = new List<ObjetosNinguno>() { 
                new ObjetosNinguno() { Objeto = "experienciaLaboral", Array="experiencia", Tipo="situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "datosPareja", Array="", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "datosDependienteEconomico", Array="dependienteEconomico", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "bienesInmuebles", Array="bienInmueble", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "vehiculos", Array="vehiculo", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "bienesMuebles", Array="bienMueble", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "inversiones", Array="inversion", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "adeudos", Array="adeudo", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "prestamoOComodato", Array="prestamo", Tipo = "situacionPatrimonial" },
                new ObjetosNinguno() { Objeto = "participacion", Array="participacion", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "participacionTomaDecisiones", Array="participacion", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "apoyos", Array="apoyo", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "representacion", Array="representacion", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "clientesPrincipales", Array="cliente", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "beneficiosPrivados", Array="beneficio", Tipo = "interes" },
                new ObjetosNinguno() { Objeto = "fideicomisos", Array="fideicomiso", Tipo = "interes" }
            };
            return objetosNinguno;
        }
    }
}
