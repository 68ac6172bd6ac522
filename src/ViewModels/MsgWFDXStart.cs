/*
 * Starts the related controller from generated script, passing along the end-system description
 * that the controller stores as JSON. ExportProperties copies that JSON and the controller guid
 * into the model, and ResourceService reads them back. It strips each port's message and
 * virtual-link data, saves the result to a temp file and emits open() followed by start(json).
 */
using SelviRa.AFDXControllerComponents.Models.ExportModel;
using SelviRa.CodeGenerator.Core;
using SelviRa.Core.Helpers;
using SelviRa.Core.ViewModels;
using SelviRa.Interfaces;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model;
using SelviRa.Model.Attributes;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.Toolkit.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    internal class MsgWFDXStart : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.AFDXControllerComponents;component/Resource/Styles/AFDXControllerComponentsStyles.xaml";
        /// <summary>
        /// Built once by the static constructor and shared by every instance.
        /// </summary>
        private static ResourceDictionary templateDic;

        static MsgWFDXStart()
        {
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        public MsgWFDXStart()
        {

            ViewTemplate = templateDic["MsgWFDXStartViewTemplate"] as ControlTemplate;
            ComponentStyle = ComponentViewStyle.Send;
            IsResize = false;
        }

        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            MsgWFDXStartModel result = new MsgWFDXStartModel();
            base.ExportProperties(result);
            if (LogicDesign != null)
            {
                // Both values come from the controller whose Guid equals RelevanceControllerGuid;
                // each is null when no such controller exists.
                result.endSystemJson = (string)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault()?.GetAttribute("endSystemJson");
                result.fatherGuid = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault()?.Guid;
            }
            return result;
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            List<ICodeResourceService> services = new List<ICodeResourceService>();
            ResourceService resourceService = new ResourceService(DataModel);
            services.Add(resourceService);
            return services;
        }
        public class ResourceService : IPyCodeResourceService
        {
            private MsgWFDXStartModel dataModel = new MsgWFDXStartModel();
            public ResourceService(ElementModel DataModel)
            {
                // Every key of the exported model is first copied by name. The two controller
                // values are then set explicitly, so they hold the typed values whatever the
                // generic copy did.
                foreach (var item in DataModel.Keys)
                {
                    ObjHelper.SetProperty(dataModel, item, DataModel[item]);
                }
                dataModel.endSystemJson = DataModel.GetProperty<string>("endSystemJson");
                dataModel.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            }

            public List<LibResource> DependentLibs { get; set; }

            /// <summary>
            /// 获取该组件所有代码片段
            /// </summary>
            public BlockResourceModel GetBlockResourceModel(ICodeManagementService varManageService)
            {

                // Without a naming service the block carries no code; otherwise the snippet is
                // indented one level.
                if (varManageService == null)
                {
                    return new BlockResourceModel(dataModel.Guid, dataModel.Name);
                }
                else
                {
                    string assignmentCode = this.GetLogicCodeSnippet(varManageService);
                    string assignmentCode_with_indent = varManageService.Indent(assignmentCode, 1);
                    return new BlockResourceModel(dataModel.Guid, dataModel.Name, assignmentCode_with_indent);
                }
            }

            /// <summary>
            /// 获取自定义代码
            /// </summary>
            public string GetLogicCodeSnippet(ICodeManagementService varManageService)
            {
                // Expects endSystemJson to hold an object with sendPorts and recvPorts arrays.
                string fileName = "es.json";
                string controlName = varManageService.GetVarName(dataModel.fatherGuid);
                String jsonStr = dataModel.endSystemJson;
                JObject jo = JsonConvert.DeserializeObject<JObject>(jsonStr);

                // Each port keeps its other fields, but msg and aFDXVirtualLink become empty
                // strings, so those nested objects are left out of the start argument.
                foreach (JToken jt in jo["sendPorts"])
                {
                    jt["msg"] = "";
                    jt["aFDXVirtualLink"] = "";

                }
                foreach (JToken jt in jo["recvPorts"])
                {
                    jt["msg"] = "";
                    jt["aFDXVirtualLink"] = "";
                }
                jsonStr = JsonConvert.SerializeObject(jo);

                // Writes the trimmed JSON to es.json in the temp folder, replacing any earlier
                // copy, before building the snippet.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), fileName),jsonStr);

                // The JSON is inlined in a single-quoted literal. Backslashes are doubled before
                // quotes are escaped, so the backslash added to a quote is not doubled again:
                // a'b\c becomes a\'b\\c.
                return controlName + ".open()\r\n" + controlName + ".start('" + jsonStr.Replace("\\", "\\\\").Replace("'", "\\'") + "')";
            }
        }
    }
}
