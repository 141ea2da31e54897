/*
 * Summarises total alkalinity readings and the additions that change them. The constructor gives
 * units and both log lists to TestTypeSummary, with null for schedule calculations. GetTestResult
 * reads TotalAlkalinity from each TestLog, and ChemicalType names the matching level.
 * MatchesChemicalAdditionType picks which additions are grouped with the readings.
 * TestResultFormat rounds the values shown to whole numbers.
 */
using PoolMath;
using PoolMath.Data;
using System.Collections.Generic;

namespace CydeBex
{
    public class TaTypeSummary : TestTypeSummary
    {
        /// <summary>
        /// No schedule calculations can be passed in.
        /// </summary>
        public TaTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs)
            : base(units, testLogs, chemicalLogs, null)
        {

        }

        /// <summary>
        /// Shows whole numbers only, so 82.6 displays as 83.
        /// </summary>
        public override string TestResultFormat { get { return "0"; } }

        /// <summary>
        /// Chooses which field of a TestLog this summary reports.
        /// </summary>
        public override double? GetTestResult(TestLog log)
        {
            // The reading passes through unchanged, null included.
            return log.TotalAlkalinity;
        }

        /// <summary>
        /// Must agree with the field read in GetTestResult.
        /// </summary>
        public override ChemicalLevelType ChemicalType => ChemicalLevelType.TotalAlkalinity;

        /// <summary>
        /// Most acids and bases also count toward pH. Chlorine tablets, Ph_Buffer and
        /// Ph_IncreaserPentaBorate count only in the pH list, not here.
        /// </summary>
        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            // Any unlisted type returns false. Every type listed here also appears in the pH list,
            // but BoricAcid, ChlorineGas and DryStabilizer count toward pH and not here. An acid
            // addition such as DryAcid therefore shows in both summaries.
            return additionType == ChemicalAdditionType.PhUp ||
                additionType == ChemicalAdditionType.PhDown_Liquid ||
                additionType == ChemicalAdditionType.TA_PH_Balancer ||
                additionType == ChemicalAdditionType.TA_PH_Balancer_Liquid ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength20_deg ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength31_45_deg ||
                additionType == ChemicalAdditionType.MuriaticAcidStrength32_deg ||
                additionType == ChemicalAdditionType.PhDown_Dry ||
                additionType == ChemicalAdditionType.MuriaticAcid ||
                additionType == ChemicalAdditionType.SodiumBisulfate ||
                additionType == ChemicalAdditionType.Ph_IncreaserSodaAsh ||
                additionType == ChemicalAdditionType.MuriaticAcid ||
                additionType == ChemicalAdditionType.Ph_Increaser ||
                additionType == ChemicalAdditionType.Baume15 ||
                additionType == ChemicalAdditionType.MuriaticAcid14 ||
                additionType == ChemicalAdditionType.MuriaticAcid31 ||
                additionType == ChemicalAdditionType.DryAcid ||
                additionType == ChemicalAdditionType.SodaAsh ||
                additionType == ChemicalAdditionType.Borax ||
                additionType == ChemicalAdditionType.TetraboratePentahydrate ||
                additionType == ChemicalAdditionType.BakingSoda;
        }
    }
}
