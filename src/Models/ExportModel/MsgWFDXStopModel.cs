/*
 * Adds only the fatherGuid string to what ElementModel carries.
 */
namespace SelviRa.AFDXControllerComponents.Models.ExportModel
{
    public class MsgWFDXStopModel : SelviRa.Model.ExportModel.ElementModel
    {
        public string fatherGuid { get; set; }
    }
}
