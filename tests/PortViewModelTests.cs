/*
 * Wraps an AFDXPort in its view model and checks that the display name combines message name,
 * virtual link id and source UDP port, and that edits write through to the port.
 */
using SelviRa.AFDXControllerComponents.ViewModels;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using System.Collections.Generic;
using Xunit;

namespace SelviRa.AFDXControllerComponents.Tests
{
    public class PortViewModelTests
    {
        [Fact]
        public void DisplayNameFollowsMessageNameLinkAndSourcePort()
        {
            var port = new AFDXPort { srcUdpPort = 5000, aFDXVirtualLink = new AFDXVirtualLink { vlId = 10 } };
            port.msg.Name = "Msg1";
            var viewModel = new AFDXPortViewModel(port);
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal("Msg1(VL:10-5000)", viewModel.DisPlayName);

            viewModel.MsgName = "Msg2";
            viewModel.SrcUdpPort = 6000;

            // Each setter raises its own property first and then DisPlayName, so one edit yields
            // two notifications in this order.
            Assert.Equal(new[] { "MsgName", "DisPlayName", "SrcUdpPort", "DisPlayName" }, changed);
            Assert.Equal("Msg2(VL:10-6000)", viewModel.DisPlayName);
            Assert.Equal("Msg2", port.msg.Name);
        }
    }
}
