/*
 * Gives models a Parent back-reference that JsonIgnore keeps out of serialized JSON.
 */
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class BaseModel
    {
        [JsonIgnore]
        public dynamic Parent { get; set; }
    }
}
