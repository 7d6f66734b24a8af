// STAND-IN for the embedded resources of System.Data.Entity (EF4) that Mono's build of the
// assembly does not carry: the EDM schemas (CSDL, SSDL, MSL, provider manifest XSDs) and the
// SqlClient provider manifest. When EF4 asks its own assembly for one of them and finds
// nothing, the resource is taken from the EntityFramework package's assemblies, which carry
// the same resources under the same names. The package's SqlClient provider manifest also
// names the type HierarchyId, which EF4 does not know; it is handed on without it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;

namespace EntityFrameworkResources
{
    public static class EdmResources
    {
        private const string ProviderManifest = "System.Data.Resources.SqlClient.SqlProviderServices.ProviderManifest.xml";
        private static Assembly manifestAssembly;

        public static void Register()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, args) =>
            {
                if (args.Name == ProviderManifest)
                {
                    return manifestAssembly ?? (manifestAssembly = BuildManifestAssembly());
                }

                return args.Name.StartsWith("System.Data.Resources.", StringComparison.Ordinal) ? typeof(System.Data.Entity.DbContext).Assembly : null;
            };
        }

        private static Assembly BuildManifestAssembly()
        {
            XDocument manifest;
            using (Stream stream = typeof(System.Data.Entity.SqlServer.SqlProviderServices).Assembly.GetManifestResourceStream(ProviderManifest))
            {
                manifest = XDocument.Load(stream);
            }

            manifest.Descendants().Where(e => e.Attributes().Any(a => a.Value == "HierarchyId")).Select(e => e.Name.LocalName == "Type" ? e : e.AncestorsAndSelf().First(f => f.Name.LocalName == "Function")).Distinct().ToList().ForEach(e => e.Remove());

            string folder = Path.Combine(Path.GetTempPath(), "EdmResources-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AssemblyName name = new AssemblyName("EdmProviderManifest");
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = builder.DefineDynamicModule(name.Name, name.Name + ".dll");
            MemoryStream content = new MemoryStream();
            manifest.Save(content);
            content.Position = 0;
            module.DefineManifestResource(ProviderManifest, content, ResourceAttributes.Public);
            builder.Save(name.Name + ".dll");
            return Assembly.LoadFrom(Path.Combine(folder, name.Name + ".dll"));
        }
    }
}
