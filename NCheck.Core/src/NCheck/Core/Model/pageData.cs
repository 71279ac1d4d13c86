/*
 * Wraps one page of a paged JSON result: its items, page number, page size and page count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    public class PageData<T>
    {
        /// <summary>
        /// Holds only the current page's items.
        /// </summary>
        [JsonProperty("data")]
        public List<T> Data { get; set; }
        [JsonProperty("pageNumber")]
        public int PageNumber { get; set; }
        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }
    }
}
