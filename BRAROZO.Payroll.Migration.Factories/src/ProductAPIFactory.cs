/*
 * Finds product assemblies in the folder of a given assembly, loads each one and builds its
 * product API object. GetAllSourceProducts picks files whose names start with the fixed prefix and
 * end in ".dll", and passes each assembly's name to Get, which makes a short-lived factory holding
 * that name and the audit object. SelectProductAPI loads that file and creates the type named
 * "<name>.ConcreteProductAPI", passing the file path and the audit object to its constructor. The
 * results are filtered by run mode and sorted by product name.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BRAROZO.Payroll.Migration.Factories
{
	/// <summary>
	/// creates instances of ProductAPI classes that wrap upgrade functionality in the application databases
	/// </summary>
	public class ProductAPIFactory
	{
		private APIAuditUpgrade _audit;
		private const string productAPIPrefix = "BRAROZO.Payroll.Migration.Products";

		public string ProductNamespace { get; set; }

		public ProductAPIFactory(string productNamespace, APIAuditUpgrade audit)
		{
			_audit = audit;
			ProductNamespace = productNamespace;
		}

		public static List<IProductAPI> GetAllSourceProducts(Assembly assembly, APIAuditUpgrade audit, RunMode runMode)
		{
			var sourceProducts = new List<IProductAPI>();
			var files = Directory.GetFiles(Path.GetDirectoryName(assembly.Location)).Where(file => Path.GetFileName(file).StartsWith(productAPIPrefix) && file.EndsWith(".dll"));
			foreach (var file in files)
			{
				// The assembly's internal name, not its file name, becomes the namespace and is
				// used to rebuild the file path.
				var assemblyName = AssemblyName.GetAssemblyName(file);

				var product = ProductAPIFactory.Get(assembly, assemblyName.Name, audit);

				// In Production mode a product is kept only when its source can upgrade to live; any
				// other run mode keeps every product found.
				if (product != null && ((product.SourceCanUpgradetoLive) || (!runMode.Equals(RunMode.Production))))
				{
					sourceProducts.Add(product);
				}
			}
			
			return sourceProducts.OrderBy(x => x.ProductName).ToList();
		}

		private static IProductAPI Get(Assembly assembly, string productNamespace, APIAuditUpgrade audit, bool isDestination = false)
		{
			ProductAPIFactory factory = new ProductAPIFactory(productNamespace, audit);
			try
			{
				return factory.SelectProductAPI(assembly);
			}
			catch 
			{
				throw;
			}
			finally
			{
				factory = null;
			}
		}

		private IProductAPI SelectProductAPI(Assembly assembly)
		{
			string path =
				Path.GetDirectoryName(assembly.Location)
				+ Path.DirectorySeparatorChar + ProductNamespace + ".dll";

			Assembly dllToLoad = Assembly.LoadFile(path);
			string className = ProductNamespace + ".ConcreteProductAPI";

			// The type's full name must match exactly; with no match, null is returned and the
			// caller skips the file.
			Type type = dllToLoad.GetTypes().FirstOrDefault(prodAssembly => prodAssembly.FullName == className);
			if (type != null)
			{
				// The type needs a public constructor that takes the path and then the audit
				// object.
				return (IProductAPI)Activator.CreateInstance(type, new object[] {  path, _audit });
			}
			else
			{
				return null;
			}
		}

	}

}
