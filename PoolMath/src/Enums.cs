/*
 * Declares the enumerations PoolMath uses for units, chemical additions, test levels, sanitizers,
 * pH and stabilizer products, bleach jugs and pool kinds. Several of them list their main members
 * with implicit values counting from zero, then further members that keep counting, then aliases
 * that reuse an earlier value, so an alias adds a name but no value. A switch cannot give two
 * names of one value separate cases, Enum.Parse accepts any of the names, and Enum.ToString on a
 * shared value may return any one of them.
 */
namespace PoolMath
{
    /// <summary>
    /// Members follow the order of the tables in ChemicalTypes. Where callers use another name
    /// for the same thing, the name is an alias with the same value; names that only another
    /// chemical catalogue uses get their own values after those.
    /// </summary>
    public enum Units
    {
        US,
        Metric,
        Imperial,

        Us = US,
        USStandard = US,
        Standard = US,
        English = US,
        American = US,
        Australian = Metric
    }

    public enum UnitOfMeasurement
    {
        Grams,
        Kilograms,
        Ounces,
        Pounds,
        Milliliters,
        Liters,
        FluidOunces,
        Gallons,

        /// <summary>
        /// These three continue the count at 8, 9 and 10; the aliases below only reuse values 1 to
        /// 5.
        /// </summary>
        PartsPerMillion,
        Hours,
        gpd,

        OunceWeight = Ounces,
        Ounce = Ounces,
        Pound = Pounds,
        lbs = Pounds,
        LbOz = Pounds,
        Kilogram = Kilograms,
        Milliliter = Milliliters,
        Liter = Liters
    }

    public enum ChemicalAdditionType
    {
        Bleach,
        Trichlor,
        Dichlor,
        CalHypo48,
        CalHypo53,
        CalHypo65,
        CalHypo73,
        LithiumHypo,
        ChlorineGas,
        Salt,
        SWG,
        DryAcid,
        MuriaticAcid14,
        Baume15,
        Baume28,
        MuriaticAcid29,
        Baume31,
        MuriaticAcid31,
        Baume34,
        Borax,
        SodaAsh,
        DryStabilizer,
        LiquidStabilizer,
        CalciumChloride,
        CalciumChlorideDihydrate,
        BakingSoda,
        BoricAcid,
        TetraboratePentahydrate,
        Polyquat,

        // Another chemical catalogue's names
        Swg,
        /// <summary>
        /// Swg above is 29, its own value and not an alias of SWG, which is 10; this catalogue's
        /// names run on from there to LiquidBorateAdjustment at 86.
        /// </summary>
        Chlor,
        Chlorine1,
        Chlorine2,
        Chlorine3,
        Chlorine4,
        Chlorine5,
        Chlorine6,
        Chlorine7,
        Chlorine8,
        ChlorinePoolOpening,
        ChlorSwgBoost,
        ChlorTab_1_25,
        ChlorTab_3,
        ChlorTab_3_Inch,
        ShockChlorine,
        CalHypoGranular,
        CalciumHypoChlorite,
        BleachLiquid,
        TruChlor,
        NaturesChoiceGreen,
        TriShockShock,
        TriShockChlor,
        TabChloro,
        PhMinus,
        PhPlus,
        PhUp,
        PhDown_Liquid,
        PhDown_Dry,
        Ph_Increaser,
        Ph_IncreaserSodaAsh,
        Ph_IncreaserPentaBorate,
        Ph_Buffer,
        TA_PH_Balancer,
        TA_PH_Balancer_Liquid,
        MuriaticAcidStrength20_deg,
        MuriaticAcidStrength31_45_deg,
        MuriaticAcidStrength32_deg,
        SodiumBisulfate,
        SodiumBisulfatePoolOpening,
        SodiumCarbonate,
        SodiumCarbonatePoolOpening,
        SodiumBicarb,
        SodiumChloride,
        SaltTreatmentAcid,
        SaltTreatmentAlkaline,
        SaltTreatmentBorates,
        Cya,
        CyaConditioner,
        CyaSoftner,
        LiquidCyaAdjustment,
        CalciumHardnessConditioner,
        CalciumHardnessSoftner,
        CalciumFlake,
        CalDihydrateNormal,
        Borates,
        BorateAdjustment,
        LiquidBorateAdjustment,

        BleachByPurchasePercentage = Bleach,
        PolyquatByPurchasePercentage = Polyquat,
        SwgByPumpRuntime = SWG,
        SWGChlorineGen = SWG,
        Chlorine_SWG = SWG,
        /// <summary>
        /// MuriaticAcid takes Baume31's value, 16; MuriaticAcid31 is the separate value 17.
        /// </summary>
        MuriaticAcid = Baume31
    }

    public enum ChemicalLevelType
    {
        FreeChlorine,
        Ph,
        TotalAlkalinity,
        CalciumHardness,
        Cya,
        Salt,
        Borates,
        /// <summary>
        /// None is 7, so CombinedChlorine, WaterTemp and Csi come after it at 8, 9 and 10, and the
        /// aliases below reuse those numbers.
        /// </summary>
        None,

        CombinedChlorine,
        WaterTemp,
        Csi,

        FC = FreeChlorine,
        TA = TotalAlkalinity,
        CH = CalciumHardness,
        CYA = Cya,
        CyA = Cya,
        CSI = Csi,
        LangelierSaturationIndex = Csi
    }

    public enum SanitizerType
    {
        /// <summary>
        /// Bleach to ChlorineGas take 0 to 8, the same values as in ChemicalAdditionType, but SWG
        /// here is 9, which is Salt there, so a cast from this enum turns SWG into Salt.
        /// </summary>
        Bleach,
        Trichlor,
        Dichlor,
        CalHypo48,
        CalHypo53,
        CalHypo65,
        CalHypo73,
        LithiumHypo,
        ChlorineGas,
        SWG,

        Liquid = Bleach,
        Swg = SWG,
        // Pounds of pure chlorine, as an SWG makes it
        FC = ChlorineGas,
        Chlorine = ChlorineGas
    }

    public enum PhUpType
    {
        Borax,
        SodaAsh,

        Aeration
    }

    public enum PhDownType
    {
        /// <summary>
        /// These values differ from the same names in ChemicalAdditionType (Baume15 is 0 here and
        /// 13 there, DryAcid 6 here and 11 there), so a cast between the two enums does not keep
        /// the chemical.
        /// </summary>
        Baume15,
        Baume28,
        Baume31,
        Baume34,
        MuriaticAcid14,
        MuriaticAcid29,
        DryAcid,

        PhDownGranular = DryAcid
    }

    public enum CyaType
    {
        DryStabilizer,
        LiquidStabilizer,

        Granular = DryStabilizer,
        Powder = DryStabilizer,
        Liquid = LiquidStabilizer
    }

    public enum TotalAlkalinityType
    {
        BakingSoda
    }

    /// <summary>
    /// The value of each member is the jug's size in its unit (ml or oz).
    /// </summary>
    public enum BleachJugSize
    {
        Ml887 = 887,
        Ml1893 = 1893,
        Ml2000 = 2000,
        Ml2850 = 2850,
        Ml3578 = 3578,
        Ml3600 = 3600,
        Ml5000 = 5000,

        Oz30 = 30,
        Oz64 = 64,
        Oz96 = 96,
        Oz121 = 121,
        Oz128 = 128,
        Oz174 = 174,
        Oz182 = 182,

        /// <summary>
        /// The ml values (887 to 5000) and oz values (30 to 182) do not overlap, so a cast from an
        /// int finds at most one size; OneHalfGallon only renames Oz64, value 64.
        /// </summary>
        OneHalfGallon = Oz64
    }

    public enum PoolBuildType
    {
        Vinyl,
        Plaster,
        Fiberglass
    }

    public enum PoolChemistryType
    {
        Bleach,
        SWG,

        Saltwater = SWG
    }
}
