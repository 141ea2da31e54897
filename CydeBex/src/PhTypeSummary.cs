/*
 * Summarises pH readings and the additions that move them. The constructor hands units and both
 * log lists to TestTypeSummary. GetTestResult reads Ph from each TestLog, and ChemicalType tags
 * the level as Ph. MatchesChemicalAdditionType is the filter that decides which chemical additions
 * are grouped with those readings, and it overlaps on purpose with the free chlorine and total
 * alkalinity summaries.
 */
using PoolMath;
using PoolMath.Data;
using System.Collections.Generic;

namespace CydeBex
{
    /// <summary>
    /// Summarises pH readings and the additions that affect them. No schedule calculations are
    /// passed to the base.
    /// </summary>
    public class PhTypeSummary : TestTypeSummary
    {
        /// <summary>
        /// Takes no schedule calculations parameter, so callers can't supply one even when they
        /// have them.
        /// </summary>
        public PhTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs)
            : base(units, testLogs, chemicalLogs, null)
        {

        }

        /// <summary>
        /// Chooses which field of a TestLog this summary reports.
        /// </summary>
        public override double? GetTestResult(TestLog log)
        {
            // Returned as is. The nullable return type lets a log with no pH reading come back as
            // null rather than a default number.
            return log.Ph;
        }

        /// <summary>
        /// Names the level this summary stands for. It must match the field read in GetTestResult.
        /// </summary>
        public override ChemicalLevelType ChemicalType => ChemicalLevelType.Ph;

        /// <summary>
        /// Dichlor, Trichlor and ChlorTab_3_Inch count here as well as under free chlorine. A
        /// single addition can therefore show in several summaries.
        /// </summary>
        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            // Any unlisted type returns false, so Salt and Bleach count under free chlorine but
            // never here. Every type in the total alkalinity list also appears here. ChlorineGas,
            // BoricAcid and DryStabilizer are here but not under total alkalinity, and ChlorineGas
            // counts toward free chlorine too. The tests are independent equalities, so their
            // order has no effect.
            return additionType == ChemicalAdditionType.Dichlor ||
                additionType == ChemicalAdditionType.Trichlor ||
                additionType == ChemicalAdditionType.ChlorTab_3_Inch ||
                additionType == ChemicalAdditionType.PhUp ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength20_deg ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength31_45_deg ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength32_deg ||
                additionType == ChemicalAdditionType.PhDown_Dry ||
                additionType == ChemicalAdditionType.PhDown_Liquid ||
                additionType == ChemicalAdditionType.TA_PH_Balancer ||
                additionType == ChemicalAdditionType.TA_PH_Balancer_Liquid ||
                additionType == ChemicalAdditionType.MuriaticAcid ||
                additionType == ChemicalAdditionType.SodiumBisulfate ||
                additionType == ChemicalAdditionType.Ph_Buffer ||
                additionType == ChemicalAdditionType.Ph_IncreaserSodaAsh ||
                additionType == ChemicalAdditionType.MuriaticAcid ||
                additionType == ChemicalAdditionType.Ph_IncreaserPentaBorate ||
                additionType == ChemicalAdditionType.Ph_Increaser ||
                additionType == ChemicalAdditionType.ChlorineGas ||
                additionType == ChemicalAdditionType.Baume15 ||
                additionType == ChemicalAdditionType.MuriaticAcid14 ||
                additionType == ChemicalAdditionType.MuriaticAcid31 ||
                additionType == ChemicalAdditionType.DryAcid ||
                additionType == ChemicalAdditionType.SodaAsh ||
                additionType == ChemicalAdditionType.Borax ||
                additionType == ChemicalAdditionType.TetraboratePentahydrate ||
                additionType == ChemicalAdditionType.BoricAcid ||
                additionType == ChemicalAdditionType.BakingSoda ||
                additionType == ChemicalAdditionType.DryStabilizer;
        }
    }
}
