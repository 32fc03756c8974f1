/*
 * Names one declaration section, the array field inside it, and its parent group under
 * declaracion.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TorviNix.S1.PDN.Models
{
    public class ObjetosNinguno
    {
        public string Objeto { get; set; }
        public string Array { get; set; }
        public string Tipo { get; set; }
    }
}
