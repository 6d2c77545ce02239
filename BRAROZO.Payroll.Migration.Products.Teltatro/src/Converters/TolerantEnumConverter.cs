global using BRAROZO.Payroll.Migration.Products.Teltatro.Converters;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Converters
{
    /// <summary>
    /// Writes enums by their EnumMember text and reads them back, giving the default member (or
    /// null for a nullable enum) where the text or number is not one of the enum's members.
    /// </summary>
    public class TolerantEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var nullable = Nullable.GetUnderlyingType(objectType) != null;
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            try
            {
                var value = base.ReadJson(reader, objectType, existingValue, serializer);
                if (value == null || Enum.IsDefined(enumType, value))
                    return value;
            }
            catch (JsonSerializationException)
            {
            }

            return nullable ? null : Enum.GetValues(enumType).Cast<object>().FirstOrDefault() ?? Activator.CreateInstance(enumType);
        }
    }

    /// <summary>
    /// Writes and reads dates as yyyy-MM-dd.
    /// </summary>
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
