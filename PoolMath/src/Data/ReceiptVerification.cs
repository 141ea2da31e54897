/*
 * Carries an optional expiration time from a receipt verification; null means no expiration was
 * given.
 */
using System;

namespace PoolMath.Data
{
    public class ReceiptVerification
    {
        public ReceiptVerification()
        {
        }

        public DateTime? Expiration { get; set; }
    }
}
