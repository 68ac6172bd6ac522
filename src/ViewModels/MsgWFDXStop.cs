/*
 * Stops the related controller from generated script. ExportProperties records only the guid of
 * the controller whose Guid equals RelevanceControllerGuid. ResourceService reads that guid back
 * from the exported model and turns it into the controller's variable name, followed by a close()
 * call. No message or port data is involved, so it has no setting template.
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
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    internal class MsgWFDXStop : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.AFDXControllerComponents;component/Resource/Styles/AFDXControllerComponentsStyles.xaml";
        /// <summary>
        /// Built once by the static constructor and shared by every instance.
        /// </summary>
        private static ResourceDictionary templateDic;

        static MsgWFDXStop()
        {
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        public MsgWFDXStop()
        {

            ViewTemplate = templateDic["MsgWFDXStopViewTemplate"] as ControlTemplate;
            ComponentStyle = ComponentViewStyle.Send;
            IsResize = false;
        }


        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            MsgWFDXStopModel result = new MsgWFDXStopModel();
            base.ExportProperties(result);
            // fatherGuid is null when there is no design or no controller with that guid.
            result.fatherGuid = LogicDesign?.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault()?.Guid;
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
            private MsgWFDXStopModel dataModel;
            public ResourceService(ElementModel DataModel)
            {
                dataModel = new MsgWFDXStopModel();
                // Every exported key is copied by name, then fatherGuid is set explicitly with its
                // string type.
                foreach (var item in DataModel.Keys)
                {
                    ObjHelper.SetProperty(dataModel, item, DataModel[item]);
                }
                dataModel.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            }

            public List<LibResource> DependentLibs { get; set; }

            /// <summary>
            /// 获取该组件所有代码片段
            /// </summary>
            public BlockResourceModel GetBlockResourceModel(ICodeManagementService varManageService)
            {

                // Without a naming service the block carries no code; otherwise the close call is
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
                // The controller variable is the same one that the start block's open() and
                // start() calls use, so a controller named ctl yields ctl.close().
                string controlName = varManageService.GetVarName(dataModel.fatherGuid);
                return controlName + ".close()";
            }
        }
    }
}
