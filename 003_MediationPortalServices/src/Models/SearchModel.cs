using System.Collections.Generic;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// One page of search results with the total count of matches.
    /// </summary>
    public class SearchModel<T>
    {
        public List<T> Data { get; set; }
        public int Total { get; set; }
    }
}
