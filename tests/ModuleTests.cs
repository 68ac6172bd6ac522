/*
 * Initialises the module against a fresh container, then checks the static ComponentHelper lists:
 * exactly one controller, its four blocks in a fixed order, each block naming that controller as
 * its father, and every entry in the same assembly.
 */
using Prism.Ioc;
using SelviRa.Core.Helpers;
using System.Linq;
using Xunit;

namespace SelviRa.AFDXControllerComponents.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void InitialisingRegistersTheControllerAndItsFourBlocks()
        {
            var container = new Container();
            var module = new AFDXControllerComponentsModule();
            module.RegisterTypes(container);

            module.OnInitialized(container);

            var controller = Assert.Single(ComponentHelper.Components);
            Assert.StartsWith("SelviRa.AFDXControllerComponents.ViewModels.MsgWFDXController,", controller.ClassName);
            // The class names are assembly-qualified, so the text before the first comma is kept
            // and its last dot segment taken, for example "X.ViewModels.MsgWFDXRecv, Asm" becomes
            // "MsgWFDXRecv".
            Assert.Equal(new[] { "MsgWFDXRecv", "MsgWFDXSamplingSend", "MsgWFDXStart", "MsgWFDXStop" },
                ComponentHelper.ControllerComponents.Select(c => c.ClassName.Split(',')[0].Split('.').Last()));
            Assert.All(ComponentHelper.ControllerComponents, c => Assert.Equal(controller.ClassName, c.FatherController));
            Assert.All(ComponentHelper.ControllerComponents.Append(controller), c => Assert.Equal("AFDXControllerAssembly", c.AssemblyName));
        }
    }
}
