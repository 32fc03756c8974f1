using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;

namespace TorviNix.S1.PDN.Models
{
    /// <summary>
    /// DataMember names set the wire names only for DataContract-based serialisers.
    /// </summary>
    [DataContract]
    public class pagination
    {
        /// <summary>
        /// Gets or Sets PageSize
        /// </summary>
        [Required]
        [DataMember(Name = "pageSize")]
        public int? PageSize { get; set; }

        /// <summary>
        /// Gets or Sets Page
        /// </summary>
        [Required]
        [DataMember(Name = "page")]
        [Range(1, int.MaxValue)]
        public int Page { get; set; }

        /// <summary>
        /// Gets or Sets Total
        /// </summary>
        [Required]
        [DataMember(Name = "totalRows")]
        [Range(1, int.MaxValue)]
        public int Total { get; set; } = 1;

        /// <summary>
        /// Gets or Sets hasNextPage
        /// </summary>
        [Required]
        [DataMember(Name = "hasNextPage")]
        public bool hasNextPage { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class Pagination {\n");
            sb.Append("  PageSize: ").Append(PageSize).Append("\n");
            sb.Append("  Page: ").Append(Page).Append("\n");
            sb.Append("  Total: ").Append(Total).Append("\n");
            sb.Append("  hasNextPage: ").Append(hasNextPage).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
    }

}
