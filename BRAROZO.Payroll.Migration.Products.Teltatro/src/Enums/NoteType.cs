/*
 * Kinds of note, with General as value 0 and the default; each serializes as its EnumMember
 * string.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum NoteType
    {
        [EnumMember(Value = "General")] General,
        [EnumMember(Value = "NewStarterStatement")] NewStarterStatement,
        [EnumMember(Value = "RtwProof")] RtwProof,
        [EnumMember(Value = "P45")] P45
    }
}
