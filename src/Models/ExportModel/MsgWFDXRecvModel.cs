/*
 * Holds a receive element's data as plain properties with no behavior: the selectMsgGuid and
 * VariableGuid strings, one receive port and fatherGuid.
 */
namespace SelviRa.AFDXControllerComponents.Models.ExportModel
{
    public class MsgWFDXRecvModel : SelviRa.Model.ExportModel.ElementModel
    {
        public string selectMsgGuid { get; set; }

        public string VariableGuid { get; set; }

        public SelviRa.Model.InnerModel.ControllerMsgModels.AFDXPort recvPort { get; set; }

        public string fatherGuid { get; set; }
    }
}
