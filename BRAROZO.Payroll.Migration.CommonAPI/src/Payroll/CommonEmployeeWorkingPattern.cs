/*
 * Marks which of the seven weekdays an employee works, with one boolean per day and no check
 * between them.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeWorkingPattern
    {
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
    }
}
