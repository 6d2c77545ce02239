/*
 * Plain JSON shapes for Quanelin exports: the variables to export, optional selection criteria
 * that filter on variable ranges and pay history start and end strings, and the text value
 * returned for each exported variable.
 */
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Objects
{
    public class ExportSelectionCriteria
    {
        [JsonProperty("exportSelectionCriteria")]
        public ExportSelectionVariable[] ColExportSelectionCriteria { get; set; }
        [JsonProperty("payHistoryStartDate")]
        public string PayHistoryStartDate { get; set; }
        [JsonProperty("payHistoryEndDate")]
        public string PayHistoryEndDate { get; set; }
        /// <summary>
        /// Serialized as 2 unless a caller sets another value.
        /// </summary>
        [JsonProperty("selectionCondition")]
        public int SelectionCondition { get; set; } = 2;
    }

    public class ExportSelectionVariable
    {
        [JsonProperty("variableNumber")]
        public Int64 VariableNumber { get; set; }
        [JsonProperty("variableNumberXRef")]
        public Int64 VariableNumberXRef { get; set; }
        [JsonProperty("upperLimit")]
        public string UpperLimit { get; set; }
        [JsonProperty("lowerLimit")]
        public string LowerLimit { get; set; }
        [JsonProperty("selectionLimit")]
        public int SelectionLimit { get; set; }
    }

    public class ExportVariable
    {
        /// <summary>
        /// The cross-reference number defaults to 0 when only a variable number is given.
        /// </summary>
        public ExportVariable(
            Int64 variableNumber,
            Int64 variableNumberXRef = 0)
        {
            VariableNumber = variableNumber;
            VariableNumberXRef = variableNumberXRef;
        }

        [JsonProperty("variableNumber")]
        public Int64 VariableNumber { get; set; }

        [JsonProperty("variableNumberXRef")]
        public Int64 VariableNumberXRef { get; set; }
    }

    public class ExportVariableValue
    {
        /// <summary>
        /// Every exported value arrives as a string, whatever the variable's type.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
