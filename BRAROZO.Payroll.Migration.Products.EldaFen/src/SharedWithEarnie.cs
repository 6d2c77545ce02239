// EldaFen keeps its data as Earnie does: it compiles Earnie's DataExtensions and its enumerations of
// the codes in those databases (BRAROZO.Payroll.Migration.Products.Earnie/src/Extensions/DataExtensions.cs, Services/EarnieEnumerations.cs)
// and uses them in every file, as Earnie's DataExtensions uses EldaFen's own extensions.
global using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
global using BRAROZO.Payroll.Migration.Products.Earnie.Services;
global using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
