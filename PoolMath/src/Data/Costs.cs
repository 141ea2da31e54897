using System.Collections.Generic;
using System.Linq;

namespace PoolMath.Data
{
    public static class Costs
    {
        static readonly List<string> liquidUnits = new List<string> { "gal", "L", "floz", "mL" };
        static readonly List<string> dryUnits = new List<string> { "lbs", "kg", "oz", "g" };

        /// <summary>
        /// The built-in expense kinds, used until a list is fetched from the backend. "fc-bleach"
        /// asks for the bleach strength and "misc" for a description.
        /// </summary>
        public static readonly List<CostType> Types = new List<CostType>
        {
            Chemical("fc-bleach", "Bleach / Liquid Chlorine", liquidUnits),
            Chemical("fc-trichlor", "Trichlor", dryUnits),
            Chemical("fc-calhypo", "Cal-Hypo", dryUnits),
            Chemical("ph-acid", "Muriatic Acid", liquidUnits),
            Chemical("ph-dryacid", "Dry Acid", dryUnits),
            Chemical("ph-up", "Borax / Soda Ash", dryUnits),
            Chemical("ta-bakingsoda", "Baking Soda", dryUnits),
            Chemical("ch-calcium", "Calcium Chloride", dryUnits),
            Chemical("cya-stabilizer", "Stabilizer (CYA)", dryUnits),
            Chemical("salt", "Salt", dryUnits),
            Chemical("borates", "Borates", dryUnits),
            Chemical("algaecide", "Algaecide / Polyquat", liquidUnits),
            Kind("test-kit", "Test Kit / Reagents", CostTypeCategory.CHEMICALS),
            Kind("equipment", "Equipment", CostTypeCategory.EQUIPMENT),
            Kind("parts", "Parts / Repairs", CostTypeCategory.EQUIPMENT),
            Kind("service", "Pool Service", CostTypeCategory.SERVICE),
            Kind("electricity", "Electricity", CostTypeCategory.UTILITIES, "kWh"),
            Kind("water", "Water", CostTypeCategory.UTILITIES, "gal", "L"),
            Kind("gas", "Gas / Heating", CostTypeCategory.UTILITIES, "therms"),
            Kind("misc", "Miscellaneous", CostTypeCategory.OTHER)
        };

        /// <summary>
        /// The type with this id in types, or null when there is none (or no id).
        /// </summary>
        public static CostType GetType(IEnumerable<CostType> types, string id)
        {
            if (types == null || string.IsNullOrEmpty(id))
            {
                return null;
            }

            return types.FirstOrDefault(t => t?.Id == id);
        }

        /// <summary>
        /// Display name of a category.
        /// </summary>
        public static string GetCategory(CostTypeCategory category)
        {
            switch (category)
            {
                case CostTypeCategory.CHEMICALS:
                    return "Chemicals";
                case CostTypeCategory.EQUIPMENT:
                    return "Equipment";
                case CostTypeCategory.SERVICE:
                    return "Service";
                case CostTypeCategory.UTILITIES:
                    return "Utilities";
                default:
                    return "Other";
            }
        }

        static CostType Chemical(string id, string name, List<string> units) =>
            Kind(id, name, CostTypeCategory.CHEMICALS, units.ToArray());

        static CostType Kind(string id, string name, CostTypeCategory category, params string[] units) =>
            new CostType
            {
                Id = id,
                Name = name,
                Category = category,
                TrackAmount = units.Length > 0,
                MeasurementUnits = units.ToList()
            };
    }
}
