using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Grade on a pay spine, bounded by a lower and an upper spinal point.
    /// </summary>
    [Serializable]
    public class CommonPaySpineGrade : CommonData, IDisposable
    {
        public CommonPaySpineGrade()
        {
        }

        public int LowerPointId { get; set; }
        public int UpperPointId { get; set; }
        public bool? UpperPointUseMax { get; set; }

        /// <summary>
        ///     This is the effective date formally know as the grade effective date
        /// </summary>
        public DateTime? EffectiveDate { get; set; }
    }
}
