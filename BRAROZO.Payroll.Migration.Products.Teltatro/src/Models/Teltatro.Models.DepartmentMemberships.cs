using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Department Memberships object
    /// </summary>
    public class DepartmentMemberships : List<DepartmentMembership>, IRestable, IEquatable<DepartmentMemberships>
    {
        /// <summary>
        /// Typed dynamic so URL can reach Parent.Parent.Id at run time; it must be an object whose
        /// Parent has an Id, or URL throws when read.
        /// </summary>
        [JsonIgnore]
        public dynamic Parent { get; set; }

        /// <summary>
        /// This property does not exist in API, but missed out when de-serialize API response.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/";

        /// <summary>
        /// Endpoint for Performing HTTP POST operation
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => URL + "departments";

        /// <summary>
        /// Endpoint for Performing HTTP PUT operation
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => URL + "departments";

        /// <summary>
        /// Not Implemented
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => URL + "departments";

        /// <summary>
        /// Not Implemented
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotSupportedException("This property is not implemented");

        /// <summary>
        /// Not Implemented
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotSupportedException("This property is not implemented");

        /// <summary>
        /// Used in PAYE Assignment deduplication
        /// </summary>
        public bool Equals(DepartmentMemberships other)
        {
            // The this == null test can never be true for an instance call.
            if (other == null || this == null)
                return false;

            // Equal counts are required first, so a list that contains the other's memberships
            // plus extras is not equal.
            if (this.Count() != other.Count)
                return false;
            
            foreach (DepartmentMembership thisDepartmentMembership in this)
            {
                // Each membership is matched to the first in other with the same Code; if there is
                // none, Equals receives null. Duplicate codes all compare against that first
                // match, so duplicates in other are not checked one for one.
                if (!thisDepartmentMembership.Equals(other.FirstOrDefault(membership => membership.Code == thisDepartmentMembership.Code)))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Populate a Department Memberships object from its corresponding CommonDepartment object
        /// </summary>
        /// <param name="commonDepartment">Common Department Object</param>
        /// <returns>List of Department Membership</returns>
        public static DepartmentMemberships Populate(CommonDepartment commonDepartment, Employee parent)
        {
            // Parent is set before Add so the URL can be built from the owning employee.
            var departmentMemberships = new DepartmentMemberships
            {
                Parent = parent
            };
            // The list always holds exactly one membership, taken from this single common
            // department.
            departmentMemberships.Add(DepartmentMembership.Populate(commonDepartment));
            return departmentMemberships;
        }
    }
}
