/*
 * Specializes the shared test-type summary for free chlorine. The constructor hands units, test
 * logs, chemical logs and schedule calculations straight to the base class. The three overrides
 * supply the free-chlorine details: which reading to take from a test log, which level type it is,
 * and which chemical additions count toward it.
 */
using PoolMath;
using PoolMath.Data;
using System.Collections.Generic;

namespace CydeBex
{
    public class FcTypeSummary : TestTypeSummary
    {
        public FcTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs, IEnumerable<ScheduleDayCalculation> scheduleCalculations, bool isSwg)
            : base(units, testLogs, chemicalLogs, scheduleCalculations)
        {

        }

        /// <summary>
        /// The result is the log's FreeChlorine value as it is, with no unit conversion here.
        /// </summary>
        public override double? GetTestResult(TestLog log)
        {
            return log.FreeChlorine;
        }

        public override ChemicalLevelType ChemicalType => ChemicalLevelType.FreeChlorine;

        /// <summary>
        /// True for exactly seventeen addition types: salt and chlorine gas, plus the tablet,
        /// hypochlorite, bleach and boost forms listed. Any other type gives false.
        /// </summary>
        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            return additionType == ChemicalAdditionType.Chlor || 
                additionType == ChemicalAdditionType.Dichlor || 
                additionType == ChemicalAdditionType.Trichlor || 
                additionType == ChemicalAdditionType.ShockChlorine || 
                additionType == ChemicalAdditionType.ChlorTab_1_25 || 
                additionType == ChemicalAdditionType.ChlorTab_3 || 
                additionType == ChemicalAdditionType.CalHypoGranular || 
                additionType == ChemicalAdditionType.Salt ||
                additionType == ChemicalAdditionType.ChlorTab_3_Inch ||
                additionType == ChemicalAdditionType.ChlorSwgBoost ||
                additionType == ChemicalAdditionType.Bleach ||
                additionType == ChemicalAdditionType.CalHypo48 ||
                additionType == ChemicalAdditionType.CalHypo53 ||
                additionType == ChemicalAdditionType.CalHypo65 ||
                additionType == ChemicalAdditionType.CalHypo73 ||
                additionType == ChemicalAdditionType.LithiumHypo ||
                additionType == ChemicalAdditionType.ChlorineGas;
        }
    }
}
