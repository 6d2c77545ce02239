/*
 * Lists the external providers the migration can refer to, each paired through EnumMember with the
 * exact string a data-contract serializer writes and reads for it.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{

    /// <summary>
    /// No member sets a number, so each takes its position from zero: the first is 0 and the
    /// thirtieth, the last, is 29. Inserting or reordering members shifts the stored numbers of all
    /// later members while their strings stay the same.
    /// </summary>
    public enum ExternalDataProviderId
    {
		/// <summary>
		/// As value 0 this is also default(ExternalDataProviderId), so an unset field reads as this
		/// provider rather than as no provider.
		/// </summary>
		[EnumMember(Value = "SmartPension_Employer")] SmartPension_Employer,
		[EnumMember(Value = "SmartPension_Adviser")] SmartPension_Adviser,
		[EnumMember(Value = "PeoplesPension")] PeoplesPension,
		[EnumMember(Value = "Xero")] Xero,
		[EnumMember(Value = "Qbo")] Qbo,
		[EnumMember(Value = "Sage")] Sage,
		[EnumMember(Value = "Nest")] Nest,
		[EnumMember(Value = "Cashplus")] Cashplus,
		[EnumMember(Value = "BreatheHr")] BreatheHr,
		[EnumMember(Value = "KashFlow")] KashFlow,
		[EnumMember(Value = "Reckon")] Reckon,
		[EnumMember(Value = "FreeAgent")] FreeAgent,
		[EnumMember(Value = "FreeAgentPm")] FreeAgentPm,
		[EnumMember(Value = "Modulr")] Modulr,
		[EnumMember(Value = "Square")] Square,
		[EnumMember(Value = "Cezanne")] Cezanne,
		[EnumMember(Value = "Ciphr")] Ciphr,
		[EnumMember(Value = "Telleroo")] Telleroo,
		[EnumMember(Value = "WeWorked")] WeWorked,
		[EnumMember(Value = "RotaCloud")] RotaCloud,
		[EnumMember(Value = "Quinyx")] Quinyx,
		[EnumMember(Value = "Csod")] Csod,
		[EnumMember(Value = "Planday")] Planday,
		[EnumMember(Value = "Starling")] Starling,
		[EnumMember(Value = "Deputy")] Deputy,
		[EnumMember(Value = "Bottomline")] Bottomline,
		[EnumMember(Value = "Twinfield")] Twinfield,
		[EnumMember(Value = "MyePayWindow")] MyePayWindow,
		[EnumMember(Value = "IFinance")] IFinance,
		[EnumMember(Value = "AccountsIQ")] AccountsIQ
	}
}
