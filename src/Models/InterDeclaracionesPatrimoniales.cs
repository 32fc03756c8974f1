/*
 * Untyped paged response holding a pagination object and a list of result objects.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TorviNix.S1.PDN.Models
{
    public class InterDeclaracionesPatrimoniales
    {
        public object pagination { get; set; }
        public List<object> results { get; set; }
    }
}
