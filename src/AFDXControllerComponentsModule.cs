/*
 * Registers this plug-in's component definitions at startup: it reads the JSON stored under the
 * assembly name, deserializes it into an assembly model and sorts the components into two shared
 * lists. Nothing is registered with the container.
 */
using SelviRa.Core.Helpers;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace SelviRa.AFDXControllerComponents
{
    [Module(ModuleName = "AFDXControllerComponentsModule", OnDemand = false)]
    public class AFDXControllerComponentsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var rm = containerProvider.Resolve<IRegionManager>();
            const string assemblyName = "AFDXControllerAssembly";
            var str = AssemblyHelper.GetAssemblyJson(assemblyName);
            if (!string.IsNullOrEmpty(str))
            {
                var assemblyModel = JsonHelper.DeserializeObject<Model.InnerModel.Assembly.AssemblyModel>(str);
                // Each component is stamped with the assembly name. It then goes to
                // ComponentHelper.Components when FatherController is null or empty, and to
                // ControllerComponents otherwise.
                foreach (var c in assemblyModel.Components)
                {
                    c.AssemblyName = assemblyName;
                    if (string.IsNullOrEmpty(c.FatherController))
                    {
                        ComponentHelper.Components.Add(c);
                    }
                    else
                    {
                        ComponentHelper.ControllerComponents.Add(c);
                    }
                }
            }


        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
