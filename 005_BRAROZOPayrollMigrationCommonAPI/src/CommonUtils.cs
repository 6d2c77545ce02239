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
    }
}
