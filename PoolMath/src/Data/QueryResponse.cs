/*
 * Wraps one page of query results plus a continuation token string; both start null.
 */
using System.Collections.Generic;

namespace PoolMath.Data
{
    public class QueryResponse<T>
    {
        public IEnumerable<T> Results { get; set; }

        public string ContinuationToken { get; set; }
    }
}
