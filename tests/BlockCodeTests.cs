/*
 * Checks the Python that the blocks' resource services write, by building a block model, handing
 * it to the block's ResourceService and comparing the returned code with an exact string. Names
 * come from CodeManagementService, so Guid g becomes var_g and its message object var_g_icd; every
 * block uses controller ctrl, hence var_ctrl.
 */
using SelviRa.AFDXControllerComponents.Models.ExportModel;
using SelviRa.AFDXControllerComponents.ViewModels;
using SelviRa.Interfaces;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Xunit;

namespace SelviRa.AFDXControllerComponents.Tests
{
    public class BlockCodeTests
    {
        private readonly ICodeManagementService codeManagement = new CodeManagementService();

        /// <summary>
        /// Message m1 with two 8-bit signals, speed at bit 0 and mode at bit 8, which become
        /// members m0 and m1 in that order; portId is what the generated send and receive calls
        /// carry.
        /// </summary>
        private static AFDXPort Port(int portId)
        {
            var port = new AFDXPort { portId = portId };
            port.msg.Guid = "m1";
            port.msg.Name = "Msg1";
            port.msg.SignalInMsgs.Add(new SignalInMsg { Guid = "s1", Name = "speed", StartBit = 0, BitLength = 8 });
            port.msg.SignalInMsgs.Add(new SignalInMsg { Guid = "s2", Name = "mode", StartBit = 8, BitLength = 8 });
            return port;
        }

        [Fact]
        public void ReceiveBlockRegistersItsPortAndUnpacksIntoTheMessageVariable()
        {
            var model = new MsgWFDXRecvModel { Guid = "b1", Name = "Recv1", recvPort = Port(7), fatherGuid = "ctrl", selectMsgGuid = "m1", VariableGuid = "m1" };
            var service = new MsgWFDXRecv.ResourceService(model);
            var block = service.GetBlockResourceModel(codeManagement);
            Assert.Equal(("b1", "Recv1"), (block.Guid, block.Name));

            // Receive port 7 is the first argument of setRecvMsg on the controller variable.
            Assert.Equal("var_ctrl.setRecvMsg(7,eventCall)", service.GetEventFunctionRegistCode(codeManagement));
            // The unpack line ends in Environment.NewLine while each member copy ends in \r\n,
            // matching SetValueCode's format; on Windows both are the same pair.
            Assert.Equal("var_m1_icd.unpack(var_ctrl.recvBuf)" + System.Environment.NewLine + "var_m1.m0 = var_m1_icd.speed\r\nvar_m1.m1 = var_m1_icd.mode\r\n",
                service.GetLogicCodeSnippet(codeManagement));

            // Without a target variable the block is expected to give no logic code.
            model.VariableGuid = null;
            Assert.Equal("", new MsgWFDXRecv.ResourceService(model).GetLogicCodeSnippet(codeManagement));
        }

        [Fact]
        public void SamplingSendBlockSendsHexData()
        {
            var editInfo = new MsgDataBindingEditInfo { selectMsgGuid = "m1", dataType = MsgDataType.Hex, hexData = "0A1B" };
            var service = new MsgWFDXSamplingSend.ResourceService(new MsgWFDXSamplingSendModel { Guid = "b2", Name = "Send1", sendPort = Port(3), fatherGuid = "ctrl", msgDataBindingEditInfo = editInfo });
            var block = service.GetBlockResourceModel(codeManagement);

            Assert.Equal(("b2", "Send1"), (block.Guid, block.Name));
            // The hex string goes to unhex unchanged, and the snippet starts with an empty line.
            Assert.Equal("\r\nsendData=unhex(\"0A1B\")\r\nvar_ctrl.sendMsg(3,sendData)\r\n", service.GetLogicCodeSnippet(codeManagement));
        }

        [Fact]
        public void SamplingSendBlockSendsItsBoundSignals()
        {
            var editInfo = new MsgDataBindingEditInfo { selectMsgGuid = "m1" };
            // isUseOriginalValue left false, so speed takes var_v; mode keeps its original value
            // and gets no assignment line.
            editInfo.signalBindingInfoDict["s1"] = new SignalBindingInfo { bindingVarExp = "var_v" };
            editInfo.signalBindingInfoDict["s2"] = new SignalBindingInfo { isUseOriginalValue = true };
            var service = new MsgWFDXSamplingSend.ResourceService(new MsgWFDXSamplingSendModel { sendPort = Port(3), fatherGuid = "ctrl", msgDataBindingEditInfo = editInfo });

            // Only speed (member m0) is assigned; an empty line then precedes the encode part,
            // which copies m0 and m1 into the message object and packs it into sendData.
            Assert.Equal("var_m1.m0 = var_v\r\n\r\nvar_m1_icd.speed = var_m1.m0\r\nvar_m1_icd.mode = var_m1.m1\r\nsendData = var_m1_icd.pack()\r\nvar_ctrl.sendMsg(3,sendData)\r\n",
                service.GetLogicCodeSnippet(codeManagement));
        }

        [Fact]
        public void StartBlockStartsTheEndSystemWithoutMessagesOrLinks()
        {
            var endSystem = new AFDXEndSystem { esId = 4 };
            endSystem.sendPorts.Add(Port(1));
            endSystem.recvPorts.Add(Port(2));
            // The apostrophe checks escaping: the JSON sits inside a single-quoted Python string,
            // so it must appear as \'.
            endSystem.virtualLinks.Add(new AFDXVirtualLink { vlId = 10, dstEsNames = "Pilot's ES," });
            var service = new MsgWFDXStart.ResourceService(new MsgWFDXStartModel { endSystemJson = JsonConvert.SerializeObject(endSystem), fatherGuid = "ctrl" });

            var code = service.GetLogicCodeSnippet(codeManagement);

            // es.json is expected in the temp folder, not in the working folder.
            Assert.False(File.Exists("es.json"));
            var json = File.ReadAllText(Path.Combine(Path.GetTempPath(), "es.json"));
            Assert.Equal("var_ctrl.open()\r\nvar_ctrl.start('" + json.Replace("Pilot's", "Pilot\\'s") + "')", code);
            var written = JObject.Parse(json);
            Assert.Equal(4, (int)written["esId"]);
            foreach (var port in new[] { written["sendPorts"][0], written["recvPorts"][0] })
            {
                // Each port's msg and aFDXVirtualLink are written as empty strings, while the
                // port's own fields such as portId stay.
                Assert.Equal("", (string)port["msg"]);
                Assert.Equal("", (string)port["aFDXVirtualLink"]);
            }
            Assert.Equal(2, (int)written["recvPorts"][0]["portId"]);
        }

        [Fact]
        public void StopBlockClosesItsController()
        {
            var service = new MsgWFDXStop.ResourceService(new MsgWFDXStopModel { fatherGuid = "ctrl" });

            Assert.Equal("var_ctrl.close()", service.GetLogicCodeSnippet(codeManagement));
        }
    }
}
