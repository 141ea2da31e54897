/*
 * Static reference tables turn the program's enums into display items that carry a string Key and
 * a Name, plus a Category, State, Unit or Abbreviation where needed, and a few methods read them.
 * The tables come in two layers. ChemicalAdditionTypes lists every product, while narrower tables
 * for sanitizers, pH up, pH down, stabilizer, calcium and borates hold their own enums. The
 * GetAdditionType overloads convert a choice from one of those enums into the shared
 * ChemicalAdditionType, which GetChemicalAdditionType can then resolve to its master entry. Value
 * lookups scan an array in order and return the first match or null. GetSuggestedValues stands
 * apart from the tables: it derives free-chlorine levels from a CYA reading and copies fixed CH,
 * TA and CYA bands into a new SuggestedValues object.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace PoolMath
{
    /// <summary>
    /// Holds only static tables, static methods and nested types, so nothing here depends on an
    /// instance. Outside code names the nested types as ChemicalTypes.EnumItem,
    /// ChemicalTypes.SuggestedValues and ChemicalTypes.ChemicalState. None of the array fields is
    /// readonly, and every caller shares the same arrays and items. Assigning a new array or
    /// editing an item therefore changes what every later lookup sees.
    /// </summary>
    public class ChemicalTypes
    {
        /// <summary>
        /// Two temperature choices, one for Units.US and one for Units.Metric. Units.Imperial has
        /// no entry here, so a search of this array by Value for Imperial finds nothing, and the
        /// caller has to pick a fallback.
        /// </summary>
        public static EnumItem<Units>[] TemperatureUnits = new EnumItem<Units>[]
        {
            new EnumItem<Units>
            {
                // Key is the string id for the choice. Name is the label shown, including the
                // degree sign.
                Key = "degrees_f",
                Name = "ºF",
                Value = Units.US
            },
            new EnumItem<Units>
            {
                Key = "degrees_c",
                Name = "ºC",
                Value = Units.Metric
            }
        };


        /// <summary>
        /// There is exactly one entry for each of US, Metric and Imperial, which lets
        /// GetVolumeUnits return a single item for each of them. A second entry with an existing
        /// Value could never be returned by that method, because its scan stops at the first match.
        /// </summary>
        public static EnumItem<Units>[] VolumeUnits = new EnumItem<Units>[]
        {
            new EnumItem<Units>
            {
                // These volume Keys differ from the liquid Keys in UnitsOfMeasurement, where
                // gallons is "gal" and liters is "l". A Key taken from one table is therefore not
                // found in the other.
                Key = "gallons",
                Name = "Gallons",
                Value = Units.US
            },
            new EnumItem<Units>
            {
                Key = "liters",
                Name = "Liters",
                Value = Units.Metric
            },
            new EnumItem<Units>
            {
                Key = "imp_gal",
                Name = "Imp gal",
                Value = Units.Imperial
            }
        };


        /// <summary>
        /// Returns the first volume unit whose Value matches, or null when none does. Callers must
        /// handle null.
        /// </summary>
        public static EnumItem<Units> GetVolumeUnits(Units units)
        {
            // Scans in array order. For Units.Metric it checks "gallons" first and returns the
            // "liters" item on the second step.
            foreach(var unit in ChemicalTypes.VolumeUnits)
            {
                // Enum values compare by their underlying number, so an integer cast to Units that
                // matches no listed Value never passes this test.
                if (unit.Value == units)
                    return unit;
            }

            // Reached only when no entry matches. Reading Name or Key from this null result throws
            // NullReferenceException.
            return null;
        }

        /// <summary>
        /// Master list of every addible product, grouped by Category. Keys are not unique here:
        /// "borax" appears under both "ph Up" and "Borates" with the same Value, so lookups by Key
        /// or by Value find the first of the two.
        /// </summary>
        public static EnumItem<ChemicalAdditionType>[] ChemicalAdditionTypes = new EnumItem<ChemicalAdditionType>[]
        {
            // Sanitizers
            new EnumItem<ChemicalAdditionType>
            {
                // Entries are grouped by Category in declaration order, and each narrower table
                // below reuses the Keys of one group; for example, PhDownTypes uses the pH Down
                // Keys. The value lookup stops at the first match, so reordering the groups can
                // change which of two duplicate entries it returns.
                Key = "bleach",
                Name = "Bleach",
                Value = ChemicalAdditionType.Bleach,
                Category = "Sanitizer",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "trichlor",
                Name = "Trichlor",
                Value = ChemicalAdditionType.Trichlor,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "dichlor",
                Name = "Dichlor",
                Value = ChemicalAdditionType.Dichlor,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calhypo_48",
                Name = "48% Cal-Hypo",
                Value = ChemicalAdditionType.CalHypo48,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calhypo_53",
                Name = "53% Cal-Hypo",
                Value = ChemicalAdditionType.CalHypo53,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calhypo_65",
                Name = "65% Cal-Hypo",
                Value = ChemicalAdditionType.CalHypo65,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calhypo_73",
                Name = "73% Cal-Hypo",
                Value = ChemicalAdditionType.CalHypo73,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "lithium_hypo",
                Name = "Lithium Hypo",
                Value = ChemicalAdditionType.LithiumHypo,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "chlorine_gas",
                Name = "Chlorine Gas",
                Value = ChemicalAdditionType.ChlorineGas,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "salt",
                Name = "Salt",
                Value = ChemicalAdditionType.Salt,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "swg",
                Name = "SWG",
                Value = ChemicalAdditionType.SWG,
                Category = "Sanitizer",
                State = ChemicalState.Solid
            },

            // pH Down
            new EnumItem<ChemicalAdditionType>
            {
                Key = "dry_acid",
                Name = "Dry Acid",
                Value = ChemicalAdditionType.DryAcid,
                Category = "pH Down",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "muriatic_15",
                Name = "14.5% Muriatic Acid",
                Value = ChemicalAdditionType.MuriaticAcid14,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "baume_10",
                Name = "15.7% (10º Be) Muriatic Acid",
                Value = ChemicalAdditionType.Baume15,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "baume_18",
                Name = "28.3% (18º Be) Muriatic Acid",
                Value = ChemicalAdditionType.Baume28,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "muriatic_29",
                Name = "29% Muriatic Acid",
                Value = ChemicalAdditionType.MuriaticAcid29,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "baume_20",
                Name = "31.45% (20º Be) Muriatic Acid",
                Value = ChemicalAdditionType.Baume31,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "muriatic_32",
                Name = "31.45% Muriatic Acid",
                Hidden = true,
                Value = ChemicalAdditionType.MuriaticAcid31,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "baume_22",
                Name = "34.6%  (22º Be) Muriatic Acid",
                Value = ChemicalAdditionType.Baume34,
                Category = "pH Down",
                State = ChemicalState.Liquid
            },


            // pH Up
            new EnumItem<ChemicalAdditionType>
            {
                Key = "borax",
                Name = "Borax (20 Mule)",
                Value = ChemicalAdditionType.Borax,
                Category = "ph Up",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "soda_ash",
                Name = "Soda Ash / Washing Soda",
                Value = ChemicalAdditionType.SodaAsh,
                Category = "ph Up",
                State = ChemicalState.Solid
            },

            // CYA
            new EnumItem<ChemicalAdditionType>
            {
                Key = "stabilizer_dry",
                Name = "Dry Stabilizer",
                Value = ChemicalAdditionType.DryStabilizer,
                Category = "Stabilizer",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "stabilizer_liquid",
                Name = "Liquid Stabilizer",
                Value = ChemicalAdditionType.LiquidStabilizer,
                Category = "Stabilizer",
                State = ChemicalState.Liquid
            },

            // Calcium Hardness
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calc_chloride",
                Name = "Calcium Chloride",
                Value = ChemicalAdditionType.CalciumChloride,
                Category = "Calcium Hardness",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "calc_chloride_di",
                Name = "Calcium Chloride Dihydrate",
                Value = ChemicalAdditionType.CalciumChlorideDihydrate,
                Category = "Calcium Hardness",
                State = ChemicalState.Solid
            },

            // Total Alkalinity
            new EnumItem<ChemicalAdditionType>
            {
                Key = "baking_soda",
                Name = "Baking Soda",
                Value = ChemicalAdditionType.BakingSoda,
                Category = "Total Alkalinity",
                State = ChemicalState.Solid
            },

            // Borates
            new EnumItem<ChemicalAdditionType>
            {
                Key = "borax",
                Name = "Borax",
                Value = ChemicalAdditionType.Borax,
                Category = "Borates",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "boric_acid",
                Name = "Boric Acid",
                Value = ChemicalAdditionType.BoricAcid,
                Category = "Borates",
                State = ChemicalState.Solid
            },
            new EnumItem<ChemicalAdditionType>
            {
                Key = "tetraborate_pentahydrate",
                Name = "Tetraborate Pentahydrate",
                Value = ChemicalAdditionType.TetraboratePentahydrate,
                Category = "Borates",
                State = ChemicalState.Solid
            },

            // Other
            new EnumItem<ChemicalAdditionType>
            {
                Key = "polyquat",
                Name = "Polyquat / Algaecide",
                Value = ChemicalAdditionType.Polyquat,
                Category = "Other",
                State = ChemicalState.Liquid
            }
        };

        /// <summary>
        /// Returns the first entry whose Value matches, or null when none does. Borax appears
        /// twice, under "ph Up" and under "Borates", so this always returns the "ph Up" entry with
        /// the name "Borax (20 Mule)".
        /// </summary>
        public static EnumItem<ChemicalAdditionType> GetChemicalAdditionType(ChemicalAdditionType chemicalType)
        {
            // Walks ChemicalAdditionTypes from the start. For ChemicalAdditionType.SodaAsh it
            // passes the sanitizers, the pH Down entries and the first borax entry before it
            // returns the "Soda Ash / Washing Soda" item.
            foreach (var type in ChemicalTypes.ChemicalAdditionTypes)
            {
                // Hidden is not checked, so a value whose only entry is hidden, such as
                // MuriaticAcid31, still resolves to that entry.
                if (type.Value == chemicalType)
                    return type;
            }

            // Reached only when no entry carries the value. Every value that the GetAdditionType
            // overloads can return has an entry in the master list, so their results always
            // resolve here.
            return null;
        }

        /// <summary>
        /// Sanitizers offered for selection. Salt is listed in ChemicalAdditionTypes but has no
        /// entry here.
        /// </summary>
        public static EnumItem<SanitizerType>[] SanitizerTypes = new EnumItem<SanitizerType>[]
        {
            new EnumItem<SanitizerType>
            {
                // Keys and Names match the Sanitizer group of ChemicalAdditionTypes one for one,
                // except that salt has no entry. Each Value is a SanitizerType, so it must go
                // through GetAdditionType(SanitizerType) before it can be looked up in the master
                // list.
                Key = "bleach",
                Name = "Bleach",
                Value = SanitizerType.Bleach,
                State = ChemicalState.Liquid
            },
            new EnumItem<SanitizerType>
            {
                Key = "trichlor",
                Name = "Trichlor",
                Value = SanitizerType.Trichlor,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "dichlor",
                Name = "Dichlor",
                Value = SanitizerType.Dichlor,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "calhypo_48",
                Name = "48% Cal-Hypo",
                Value = SanitizerType.CalHypo48,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "calhypo_53",
                Name = "53% Cal-Hypo",
                Value = SanitizerType.CalHypo53,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "calhypo_65",
                Name = "65% Cal-Hypo",
                Value = SanitizerType.CalHypo65,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "calhypo_73",
                Name = "73% Cal-Hypo",
                Value = SanitizerType.CalHypo73,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "lithium_hypo",
                Name = "Lithium Hypo",
                Value = SanitizerType.LithiumHypo,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "chlorine_gas",
                Name = "Chlorine Gas",
                Value = SanitizerType.ChlorineGas,
                State = ChemicalState.Solid
            },
            new EnumItem<SanitizerType>
            {
                Key = "swg",
                Name = "SWG",
                Value = SanitizerType.SWG,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Maps a sanitizer to its addition type. SWG has no case of its own and falls to the
        /// default, so it maps to Bleach, as does any unlisted value.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType(SanitizerType type)
        {
            // Each listed case returns the ChemicalAdditionType of the same name. For example,
            // SanitizerType.CalHypo65 becomes ChemicalAdditionType.CalHypo65, which
            // GetChemicalAdditionType resolves to the Solid "65% Cal-Hypo" entry.
            switch (type)
            {
                case SanitizerType.Bleach:
                    return ChemicalAdditionType.Bleach;

                case SanitizerType.CalHypo48:
                    return ChemicalAdditionType.CalHypo48;

                case SanitizerType.CalHypo53:
                    return ChemicalAdditionType.CalHypo53;

                case SanitizerType.CalHypo65:
                    return ChemicalAdditionType.CalHypo65;

                case SanitizerType.CalHypo73:
                    return ChemicalAdditionType.CalHypo73;

                case SanitizerType.ChlorineGas:
                    return ChemicalAdditionType.ChlorineGas;

                case SanitizerType.Dichlor:
                    return ChemicalAdditionType.Dichlor;

                case SanitizerType.LithiumHypo:
                    return ChemicalAdditionType.LithiumHypo;

                case SanitizerType.Trichlor:
                    return ChemicalAdditionType.Trichlor;

                default:
                    // Because SWG lands here, resolving the result gives the "Bleach" entry, with
                    // Liquid state, rather than the "SWG" entry of the master list. No
                    // GetAdditionType overload returns ChemicalAdditionType.SWG.
                    return ChemicalAdditionType.Bleach;
            }
        }

        /// <summary>
        /// Keys and Names repeat the "ph Up" group of ChemicalAdditionTypes, including the "Borax
        /// (20 Mule)" label. Both items are Solid.
        /// </summary>
        public static EnumItem<PhUpType>[] PhUpTypes = new EnumItem<PhUpType>[]
        {
            new EnumItem<PhUpType>
            {
                Key = "borax",
                Name = "Borax (20 Mule)",
                Value = PhUpType.Borax,
                State = ChemicalState.Solid
            },
            new EnumItem<PhUpType>
            {
                Key = "soda_ash",
                Name = "Soda Ash / Washing Soda",
                Value = PhUpType.SodaAsh,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Only SodaAsh is matched explicitly. Borax and any other value return Borax.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType(PhUpType type)
        {
            switch (type)
            {
                // SodaAsh is the only value that maps to something other than Borax.
                case PhUpType.SodaAsh:
                    return ChemicalAdditionType.SodaAsh;

                default:
                    // Borax chosen here and Borax chosen through GetAdditionType(BoratesType) both
                    // become ChemicalAdditionType.Borax. Once mapped, the two choices cannot be
                    // told apart, and both resolve to the "ph Up" entry.
                    return ChemicalAdditionType.Borax;
            }
        }

        /// <summary>
        /// Uses the same Keys as the matching pH Down entries in ChemicalAdditionTypes but
        /// different display names. MuriaticAcid31 has no entry here.
        /// </summary>
        public static EnumItem<PhDownType>[] PhDownTypes = new EnumItem<PhDownType>[]
        {
            new EnumItem<PhDownType>
            {
                // The order differs from the pH Down group of ChemicalAdditionTypes: Baume
                // strengths come first, then the plain muriatic strengths, then dry acid, so any
                // list built from this array shows that order. The number in each Baume Key is the
                // Baume degree, while the number in the enum name is the acid percentage.
                Key = "baume_10",
                Name = "15.7%  - 10º Baume",
                Value = PhDownType.Baume15,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "baume_18",
                Name = "28.3%  - 18º Baume",
                Value = PhDownType.Baume28,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "baume_20",
                Name = "31.45% - 20º Baume",
                Value = PhDownType.Baume31,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "baume_22",
                Name = "34.6%  - 22º Baume",
                Value = PhDownType.Baume34,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "muriatic_15",
                Name = "14.5% Muriatic Acid",
                Value = PhDownType.MuriaticAcid14,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "muriatic_29",
                Name = "29% Muriatic Acid",
                Value = PhDownType.MuriaticAcid29,
                State = ChemicalState.Liquid
            },
            new EnumItem<PhDownType>
            {
                Key = "dry_acid",
                Name = "Dry Acid",
                Value = PhDownType.DryAcid,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Any value without a case of its own, including unknown ones, maps to DryAcid.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType(PhDownType type)
        {
            // Every case returns the ChemicalAdditionType of the same name. For example,
            // PhDownType.Baume28 becomes ChemicalAdditionType.Baume28, whose master entry has Key
            // "baume_18" and the name "28.3% (18º Be) Muriatic Acid".
            switch (type)
            {
                case PhDownType.Baume15:
                    return ChemicalAdditionType.Baume15;

                case PhDownType.Baume28:
                    return ChemicalAdditionType.Baume28;           

                case PhDownType.Baume31:
                    return ChemicalAdditionType.Baume31;           

                case PhDownType.Baume34:
                    return ChemicalAdditionType.Baume34;          

                case PhDownType.DryAcid:
                    return ChemicalAdditionType.DryAcid;           

                case PhDownType.MuriaticAcid14:
                    return ChemicalAdditionType.MuriaticAcid14;           

                case PhDownType.MuriaticAcid29:
                    return ChemicalAdditionType.MuriaticAcid29;

                default:
                    // For a value with no case above, the result resolves to the Solid "Dry Acid"
                    // entry, even though every other item in PhDownTypes is Liquid.
                    return ChemicalAdditionType.DryAcid;
            }
        }

        /// <summary>
        /// Keys and Names match the Stabilizer group of ChemicalAdditionTypes. The two items differ
        /// in State: Solid for dry and Liquid for liquid.
        /// </summary>
        public static EnumItem<CyaType>[] CyaTypes = new EnumItem<CyaType>[]
        {
            new EnumItem<CyaType>
            {
                Key = "stabilizer_dry",
                Name = "Dry Stabilizer",
                Value = CyaType.DryStabilizer,
                State = ChemicalState.Solid
            },
            new EnumItem<CyaType>
            {
                Key = "stabilizer_liquid",
                Name = "Liquid Stabilizer",
                Value = CyaType.LiquidStabilizer,
                State = ChemicalState.Liquid
            }
        };

        /// <summary>
        /// Unknown values map to DryStabilizer.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType(CyaType type)
        {
            // For example, CyaType.LiquidStabilizer becomes ChemicalAdditionType.LiquidStabilizer,
            // which resolves to the "Liquid Stabilizer" entry with Liquid state.
            switch (type)
            {
                case CyaType.DryStabilizer:
                    return ChemicalAdditionType.DryStabilizer;

                case CyaType.LiquidStabilizer:
                    return ChemicalAdditionType.LiquidStabilizer;

                default:
                    return ChemicalAdditionType.DryStabilizer;
            }
        }

        /// <summary>
        /// Keys and Names match the Calcium Hardness group of ChemicalAdditionTypes, and both items
        /// are Solid.
        /// </summary>
        public static EnumItem<CalciumHardnessType>[] CalciumHardnessTypes = new EnumItem<CalciumHardnessType>[]
        {
            new EnumItem<CalciumHardnessType>
            {
                Key = "calc_chloride",
                Name = "Calcium Chloride",
                Value = CalciumHardnessType.CalciumChloride,
                State = ChemicalState.Solid
            },
            new EnumItem<CalciumHardnessType>
            {
                Key = "calc_chloride_di",
                Name = "Calcium Chloride Dihydrate",
                Value = CalciumHardnessType.CalciumChlorideDihydrate,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Unknown values map to CalciumChloride.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType (CalciumHardnessType type)
        {
            // For example, CalciumHardnessType.CalciumChlorideDihydrate becomes
            // ChemicalAdditionType.CalciumChlorideDihydrate, which resolves to the "Calcium
            // Chloride Dihydrate" entry.
            switch (type)
            {
                case CalciumHardnessType.CalciumChloride:
                    return ChemicalAdditionType.CalciumChloride;

                case CalciumHardnessType.CalciumChlorideDihydrate:
                    return ChemicalAdditionType.CalciumChlorideDihydrate;

                default:
                    return ChemicalAdditionType.CalciumChloride;
            }
        }

        /// <summary>
        /// Its single entry shares the Key "baking_soda" with the Total Alkalinity group of
        /// ChemicalAdditionTypes.
        /// </summary>
        public static EnumItem<TotalAlkalinityType>[] TotalAlkalinityTypes = new EnumItem<TotalAlkalinityType>[]
        {
            new EnumItem<TotalAlkalinityType>
            {
                Key = "baking_soda",
                Name = "Baking Soda",
                Value = TotalAlkalinityType.BakingSoda,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Keys match the Borates group of ChemicalAdditionTypes. The borax item here is named
        /// "Borax", like that Borates entry, while the pH Up tables use "Borax (20 Mule)".
        /// </summary>
        public static EnumItem<BoratesType>[] BoratesTypes = new EnumItem<BoratesType>[]
        {
            new EnumItem<BoratesType>
            {
                Key = "borax",
                Name = "Borax",
                Value = BoratesType.Borax,
                State = ChemicalState.Solid
            },
            new EnumItem<BoratesType>
            {
                Key = "boric_acid",
                Name = "Boric Acid",
                Value = BoratesType.BoricAcid,
                State = ChemicalState.Solid
            },
            new EnumItem<BoratesType>
            {
                Key = "tetraborate_pentahydrate",
                Name = "Tetraborate Pentahydrate",
                Value = BoratesType.TetraboratePentahydrate,
                State = ChemicalState.Solid
            }
        };

        /// <summary>
        /// Unknown values map to Borax.
        /// </summary>
        public static ChemicalAdditionType GetAdditionType(BoratesType type)
        {
            // For example, BoratesType.BoricAcid becomes ChemicalAdditionType.BoricAcid and
            // resolves to the "Boric Acid" entry.
            switch (type)
            {
                case BoratesType.Borax:
                    return ChemicalAdditionType.Borax;

                case BoratesType.BoricAcid:
                    return ChemicalAdditionType.BoricAcid;

                case BoratesType.TetraboratePentahydrate:
                    return ChemicalAdditionType.TetraboratePentahydrate;

                default:
                    return ChemicalAdditionType.Borax;
            }
        }

        /// <summary>
        /// Ml* values are metric-tagged jug sizes, some of which are labeled in ounces. Oz* values
        /// are US-tagged. The same label, such as "30  oz", appears under both units with different
        /// Values.
        /// </summary>
        public static EnumItem<BleachJugSize>[] BleachJugSizes = new EnumItem<BleachJugSize>[]
        {            
            new EnumItem<BleachJugSize>
            {
                // Jug items set no Key, so Key is null for all of them, and lookups have to go by
                // Value, Name or Unit. Names keep padded spacing such as "2.0  liters", and
                // EnumItem.Equals compares Name exactly, so changing the spacing makes an item
                // unequal to one built from the old text. Filtering by Unit gives seven Metric
                // items and seven US items.
                Name = "2.0  liters",
                Value = BleachJugSize.Ml2000,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "2.85 liters",
                Value = BleachJugSize.Ml2850,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "3.6  liters",
                Value = BleachJugSize.Ml3600,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "5.0  liters",
                Value = BleachJugSize.Ml5000,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "30  oz",
                Value = BleachJugSize.Ml887,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "64  oz",
                Value = BleachJugSize.Ml1893,
                Unit = Units.Metric
            },
            new EnumItem<BleachJugSize>
            {
                Name = "121 oz",
                Value = BleachJugSize.Ml3578,
                Unit = Units.Metric
            },

            // Oz bleach
            new EnumItem<BleachJugSize>
            {
                Name = "30  oz",
                Value = BleachJugSize.Oz30,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "64  oz",
                Value = BleachJugSize.Oz64,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "96  oz",
                Value = BleachJugSize.Oz96,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "121 oz",
                Value = BleachJugSize.Oz121,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "128 oz",
                Value = BleachJugSize.Oz128,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "174 oz",
                Value = BleachJugSize.Oz174,
                Unit = Units.US
            },
            new EnumItem<BleachJugSize>
            {
                Name = "182 oz",
                Value = BleachJugSize.Oz182,
                Unit = Units.US
            }
        };

        public static EnumItem<BleachJugSize>[] BleachJugSizesOz = new EnumItem<BleachJugSize>[]
        {
           
        };

        /// <summary>
        /// Build items set only Name and Value. GetSuggestedValues has a case for each of these
        /// three Values.
        /// </summary>
        public static EnumItem<PoolBuildType>[] PoolBuildTypes = new EnumItem<PoolBuildType>[]
        {
            new EnumItem<PoolBuildType>
            {
                Name = "Vinyl",
                Value = PoolBuildType.Vinyl
            },
            new EnumItem<PoolBuildType>
            {
                Name = "Plaster",
                Value = PoolBuildType.Plaster
            },
            new EnumItem<PoolBuildType>
            {
                Name = "Fiberglass",
                Value = PoolBuildType.Fiberglass
            }
        };

        /// <summary>
        /// GetSuggestedValues checks only for SWG, so Bleach and any other chemistry value take its
        /// non-SWG paths.
        /// </summary>
        public static EnumItem<PoolChemistryType>[] PoolChemistryTypes = new EnumItem<PoolChemistryType>[]
        {
            new EnumItem<PoolChemistryType>
            {
                Name = "Bleach",
                Value = PoolChemistryType.Bleach
            },
            new EnumItem<PoolChemistryType>
            {
                Name = "SWG",
                Value = PoolChemistryType.SWG
            }
        };

        /// <summary>
        /// "oz" is the Abbreviation for both Ounces (solid) and FluidOunces (liquid). State is what
        /// tells them apart, and the Keys "oz" and "floz" stay distinct.
        /// </summary>
        public static EnumItem<UnitOfMeasurement>[] UnitsOfMeasurement = new EnumItem<UnitOfMeasurement>[]
        {
            new EnumItem<UnitOfMeasurement>
            {
                // Each State and Unit pair has exactly two items, a small unit and a large one:
                // Solid Metric gives g and kg, Solid US gives oz and lbs, Liquid Metric gives mL
                // and L, and Liquid US gives fluid ounces and gallons. Filtering on both State and
                // Unit therefore always yields a pair. The Abbreviation is not always the Key:
                // "ml" displays as "mL" and "l" as "L".
                Key = "g",
                Name = "Grams",
                Abbreviation = "g",
                Value = UnitOfMeasurement.Grams,
                State = ChemicalState.Solid,
                Unit = Units.Metric
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "kg",
                Name = "Kilograms",
                Abbreviation = "kg",
                Value = UnitOfMeasurement.Kilograms,
                State = ChemicalState.Solid,
                Unit = Units.Metric
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "oz",
                Name = "Ounces",
                Abbreviation = "oz",
                Value = UnitOfMeasurement.Ounces,
                State = ChemicalState.Solid,
                Unit = Units.US
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "lbs",
                Name = "Pounds",
                Abbreviation = "lbs",
                Value = UnitOfMeasurement.Pounds,
                State = ChemicalState.Solid,
                Unit = Units.US
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "ml",
                Name = "Milliliters",
                Abbreviation = "mL",
                Value = UnitOfMeasurement.Milliliters,
                State = ChemicalState.Liquid,
                Unit = Units.Metric
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "l",
                Name = "Liters",
                Abbreviation = "L",
                Value = UnitOfMeasurement.Liters,
                State = ChemicalState.Liquid,
                Unit = Units.Metric
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "floz",
                Name = "Fluid Ounces",
                Abbreviation = "oz",
                Value = UnitOfMeasurement.FluidOunces,
                State = ChemicalState.Liquid,
                Unit = Units.US
            },
            new EnumItem<UnitOfMeasurement>
            {
                Key = "gal",
                Name = "Gallons",
                Abbreviation = "gal",
                Value = UnitOfMeasurement.Gallons,
                State = ChemicalState.Liquid,
                Unit = Units.US
            },
        };

        /// <summary>
        /// Includes a None entry so that a "no level" choice still resolves to a display item.
        /// </summary>
        public static EnumItem<ChemicalLevelType>[] ChemicalLevelTypes = new EnumItem<ChemicalLevelType>[]
{
            new EnumItem<ChemicalLevelType>
            {
                // Each Value appears once. Abbreviations are upper case except "pH", and Keys are
                // short lower-case ids.
                Key = "fc",
                Name = "Free Chlorine",
                Value = ChemicalLevelType.FreeChlorine,
                Abbreviation = "FC"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "ph",
                Name = "pH",
                Value = ChemicalLevelType.Ph,
                Abbreviation = "pH"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "ta",
                Name = "Total Alkalinity",
                Value = ChemicalLevelType.TotalAlkalinity,
                Abbreviation = "TA"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "ch",
                Name = "Calcium Hardness",
                Value = ChemicalLevelType.CalciumHardness,
                Abbreviation = "CH"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "cya",
                Name = "Cya",
                Value = ChemicalLevelType.Cya,
                Abbreviation = "CYA"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "salt",
                Name = "Salt",
                Value = ChemicalLevelType.Salt,
                Abbreviation = "SALT"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "bor",
                Name = "Borates",
                Value = ChemicalLevelType.Borates,
                Abbreviation = "BOR"
            },
            new EnumItem<ChemicalLevelType>
            {
                Key = "na",
                Name = "N/A",
                Value = ChemicalLevelType.None,
                Abbreviation = "N/A"
            }
};

        /// <summary>
        /// Returns the first level type whose Value matches, or null when none does.
        /// ChemicalLevelType.None has its own "N/A" entry, so it does not return null.
        /// </summary>
        public static EnumItem<ChemicalLevelType> GetChemicalLevelType(ChemicalLevelType levelType)
        {
            // Same first-match scan as the other getters. Since each Value is listed once, the
            // first match is also the only one.
            foreach (var type in ChemicalTypes.ChemicalLevelTypes)
            {
                if (type.Value == levelType)
                    return type;
            }

            // Reached only for a ChemicalLevelType that is none of the eight listed values.
            return null;
        }

        /// <summary>
        /// Builds suggested low, ideal, high and target water-chemistry values from the pool
        /// surface, the sanitizing method and the current CYA. FC values scale with cya. pH is the
        /// same for every input. CH, TA and CYA ranges come from fixed tables picked by buildType
        /// and chemistryType.
        /// </summary>
        public static SuggestedValues GetSuggestedValues(PoolBuildType buildType, PoolChemistryType chemistryType, double cya)
        {
            // The pH bounds do not depend on any argument. The ideal band of 7.6 to 7.8 lies
            // inside 7.2 to 8, and the target sits at the low edge of the ideal band.
            var ret = new SuggestedValues
            {
                PhMax = 8,
                PhMin = 7.2,
                PhIdealMax = 7.8,
                PhIdealMin = 7.6,
                PhTarget = 7.6
            };

            // Percentage of CYA used only for FreeChlorineMin below. SWG lowers it from 7.5% to
            // 4.5%.
            var percentToConvert = 0.075;

            // Only SWG lowers the rate. Bleach and any other value keep 0.075.
            if (chemistryType == PoolChemistryType.SWG)
            {
                percentToConvert = 0.045;               
            }

            // Floor(x + 0.5) rounds half up for non-negative cya. With cya 40: 40 * 0.393 = 15.72,
            // plus 0.5 is 16.22, which floors to 16. With cya 0 the floor of 10 applies.
            ret.FreeChlorineShock = Math.Max(10, Math.Floor((cya * 0.393) + 0.5));

            // Apart from the rate used for FreeChlorineMin, this branch is the only place where
            // the chemistry type changes an FC value. Shock and max use one formula for every
            // type.
            if(chemistryType == PoolChemistryType.SWG)
            {
                // SWG target is 7.5% of CYA rounded down, never below 3. With cya 70: 5.25 floors
                // to 5. With cya 30: 2.25 floors to 2, so the minimum of 3 applies.
                ret.FreeChlorineTarget = Math.Max(3, Math.Floor(cya * 0.075));
            }
            else
            {
                // Non-SWG target is CYA/10 + 1.5 rounded down, never below 3. With cya 40: 4 + 1.5
                // = 5.5, which floors to 5.
                ret.FreeChlorineTarget = Math.Max(3, Math.Floor((cya / 10) + 1.5));
            }            
            
            // The same formula applies to both chemistry types. With cya 40: 4 + 3.5 = 7.5, which
            // floors to 7. With cya 0 the result is 3, so at zero CYA the max equals the non-SWG
            // target.
            ret.FreeChlorineMax = Math.Max(3, Math.Floor((cya / 10) + 3.5));
            // Uses 7.5%, or 4.5% for SWG, plus 0.7, rounded down, never below 1. With cya 40 and
            // bleach: 3 + 0.7 = 3.7, which floors to 3. With cya 70 and SWG: 3.15 + 0.7 = 3.85,
            // which also floors to 3.
            ret.FreeChlorineMin = Math.Max(1, Math.Floor((cya * percentToConvert) + 0.7));

            // Both FC ideal bounds are set to -1 for every input. FC is the only level whose ideal
            // range is not filled in from the tables below.
            ret.FreeChlorineIdealMin = -1;
            // The FC fields are final after this line. For cya 40 with Bleach they are min 3,
            // target 5, max 7 and shock 16. For cya 70 with SWG they are min 3, target 5, max 10
            // and shock 28, because 27.51 + 0.5 floors to 28. A negative cya falls to the floors:
            // min 1, target 3, max 3, shock 10. A NaN cya gives NaN in all four, because
            // Math.Floor and Math.Max pass NaN through.
            ret.FreeChlorineIdealMax = -1;

            // Calculate ranges.
            switch (buildType)
            {
                // Vinyl
               case PoolBuildType.Vinyl:
               
                    // Within each build type, the SWG and default branches differ only in the CYA
                    // band: 60-90 with target 75 for SWG, and 30-60 with target 45 otherwise. CH
                    // and TA are the same in both branches.
                    switch(chemistryType)
                    {
                        // The CH and TA assignments here are copies of the default branch, so a
                        // change to them must be made in both branches to keep them equal.
                        case PoolChemistryType.SWG:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 0;
                            // Vinyl is the only surface with a CH minimum of 0 and an ideal band
                            // starting at 50. Plaster and fiberglass start at 250 and 350.
                            ret.CalciumHardnessIdealMin = 50;
                            // In every table in this method, Min ≤ IdealMin ≤ Target ≤ IdealMax ≤
                            // Max holds; here that is 0, 50, 300, 550 and 650. Keep that ordering
                            // when changing values.
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 300;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            // The TA target of 70 is the midpoint of its 60 to 80 ideal band. The
                            // same TA numbers appear in all six branches, so for the three handled
                            // build types TA depends on neither argument.
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 60;
                            ret.CyaIdealMin = 70;
                            ret.CyaIdealMax = 80;
                            ret.CyaMax = 90;
                            // The SWG CYA target of 75 is the midpoint of 70 to 80. Passed back in
                            // as cya for SWG, it would give an FC target of floor(5.625) = 5.
                            ret.CyaTarget = 75;
                            // This break ends only the inner switch. The outer case still needs
                            // its own break further down.
                            break;

                        // Every chemistry type other than SWG lands here, including Bleach.
                        default:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 0;
                            ret.CalciumHardnessIdealMin = 50;
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 300;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 30;
                            ret.CyaIdealMin = 40;
                            ret.CyaIdealMax = 50;
                            ret.CyaMax = 60;
                            // The default CYA target of 45 is the midpoint of 40 to 50. Passed
                            // back in as cya for Bleach, it gives an FC target of floor(6.0) = 6
                            // and a shock of floor(18.185) = 18.
                            ret.CyaTarget = 45;
                            break;
                    } 
                    
                    // C# forbids falling from one non-empty case into the next, so the Vinyl case
                    // needs this break to compile.
                    break;

                // Plaster
                case PoolBuildType.Plaster:
                    // Plaster and fiberglass use identical values in both branches. A change to
                    // one surface's table does not carry over to the other.
                    switch(chemistryType)
                    {
                        // Plaster raises the CH band to 250 to 650, with a target of 450 at the
                        // midpoint of the 350 to 550 ideal band. TA and CYA repeat the Vinyl
                        // values.
                        case PoolChemistryType.SWG:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 250;
                            ret.CalciumHardnessIdealMin = 350;
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 450;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 60;
                            ret.CyaIdealMin = 70;
                            ret.CyaIdealMax = 80;
                            ret.CyaMax = 90;
                            ret.CyaTarget = 75;
                            break;

                        // Non-SWG plaster keeps the same CH and TA as the SWG branch and uses the
                        // lower CYA band.
                        default:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 250;
                            ret.CalciumHardnessIdealMin = 350;
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 450;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 30;
                            ret.CyaIdealMin = 40;
                            ret.CyaIdealMax = 50;
                            ret.CyaMax = 60;
                            ret.CyaTarget = 45;
                            break;
                    }                    
                    break;
                
                // Fiberglass
                case PoolBuildType.Fiberglass:
                    // Fiberglass repeats the Plaster numbers in both branches. A value changed
                    // here has to be changed in each branch where it should apply.
                    switch (chemistryType)
                    {
                        case PoolChemistryType.SWG:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 250;
                            ret.CalciumHardnessIdealMin = 350;
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 450;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 60;
                            ret.CyaIdealMin = 70;
                            ret.CyaIdealMax = 80;
                            ret.CyaMax = 90;
                            ret.CyaTarget = 75;
                            break;
                        default:
                            // Calcium Hardness
                            ret.CalciumHardnessMin = 250;
                            ret.CalciumHardnessIdealMin = 350;
                            ret.CalciumHardnessIdealMax = 550;
                            ret.CalciumHardnessMax = 650;
                            ret.CalciumHardnessTarget = 450;

                            // Total Alkalinity
                            ret.TotalAlkalinityMin = 50;
                            ret.TotalAlkalinityIdealMin = 60;
                            ret.TotalAlkalinityIdealMax = 80;
                            ret.TotalAlkalinityMax = 90;
                            ret.TotalAlkalinityTarget = 70;

                            // Cya
                            ret.CyaMin = 30;
                            ret.CyaIdealMin = 40;
                            ret.CyaIdealMax = 50;
                            ret.CyaMax = 60;
                            ret.CyaTarget = 45;
                            break;
                    }                    
                    // After the switch, CH, TA and CYA are set for Vinyl, Plaster and Fiberglass.
                    break;
            }

            // For a build type not handled by the switch, the CH, TA and CYA fields stay at 0. The
            // combined chlorine fields are never assigned, so they are always 0.
            return ret;
        }

        /// <summary>
        /// A plain result object with 29 double properties and no logic. Each level has Min, Max,
        /// IdealMin, IdealMax and Target; FC adds Shock, and combined chlorine has only Min, Max
        /// and Target. GetSuggestedValues creates a new one on each call, so changing a returned
        /// object does not affect later calls.
        /// </summary>
        public class SuggestedValues
        {
            /// <summary>
            /// GetSuggestedValues floors every FC bound to a whole number derived from cya.
            /// </summary>
            public double FreeChlorineMin { get; set; }
            public double FreeChlorineMax { get; set; }
            /// <summary>
            /// GetSuggestedValues writes -1 here, which is below any FreeChlorineMin it produces,
            /// since that is at least 1.
            /// </summary>
            public double FreeChlorineIdealMin { get; set; }
            public double FreeChlorineIdealMax { get; set; }
            public double FreeChlorineTarget { get; set; }
            /// <summary>
            /// GetSuggestedValues sets this to at least 10 for any cya that is not NaN.
            /// </summary>
            public double FreeChlorineShock { get; set; }

            /// <summary>
            /// The CYA bands come from the build and chemistry tables, not from the cya argument.
            /// </summary>
            public double CyaMin { get; set; }
            public double CyaMax { get; set; }
            public double CyaIdealMin { get; set; }
            public double CyaIdealMax { get; set; }
            public double CyaTarget { get; set; }

            /// <summary>
            /// GetSuggestedValues sets the pH fields to the same constants on every call.
            /// </summary>
            public double PhMin { get; set; }
            public double PhMax { get; set; }
            public double PhIdealMin { get; set; }
            public double PhIdealMax { get; set; }
            public double PhTarget { get; set; }

            public double TotalAlkalinityMin { get; set; }
            public double TotalAlkalinityMax { get; set; }
            public double TotalAlkalinityIdealMin { get; set; }
            public double TotalAlkalinityIdealMax { get; set; }
            public double TotalAlkalinityTarget { get; set; }

            public double CalciumHardnessMin { get; set; }
            public double CalciumHardnessMax { get; set; }
            public double CalciumHardnessIdealMin { get; set; }
            public double CalciumHardnessIdealMax { get; set; }
            public double CalciumHardnessTarget { get; set; }

            public double CombinedChlorineMin { get; set; }
            public double CombinedChlorineMax { get; set; }
            public double CombinedChlorineTarget { get; set; }
        }

        /// <summary>
        /// Either is the first member, so its value is 0, the default for any ChemicalState left
        /// unset. The pool build, chemistry and level items set no State and therefore report
        /// Either.
        /// </summary>
        public enum ChemicalState
        {
            Either,
            Liquid,
            Solid,

            /// <summary>
            /// Dry shares Solid's underlying value, so State == ChemicalState.Dry is true for every
            /// Solid item, and converting that value to text can yield either name.
            /// </summary>
            Dry = Solid
        }

        /// <summary>
        /// Display and lookup wrapper for an enum value. Key is the stable string identifier, and
        /// Name is the user-facing label. Unit, Category, Abbreviation and State are set only where
        /// a table needs them, and default otherwise.
        /// </summary>
        public class EnumItem<TEnum>
        {
            /// <summary>
            /// Null for items whose table sets no Key, such as jug sizes and the pool build and
            /// chemistry types.
            /// </summary>
            public string Key { get; set; }
            public TEnum Value { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Only the jug sizes and the units of measurement set Unit. Elsewhere it stays at the
            /// enum's zero value.
            /// </summary>
            public Units Unit { get; set; }
            /// <summary>
            /// Set only in ChemicalAdditionTypes and null in every other table.
            /// </summary>
            public string Category { get; set; }
            /// <summary>
            /// Set only in UnitsOfMeasurement and ChemicalLevelTypes.
            /// </summary>
            public string Abbreviation { get; set; }
            /// <summary>
            /// Tables that do not set State leave it at Either, the zero value.
            /// </summary>
            public ChemicalState State { get; set; }
            /// <summary>
            /// True only for the muriatic_32 entry and false by default.
            /// </summary>
            public bool Hidden { get; set; }
            /// <summary>
            /// Returns the same instance, so item.This and item are the same reference.
            /// </summary>
            public EnumItem<TEnum> This { get { return this; } }

            /// <summary>
            /// Two items are equal when both Name and Value match. Key, Category, Unit and the
            /// other fields are ignored, so the two "30 oz" jug entries with different Values are
            /// not equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                // The as cast yields null both for a null argument and for an object of another
                // type, including an EnumItem with a different TEnum, so both cases return false.
                var other = obj as EnumItem<TEnum>;
                if (other == null)
                    return false;

                // string.Equals compares ordinally and is case-sensitive, so "Borax" and "borax"
                // differ. This item's Name must be non-null or the call throws
                // NullReferenceException; every table here sets a Name. A null other.Name simply
                // gives false.
                if (Name.Equals(other.Name))
                    return Value.Equals(other.Value);

                return false;
            }

            /// <summary>
            /// The class does not implement IEquatable, so Array.IndexOf, List.Contains and LINQ
            /// Distinct reach these overrides through the default equality comparer. Two separately
            /// built items with equal Name and Value therefore count as the same. Name must be
            /// non-null here too.
            /// </summary>
            public override int GetHashCode()
            {
                // Combines only the fields that Equals compares, so equal items produce equal hash
                // codes.
                return Name.GetHashCode() ^ Value.GetHashCode();
            }
        }
    }
}
