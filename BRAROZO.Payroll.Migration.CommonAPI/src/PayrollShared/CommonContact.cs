/*
 * A contact person with name parts, phone, email and an address, which the constructor creates so
 * it is not null on a new contact.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.PayrollShared
{
    [Serializable]
    public class CommonContact : CommonObject
    {
        public CommonContact()
        {
            Address = new CommonAddress();
        }

        public string Title { get; set; }
        public string Name { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public CommonAddress Address { get; set; }

        /// <summary>
        /// Counts as filled when any name part, the email or the phone is set; a title or address
        /// alone does not count.
        /// </summary>
        public override bool Populated => Name.Populated() || Forename.Populated() || Surname.Populated() || Email.Populated() || Telephone.Populated();
    }
}
