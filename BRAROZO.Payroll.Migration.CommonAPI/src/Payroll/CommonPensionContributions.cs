/*
 * Holds employee and employer pension contribution settings, each kept as both a flat value and a
 * percentage value with a flag choosing which applies.
 */
using System.Runtime.CompilerServices;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonPensionContributions
    {
        public decimal EmployeeContributionFlatValue { get; set; }
        public decimal EmployeeContributionPercentageValue { get; set; }
        public decimal EmployeeContributionYTD { get; set; }
        public bool EmployeeContributionIsPercentage { get; set; }
        public decimal EmployerContributionFlatValue { get; set; }
        public decimal EmployerContributionPercentageValue { get; set; }
        public decimal EmployerContributionYTD { get; set; }
        public bool EmployerContributionIsPercentage { get; set; }

        public decimal AdditionalVoluntaryContribution { get; set; }
        public bool AdditionalVoluntaryContributionIsPercentage { get; set; }

        /// <summary>
        /// Picks one value by the flag. With the percentage flag true, a percentage of 5 and a flat
        /// value of 20, the result is 5; with the flag false it is 20. The result carries no unit.
        /// </summary>
        public decimal EmployeeContribution => EmployeeContributionIsPercentage ? EmployeeContributionPercentageValue : EmployeeContributionFlatValue;
        /// <summary>
        /// Makes the same choice for the employer side.
        /// </summary>
        public decimal EmployerContribution => EmployerContributionIsPercentage ? EmployerContributionPercentageValue : EmployerContributionFlatValue;

        public bool EmployerNISavings { get; set; }
        public decimal PercentageOfEmployersNISavingApplied { get; set; }
    }
}
