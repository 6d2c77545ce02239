/*
 * Models a payee with bank details for an employer-scoped JSON endpoint and builds it from the
 * common migration payee. Populate copies the name and keeps the source Id in SourceId, which is
 * never serialized. It also flattens the common bank account and its bank into a BankDetails
 * object. The parent employer it sets is what URL reads to form the POST path.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class Payee : BaseModel, IRestable, ICanReturnId
    {
        #region Json properties

        /// <summary>
        /// Required.Always needs title present and non-null in JSON, while AllowEmptyStrings lets
        /// an empty title pass validation; the limit is 50 characters.
        /// </summary>
        [JsonProperty("title", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string Title { get; set; }

        [JsonProperty("bankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BankDetails BankDetails { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<Guid> Id { get; set; }

        #endregion

        #region Helpers

        [JsonIgnore]
        public Nullable<int> SourceId { get; set; }

        [JsonIgnore]
        public string URL { get { return string.Format("employers/{0}/", this.Parent.Id); } }

        [JsonIgnore]
        public string PostAPIEndPoint { get { return URL + "payees"; } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint { get { throw new NotImplementedException(); } }



        #endregion

        public static Payee Populate(CommonPayee commonPayee, Employer parent)
        {
            return new Payee
            {
                Title = commonPayee.Name,
                Parent = parent,
                SourceId = commonPayee.Id,
                BankDetails = new BankDetails
                {
                    AccountName = commonPayee.BankAccount.AccountName,
                    AccountNumber = commonPayee.BankAccount.AccountNo,
                    BankBranch = commonPayee.BankAccount.Bank.BranchName,
                    BankName = commonPayee.BankAccount.Bank.Name,
                    BankReference = commonPayee.BankAccount.Reference1,
                    SortCode = commonPayee.BankAccount.Bank.SortCode,
                    BuildingSocietyRollNumber = commonPayee.BankAccount.BuildingSocietyRollNumber,

                }

            };
        }
    }
}
