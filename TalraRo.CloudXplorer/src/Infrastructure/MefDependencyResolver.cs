/*
 * Resolves services from one MEF composition container built at type load. The container's catalog
 * is this assembly plus every matching plug-in DLL in the startup folder, and all resolver
 * instances share it. The Resolve methods lock on the container, so lookups through them run one
 * at a time. A failed lookup yields a default value or an empty sequence rather than an exception.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System;
using System.Linq;
using System.Reflection;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure
{
    internal class MefDependencyResolver : IDependencyResolver
    {
        static readonly CompositionContainer ProductionSettingCompositionContainer;

        static MefDependencyResolver()
        {
            // The executing assembly's catalog is listed first in the aggregate, ahead of the
            // plug-in DLLs found by the pattern.
            var deploymentCatalog1 = new DirectoryCatalog(System.Windows.Forms.Application.StartupPath, "TalraRo.CloudXplorer.*.dll");
            var deploymentCatalog2 = new AssemblyCatalog(Assembly.GetExecutingAssembly());
            ProductionSettingCompositionContainer = new CompositionContainer(new AggregateCatalog {
                                                        Catalogs = { deploymentCatalog2, deploymentCatalog1}});
        }

        public MefDependencyResolver()
        {
            // Satisfies this instance's own imports from the shared container.
            AttributedModelServices.ComposeParts(ProductionSettingCompositionContainer, this);
        }

        ///<summary>
        /// Gets a service of the type specified.
        ///</summary>
        public T GetInstance<T>()
        {
            try
            {
                // GetExportedValue throws when there is no export or more than one, and both cases
                // return default(T) here.
                return ProductionSettingCompositionContainer.GetExportedValue<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        ///<summary>
        /// Gets all available services of the type specified.
        ///</summary>
        public IEnumerable<T> GetInstances<T>()
        {
            try
            {
                return ProductionSettingCompositionContainer.GetExportedValues<T>();
            }
            catch (Exception)
            {
                return Enumerable.Empty<T>();
            }
        }

        public T Resolve<T>()
        {
            // Lookups through Resolve and ResolveAll hold this lock, while calls made straight to
            // GetInstance or GetInstances do not.
            lock (ProductionSettingCompositionContainer)
            {
                return GetInstance<T>();
            }
        }

        public T Resolve<T>(StorageAccountType type)
        {
            lock (ProductionSettingCompositionContainer)
            {
                // Takes the first export whose metadata AccountType matches, or default(T) when
                // none does.
                var export = ProductionSettingCompositionContainer.GetExports<T, IDependencyMetadata>()
                                     .FirstOrDefault(x => x.Metadata.AccountType == type);
                return export != null ? export.Value : default(T);
            }
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            lock (ProductionSettingCompositionContainer)
            {
                return GetInstances<T>();
            }
        }
    }
}
