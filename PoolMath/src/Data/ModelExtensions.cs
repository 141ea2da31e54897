using Newtonsoft.Json;

namespace PoolMath.Data
{
    public static class ModelExtensions
    {
        /// <summary>
        /// A copy made through JSON, so it has every persisted value and shares no object with
        /// the original. Logs keep their concrete type. Dirty-state snapshots are not copied.
        /// </summary>
        public static T DeepCopy<T>(this T source) where T : BaseModel
        {
            if (source == null)
            {
                return null;
            }

            var json = JsonConvert.SerializeObject(source);
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
