/*
 * The host's part of the start: creates the plug-in's module, initialises it with the stand-in
 * container, and prints each component that it registers.
 */
using Prism.Ioc;
using SelviRa.AFDXControllerComponents;
using SelviRa.Core.Helpers;
using System;

namespace Start
{
    internal class Program
    {
        private static void Main()
        {
            var container = new Container();
            var module = new AFDXControllerComponentsModule();
            module.RegisterTypes(container);
            module.OnInitialized(container);
            foreach (var c in ComponentHelper.Components)
            {
                Console.WriteLine($"top-level component: {c.ClassName} [{c.AssemblyName}]");
            }
            foreach (var c in ComponentHelper.ControllerComponents)
            {
                Console.WriteLine($"controller component: {c.ClassName} [{c.AssemblyName}]");
            }
        }
    }
}
