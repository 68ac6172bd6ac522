/*
 * A diagram block that binds to one receive port of a parent AFDX controller and generates the
 * code that handles messages arriving on it. The Msgs getter reads the controller's "recvMsgsJson"
 * attribute, deserializes it into ports and lists those that carry signals. Choosing one through
 * SelectMsg records its Guid and looks up a variable with the same Guid. ExportProperties repeats
 * the controller lookup and copies the chosen port and the Guids into a MsgWFDXRecvModel, and
 * CheckError depends on that export. ResourceService reads those fields back from an element model
 * and emits a registration snippet and an unpacking snippet.
 */
using SelviRa.Core.Helpers;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.Enums;
using SelviRa.Model.ExportModel;
using SelviRa.AFDXControllerComponents.Models.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.Core.ViewModels;
using SelviRa.Interfaces.CodeGenerator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SelviRa.Interfaces;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    internal class MsgWFDXRecv : InvokableBase
    {
        /// <summary>
        /// Pack URI of the style dictionary that holds this block's view and setting templates.
        /// </summary>
        private const string TemplateUri = "pack://application:,,,/SelviRa.AFDXControllerComponents;component/Resource/Styles/AFDXControllerComponentsStyles.xaml";

        private ILogicDesignItem fatherController;
        private static ResourceDictionary templateDic;

        /// <summary>
        /// A static constructor runs once, before the type is first used, so every instance shares
        /// one parsed dictionary.
        /// </summary>
        static MsgWFDXRecv()
        {
            templateDic = new ResourceDictionary { Source = new Uri(TemplateUri) };
        }

        public MsgWFDXRecv()
        {
            // The as-casts leave the template null when the key is absent or its resource is not a
            // ControlTemplate.
            ViewTemplate = templateDic["MsgWFDXRecvViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["MsgWFDXRecvSettingTemplate"] as ControlTemplate;
            // The block is fixed at 55 by 55, cannot be resized and has no border.
            TriggerType = TriggerTypeEnum.Conditions;
            Width = 55;
            Height = 55;
            IsResize = false;
            IsShowBorder = false;
        }


        /// <summary>
        /// A stored variable Guid that ExportProperties falls back on only while VariableItem is
        /// still null.
        /// </summary>
        public string VariableGuid {
            get {
                return _VariableGuid;
            }
            set {
                SetProperty(ref _VariableGuid, value);
            }
        }

        /// <summary>
        /// Filled by the SelectMsg setter when a design variable shares the selected message's
        /// Guid.
        /// </summary>
        public VariableInfoModel VariableItem {
            get {
                return _VariableItem;
            }
            set {
                SetProperty(ref _VariableItem, value);
            }
        }

        /// <summary>
        /// Each read clears the collection and rebuilds it from the controller's current JSON, so
        /// the list tracks the controller's ports. It is empty whenever LogicDesign or the matching
        /// controller is missing.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<MsgDataInfoViewModel> Msgs
        {
            get
            {
                msgs.Clear();
                if (LogicDesign != null)
                {
                    fatherController =  LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                    if (fatherController != null)
                    {
                        var fjson = (string)fatherController.GetAttribute("recvMsgsJson");
                        // The JSON text "null" yields a null list, which the next check turns into
                        // an empty collection.
                        recvMsgs = JsonConvert.DeserializeObject<List<AFDXPort>>(fjson);
                        if (recvMsgs != null)
                        {
                            foreach (var msg in recvMsgs)
                            {
                                // Only ports whose message has at least one signal are offered.
                                if(msg.msg.SignalInMsgs.Count > 0)
                                {
                                    MsgDataInfoViewModel itemNew = new MsgDataInfoViewModel(msg.msg, this);
                                    msgs.Add(itemNew);
                                    // Re-selects the rebuilt item whose Guid matches the stored
                                    // selection, so the choice survives the rebuild.
                                    if (selectMsgGuid == msg.msg.Guid)
                                    {
                                        SelectMsg = itemNew;
                                    }
                                }
                            }
                        }
                    }
                }
                return msgs;
            }
            set
            {
                // A replaced collection is cleared and refilled on the next read of the getter.
                if (value != msgs)
                {
                    msgs = value;
                    RaisePropertyChanged("Msgs");
                }
            }
        }

        /// <summary>
        /// The persisted selection. It outlives list rebuilds and drives export, error checking and
        /// the variable change list.
        /// </summary>
        public string selectMsgGuid;

        #region 消息配置页面逻辑交互
        /// <summary>
        /// The most recently deserialized port list. It is written both by the Msgs getter and by
        /// ExportProperties.
        /// </summary>
        [JsonIgnore]
        public List<AFDXPort> recvMsgs
        {
            get;
            set;
        }

        private ObservableCollection<MsgDataInfoViewModel> msgs = new ObservableCollection<MsgDataInfoViewModel>();

        private string _msgName = "";

        public string msgName
        {
            get
            {
                return _msgName;
            }
            set
            {
                if (_msgName != value)
                {
                    _msgName = value;
                    RaisePropertyChanged("msgName");
                }
            }
        }

        [JsonIgnore]
        public MsgDataInfoViewModel SelectMsg
        {
            get
            { return selectMsg; }

            set
            {
                // Null is ignored, so clearing the list does not erase the recorded selection.
                if (selectMsg != value && value != null)
                {
                    selectMsg = value;
                    selectMsgGuid = value.Guid;                    
                    // Writes the backing field directly and raises the notification by hand,
                    // bypassing the msgName setter's comparison.
                    _msgName = value.Name;
                    RaisePropertyChanged("msgName");

                    // If several variables share the Guid, the last one visited becomes
                    // VariableItem.
                    var variables = LogicDesign.GetVariables(true, true);
                    foreach (var item in variables)
                    {
                        if (item.Guid == selectMsgGuid)
                        {
                            VariableItem = item;
                            RaisePropertyChanged("VariableItem");
                        }
                    }
                    RaisePropertyChanged("SelectMsg");
                }
            }
        }

        private string _VariableGuid;

        private VariableInfoModel _VariableItem;

        #endregion

        private MsgDataInfoViewModel selectMsg;

        /// <summary>
        /// Reloads the controller's port list so the exported port reflects its current
        /// configuration. If the controller cannot be found, the previously cached recvMsgs is used
        /// instead.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var result = new MsgWFDXRecvModel();
            base.ExportProperties(result);
            if (LogicDesign != null)
            {
                fatherController = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    var fjson = (string)fatherController.GetAttribute("recvMsgsJson");
                    recvMsgs = JsonConvert.DeserializeObject<List<AFDXPort>>(fjson);
                }
            }
            if (recvMsgs != null)
            {
                foreach (var msg in recvMsgs)
                {
                    // The first port whose message Guid matches is exported. With no match,
                    // recvPort stays null.
                    if (msg.msg.Guid == selectMsgGuid)
                    {
                        result.recvPort= msg;
                        break;
                    }
                }
            }
            result.selectMsgGuid = selectMsgGuid;
            // A Guid loaded without a resolved item is kept. Otherwise the item's Guid is used,
            // which is null when neither is set.
            if (VariableGuid != null && VariableItem == null)
            {
                result.VariableGuid = VariableGuid;
            }
            else
            {
                result.VariableGuid = VariableItem?.Guid;
            }
            // This is the controller's own Guid when it is found, so it equals
            // RelevanceControllerGuid, and it is null otherwise.
            result.fatherGuid= LogicDesign?.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault()?.Guid;
            return result;
        }

        /// <summary>
        /// Each failing check overwrites ErrorText, so only the last message survives. A valid
        /// block needs a selected Guid, a design variable with that Guid and a controller port
        /// whose message still matches it.
        /// </summary>
        public override string CheckError(string ErrorText = null)
        {
            this.ErrorText = "";
            if(string.IsNullOrEmpty(VariableGuid)&& VariableItem == null)
            {
                this.ErrorText = "未选择消息";
            }
            if (string.IsNullOrEmpty(selectMsgGuid))
            {
                this.ErrorText = "未选择消息";
            }
            else
            {
                // Calling ExportProperties here re-reads the controller JSON, so a port deleted
                // from the controller is reported.
                if (LogicDesign.GetVariables(true, true).Where(x => x.Guid == selectMsgGuid).FirstOrDefault() == null || ((MsgWFDXRecvModel)ExportProperties()).recvPort == null)
                {
                    this.ErrorText = "选择的消息不存在或被删除，请重新选择";
                }
            }
            return base.CheckError(this.ErrorText);
        }

        /// <summary>
        /// Adds the selected message Guid to the keys reported by the base class when a selection
        /// exists.
        /// </summary>
        public override List<string> GetVariableChangeList(List<string> Keys = null)
        {
            var result = base.GetVariableChangeList(Keys);
            if (!string.IsNullOrEmpty(selectMsgGuid))
            {
                result.Add(selectMsgGuid);
            }
            return result;
        }

        /// <summary>
        /// Each call wraps the given model in a new single ResourceService.
        /// </summary>
        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var result = new List<ICodeResourceService>();
            var cr = new ResourceService(DataModel);
            result.Add(cr);
            return result;
        }

        /// <summary>
        /// Generates code from a snapshot of the exported model, not from the live view model.
        /// </summary>
        public class ResourceService : IPyCodeResourceService
        {
            /// <summary>
            /// 依赖库文件读取集合
            /// </summary>
            public List<LibResource> DependentLibs { get; set; }

            MsgWFDXRecvModel dataModel;

            public ResourceService(ElementModel DataModel)
            {
                // The six properties are copied by name, so they must keep the same names as on
                // MsgWFDXRecvModel.
                dataModel = new MsgWFDXRecvModel();
                dataModel.Guid = ObjHelper.GetProperty<string>(DataModel, nameof(dataModel.Guid));
                dataModel.Name = ObjHelper.GetProperty<string>(DataModel, nameof(dataModel.Name));
                dataModel.recvPort = ObjHelper.GetProperty<AFDXPort>(DataModel, nameof(dataModel.recvPort));
                dataModel.fatherGuid = ObjHelper.GetProperty<string>(DataModel, nameof(dataModel.fatherGuid));
                dataModel.selectMsgGuid = ObjHelper.GetProperty<string>(DataModel, nameof(dataModel.selectMsgGuid));
                dataModel.VariableGuid = ObjHelper.GetProperty<string>(DataModel, nameof(dataModel.VariableGuid));
            }

            /// <summary>
            /// 获取块资源模型。
            /// </summary>
            /// <param name="varManageService">代码管理服务</param>
            /// <returns></returns>
            public BlockResourceModel GetBlockResourceModel(ICodeManagementService varManageService)
            {
                // Without a management service, only the Guid and name are returned, with no code.
                if (varManageService == null)
                {
                    return new EventBlockResourceModel(dataModel.Guid, dataModel.Name);
                }
                // Both snippets are indented one level before being placed in the event block.
                var indentNum = 1;
                var codeSnippet1 = varManageService.Indent(GetEventFunctionRegistCode(varManageService), indentNum);
                var codeSnippet2 = varManageService.Indent(GetLogicCodeSnippet(varManageService), indentNum);


                return new EventBlockResourceModel(dataModel.Guid, dataModel.Name, codeSnippet1, codeSnippet2);
            }

            /// <summary>
            /// 获取事件函数注册代码片段。
            /// </summary>
            /// <param name="varManageService"></param>
            /// <returns></returns>
            public string GetEventFunctionRegistCode(ICodeManagementService varManageService)
            {
                var controllVarName = varManageService.GetVarName(dataModel.fatherGuid);

                int id = dataModel.recvPort.portId;

                // For a controller variable named c1 and port 3, this produces
                // "c1.setRecvMsg(3,eventCall)".
                return $"{controllVarName}.setRecvMsg({id},eventCall)";
            }

            /// <summary>
            /// 获取逻辑代码片段
            /// </summary>
            /// <param name="varManageService">代码管理服务</param>
            /// <returns></returns>
            public string GetLogicCodeSnippet(ICodeManagementService varManageService)
            {
                var codeSnippet = "";

                var controllVarName = varManageService.GetVarName(dataModel.fatherGuid);

                var msg = dataModel.recvPort.msg;
                // When no variable Guid was exported, the logic snippet stays an empty string.
                if (dataModel.VariableGuid != null)
                {
                    // First unpacks the controller's receive buffer into the variable named for
                    // the selected message, then appends one assignment per signal.
                    codeSnippet = $"{varManageService.GetIcdVarName(dataModel.selectMsgGuid)}.unpack({controllVarName}.recvBuf)";
                    codeSnippet += System.Environment.NewLine;
                    var i = 0;
                    foreach (var signal in msg.SignalInMsgs)
                    {
                        // The running index starts at 0 and follows the order of SignalInMsgs, so
                        // the first signal gets 0, the second 1, and so on.
                        codeSnippet += SelviRa.CodeGenerator.Core.CodeGeneratorCoreHelper.SetValueCode(
                            signal,
                            varManageService.GetVarName(SelviRa.CodeGenerator.Core.CodeGeneratorCoreHelper.GenIcdGuid(msg.Guid)),
                             varManageService.GetVarName(msg.Guid),
                            i++);
                    }
                }
                return codeSnippet;
            }
        }
    }
}
