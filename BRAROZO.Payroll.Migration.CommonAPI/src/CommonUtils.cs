using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Linq;

namespace BRAROZO.Payroll.Migration.CommonAPI
{
    /// <summary>
    /// Shared rules of the common model.
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// The NI category letter an employee has when the source sets none.
        /// </summary>
        public const string DefaultNILetter = "A";

        /// <summary>
        /// The NI category letter of an employee who pays no NI, such as one in receipt of a pension.
        /// </summary>
        public const string NoNISufferedLetter = "X";

        /// <summary>
        /// The letter the sources keep for employee NI without employer NI; HMRC has no such category.
        /// </summary>
        private const string NoERsNISufferedLetter = "Y";

        public static bool IsNoNISufferedLetter(this string niLetter) => string.Equals(niLetter?.Trim(), NoNISufferedLetter, StringComparison.OrdinalIgnoreCase);

        public static bool IsNoERsNISufferedLetter(this string niLetter) => string.Equals(niLetter?.Trim(), NoERsNISufferedLetter, StringComparison.OrdinalIgnoreCase);

        public static bool IsApprenticeNILetter(this string niLetter) => string.Equals(niLetter?.Trim(), "H", StringComparison.OrdinalIgnoreCase);

        public static bool IsVeteranNILetter(this string niLetter) => string.Equals(niLetter?.Trim(), "V", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The most employment allowance an employer can claim in the tax year that starts in taxYear.
        /// </summary>
        public static decimal GetEmploymentAllowance(int taxYear)
        {
            if (taxYear >= 2025) return 10500m;
            if (taxYear >= 2022) return 5000m;
            if (taxYear >= 2020) return 4000m;
            return 3000m;
        }

        /// <summary>
        /// The messages of the exception and of each inner exception, one a line.
        /// </summary>
        public static string GetAllExceptionMessages(this Exception exception)
        {
            var messages = new System.Collections.Generic.List<string>();
            for (var current = exception; current != null; current = current.InnerException)
                messages.Add(current.Message);
            return string.Join(Environment.NewLine, messages);
        }

        public static string GetAppSettingsValueFromConfig(string key, string defaultValue = null)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        /// <summary>
        /// The named value of a JSON settings object, or the default where the object, or the value,
        /// is missing.
        /// </summary>
        public static T GetPropertyValueFromDynamic<T>(object source, string propertyName, T defaultValue)
        {
            var token = (source as JObject)?.Properties().FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase))?.Value;
            if (token == null || token.Type == JTokenType.Null)
                return defaultValue;
            return token.ToObject<T>();
        }
    }
}
