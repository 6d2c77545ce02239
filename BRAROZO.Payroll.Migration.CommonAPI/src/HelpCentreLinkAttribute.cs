using System;

namespace BRAROZO.Payroll.Migration.CommonAPI
{
    /// <summary>
    /// The help centre page that explains an audit category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HelpCentreLink : Attribute
    {
        public HelpCentreLink(string link)
        {
            Link = link;
        }

        public string Link { get; }
    }
}
