/*
 * Holds, as plain settable properties with no behavior, a data-binding edit info object, one send
 * port and the fatherGuid string.
 */
namespace SelviRa.AFDXControllerComponents.Models.ExportModel
{
    public class MsgWFDXSamplingSendModel : SelviRa.Model.ExportModel.ElementModel
    {
        public SelviRa.Model.InnerModel.MsgDataBindingEditInfo msgDataBindingEditInfo { get; set; }

        public SelviRa.Model.InnerModel.ControllerMsgModels.AFDXPort sendPort { get; set; }

        public string fatherGuid { get; set; }
    }
}
