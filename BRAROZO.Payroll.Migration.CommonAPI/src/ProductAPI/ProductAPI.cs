/*
 * Gives every product's API a shared base that builds the product's source service by reflection
 * and passes each Get and Save of a common item on to it. The constructor sets the configuration
 * and audit before creating the service, because both are handed to its constructor. Get, Save and
 * GetCompanies each work out a method name and go through Call. Call looks on the service for a
 * public method of that name with one parameter that accepts the argument, invokes it and returns
 * its bool result.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    /// <summary>
    /// Base of every product's ConcreteProductAPI. It creates the product's SourceService and hands
    /// each Get or Save of a common item to the service method named after the item's type.
    /// </summary>
    public abstract class ProductAPI : CommonDisposable, IProductAPI
    {
        /// <summary>
        /// GetType() is the runtime subclass, so the service type is looked up in the product's own
        /// assembly. GetType(name, true) throws when no such type exists, and CreateInstance throws
        /// when the type has no constructor that takes the configuration and the audit.
        /// </summary>
        protected ProductAPI(string productName, string sourceInterfaceAssemblyName, IConfig configuration, string fileName = null, APIAuditUpgrade audit = null)
        {
            FileName = fileName;
            Configuration = configuration;
            Audit = audit ?? new APIAuditUpgrade();
            Product = new CommonProduct { Name = productName };
            SourceService = Activator.CreateInstance(GetType().Assembly.GetType(sourceInterfaceAssemblyName, true), Configuration, Audit);
        }

        public abstract string ProductName { get; }
        public abstract AuthenticationMethod AuthMethod { get; }
        public abstract SourceDataLocationType SourceDataLocationType { get; }
        public abstract bool CanHaveBlankUsername { get; }
        public abstract bool CanHaveBlankPassword { get; }
        public abstract string InvalidSourceLoginMessage { get; }
        public abstract bool RequiredInstallDirectory { get; }
        public abstract bool SourceCanUpgradetoLive { get; }
        public virtual List<string> Rebrands { get; } = new List<string>();
        public virtual bool IncludeWizardCompanyNameInLoad => true;
        public CompanyScreenConfig CompanyScreenConfig { get; protected set; } = new CompanyScreenConfig();

        /// <summary>
        /// The rebrand the user works with where one is set, else the product's own name.
        /// </summary>
        public string ProductOrRebrandName => Product.RebrandName.Populated() ? Product.RebrandName : ProductName;

        public IConfig Configuration { get; }
        public CommonProduct Product { get; }
        public APIAuditUpgrade Audit { get; }
        public IAPIAuditCompany AuditCompany { get; set; }
        public string FileName { get; }
        protected object SourceService { get; }

        public abstract bool ValidateInstallLocation(string installLocation);
        public abstract bool TaxYearDataExists(int taxyear);
        public abstract string GetLicenceNo();
        public abstract bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "");

        /// <summary>
        /// The object must be a CommonData or the cast throws InvalidCastException. The product
        /// item itself is the argument passed to the service's Get method for CommonCompany.
        /// </summary>
        public virtual bool GetCompanies(object commonProduct) => Get(typeof(CommonCompany), (CommonData)commonProduct);

        public virtual List<string> GetAPIDirectories(string token) => new List<string>();

        /// <summary>
        /// By default no company is skipped, and the reasons list is empty but not null.
        /// </summary>
        public virtual bool CompanyNeedsToSkipUpgrade(string companyDatabasePath, out List<string> reasonsSkipped, bool isSQL, bool useIntegratedSecurity, string portNumber, string sqlServerAddressDetails = "")
        {
            reasonsSkipped = new List<string>();
            return false;
        }

        public bool Get<T>(T item) where T : CommonData => Call(item.GetMethod(), item);

        public bool Get(Type type, CommonData parent) => Call(type.MethodName("Get", true), parent);

        public bool Save<T>(T item) where T : CommonData => Call(item.SaveMethod(), item);

        /// <summary>
        /// A method that the service lacks counts as success; an exception thrown by the service
        /// reaches the caller as it was thrown.
        /// </summary>
        private bool Call(string methodName, CommonData argument)
        {
            // Overloads are told apart by the argument's runtime type, and the first match in
            // reflection order wins. A null argument matches no parameter, so Call then returns
            // true without invoking anything.
            var method = SourceService.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument));

            if (method == null)
                return true;

            try
            {
                // The service method must return bool, because the unboxing cast throws for any
                // other result, including the null a void method gives.
                return (bool)method.Invoke(SourceService, new object[] { argument });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the service's own exception, with its original stack trace, in place of
                // the reflection wrapper. The throw after it never runs and only gives the catch
                // block a way out.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
