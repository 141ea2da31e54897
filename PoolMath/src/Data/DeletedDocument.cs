using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Record of a deleted document, as listed by deletes/list.
    /// </summary>
    public class DeletedDocument : BaseDocument
    {
        public const string TYPE_NAME = "deleted";

        public override string Type => TYPE_NAME;

        /// <summary>
        /// Id of the document that was deleted.
        /// </summary>
        [JsonProperty("deletedId")]
        public string DeletedId { get; set; }

        /// <summary>
        /// "type" of the document that was deleted, e.g. "pool" or a log type.
        /// </summary>
        [JsonProperty("deletedType")]
        public string DeletedType { get; set; }
    }
}
