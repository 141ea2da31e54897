/*
 * Summarises calcium hardness readings and the chemical additions that bear on them by filling in
 * the TestTypeSummary members. GetTestResult picks each TestLog's reading, ChemicalType names the
 * level, and MatchesChemicalAdditionType decides which additions are grouped with those readings.
 */
using PoolMath;
using PoolMath.Data;
using System.Collections.Generic;

namespace CydeBex
{
    public class ChTypeSummary : TestTypeSummary
    {
        /// <summary>
        /// Passes null for schedule calculations, and there is no parameter through which a caller
        /// could supply them.
        /// </summary>
        public ChTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs)
            : base(units, testLogs, chemicalLogs, null)
        {

        }

        /// <summary>
        /// Shows whole numbers only, so 251.5 displays as 252.
        /// </summary>
        public override string TestResultFormat { get { return "0"; } }

        public override double? GetTestResult(TestLog log)
        {
            // The reading passes through unchanged, null included.
            return log.CalciumHardness;
        }

        /// <summary>
        /// Must agree with the reading that GetTestResult returns.
        /// </summary>
        public override ChemicalLevelType ChemicalType => ChemicalLevelType.CalciumHardness;

        /// <summary>
        /// ShockChlorine, the tablet types and CalHypoGranular also count toward free chlorine.
        /// CalDihydrateNormal and CalciumFlake appear only here.
        /// </summary>
        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            // Any unlisted type returns false. The four CalHypo strengths also count toward free
            // chlorine, so one such addition shows in both summaries.
            return additionType == ChemicalAdditionType.ShockChlorine ||
                additionType == ChemicalAdditionType.ChlorTab_1_25 ||
                additionType == ChemicalAdditionType.ChlorTab_3 ||
                additionType == ChemicalAdditionType.CalHypoGranular ||
                additionType == ChemicalAdditionType.CalDihydrateNormal ||
                additionType == ChemicalAdditionType.CalciumFlake ||
                additionType == ChemicalAdditionType.CalHypo48 ||
                additionType == ChemicalAdditionType.CalHypo53 ||
                additionType == ChemicalAdditionType.CalHypo65 ||
                additionType == ChemicalAdditionType.CalHypo73 ||
                additionType == ChemicalAdditionType.CalciumChloride ||
                additionType == ChemicalAdditionType.CalciumChlorideDihydrate;
        }
    }
}
