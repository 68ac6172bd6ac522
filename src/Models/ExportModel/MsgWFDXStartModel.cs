/*
 * Holds only two strings, endSystemJson and fatherGuid, with no behavior.
 */
namespace SelviRa.AFDXControllerComponents.Models.ExportModel
{
    public class MsgWFDXStartModel : SelviRa.Model.ExportModel.ElementModel
    {
        public string endSystemJson { get; set; }

        public string fatherGuid { get; set; }
    }
}
