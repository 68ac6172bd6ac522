/*
 * Holds plain settable properties with no behavior: send and receive port lists, a card name and a
 * channel id.
 */
using System.Collections.Generic;

namespace SelviRa.AFDXControllerComponents.Models.ExportModel
{
    public class MsgWFDXControllerModel : SelviRa.Model.ExportModel.ElementModel
    {
        /// <summary>
        /// Neither list is created here, so both stay null until assigned.
        /// </summary>
        public List<SelviRa.Model.InnerModel.ControllerMsgModels.AFDXPort> sendPorts { get; set; }

        public List<SelviRa.Model.InnerModel.ControllerMsgModels.AFDXPort> recvPorts { get; set; }

        public string CardName { get; set; }

        public int ChannelId { get; set; }
    }
}
