/*
 * Error payload holding a numeric code and message text, both marked required, plus a multi-line
 * text form for debugging.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;

namespace TorviNix.S1.PDN.Models
{
    public class ResError
    {
        [Required]
        [DataMember(Name = "code")]
        public int code { get; set; }

        [Required]
        [DataMember(Name = "message")]
        public string message { get; set; }

        /// <summary>
        /// Writes one indented line per field inside braces; for example, code 404 produces the
        /// line "  Code: 404".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ResError {\n");
            sb.Append("  Code: ").Append(code).Append("\n");
            sb.Append("  Message: ").Append(message).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
    }

}
