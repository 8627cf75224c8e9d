using System;
using System.Reflection;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Helper methods to get assembly attributes.
    /// </summary>
    public static class AssemblyAttributes
    {
        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        public static Version AssemblyVersion
        {
            get
            {
                // The version comes from the assembly that defines App, while product and company
                // below come from the executing assembly. They agree only while both types share
                // one assembly.
                Type type = typeof(App);
                return type.Assembly.GetName().Version;
            }
        }

        /// <summary>
        /// Gets the assembly product.
        /// </summary>
        public static string AssemblyProduct
        {
            get
            {
                var assembly = Assembly.GetExecutingAssembly();
                var attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // With no attribute an empty string is returned, never null, and only the first
                // attribute is read.
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        /// <summary>
        /// Gets the assembly company. This is used by the Options page to get the publisher without relying on Registry.
        /// </summary>
        public static string AssemblyCompany
        {
            get
            {
                var assembly = Assembly.GetExecutingAssembly();
                var attributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // Same fallback as the product: empty string when the attribute is absent.
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
    }
}
