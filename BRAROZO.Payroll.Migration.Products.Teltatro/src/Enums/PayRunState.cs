/*
 * States of a pay run, declared from Open at 0 to Finalised at 5, each serialized as its name; the
 * numbers follow declaration order, so reordering changes stored state values.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PayRunState
    {
        [EnumMember(Value = "Open")] Open,
        [EnumMember(Value = "SubmittedForProcessing")] SubmittedForProcessing,
        [EnumMember(Value = "Processing")] Processing,
        [EnumMember(Value = "AwaitingApproval")] AwaitingApproval,
        [EnumMember(Value = "Approved")] Approved,
        [EnumMember(Value = "Finalised")] Finalised
    }
}
