/*
 * Lets a logic-design block pick one message from the send ports that its related controller
 * stores as JSON, and bind each of that message's signals. It then turns that choice into script
 * code. The DataMsgEditorViewModel getter rebuilds the editor from those ports, and OkCommand
 * copies the editor's bindings into msgDataBindingEditInfo. ExportProperties packs that info, the
 * matching port and the controller guid into a model. ResourceService reads that model back to
 * emit either a hex payload or per-signal assignments, followed by an encode step and a sendMsg
 * call.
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
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.Toolkit.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    /// <summary>
    /// msgDataBindingEditInfo is the one state object shared by the editor, OkCommand, export,
    /// CheckError and code generation. Its selectMsgGuid is matched against design variables in
    /// CheckError and against port message guids in ExportProperties.
    /// </summary>
    internal class MsgWFDXSamplingSend : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.AFDXControllerComponents;component/Resource/Styles/AFDXControllerComponentsStyles.xaml";
        private ILogicDesignItem fatherController;
        /// <summary>
        /// Loaded once by the static constructor, so every instance reuses the same view and
        /// setting templates.
        /// </summary>
        private static ResourceDictionary templateDic;
        /// <summary>
        /// ExportProperties assigns this same object to the exported model, so what OkCommand and
        /// SelectGuid write here is what gets saved and generated.
        /// </summary>
        public MsgDataBindingEditInfo msgDataBindingEditInfo = new MsgDataBindingEditInfo();
        private MsgDataBindingEditorViewModel dataMsgEditorViewModel;

        private string selectMsgName;
        static MsgWFDXSamplingSend()
        {
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        public MsgWFDXSamplingSend()
        {
            ViewTemplate = templateDic["MsgWFDXSamplingSendViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["MsgWFDXSamplingSendSettingTemplate"] as ControlTemplate;
            ComponentStyle = ComponentViewStyle.Send;
            IsResize = false;
        }

        [JsonIgnore]
        [CloneParameter(CloneMode.No)]
        public MsgDataBindingEditorViewModel DataMsgEditorViewModel
        {
            // Every read calls loadIcdMsgs, which discards the previous editor instance and builds
            // a new one from the controller's current ports.
            get
            {
                loadIcdMsgs();
                return dataMsgEditorViewModel;
            }
            set
            {
                dataMsgEditorViewModel = value;
                RaisePropertyChanged("DataMsgEditorViewModel");
            }
        }

        public string SelectMsgName
        {
            get => selectMsgName;
            set { SetProperty(ref selectMsgName, value); }
        }

        /// <summary>
        /// Finds the controller whose Guid equals RelevanceControllerGuid and deserializes its
        /// sendMsgsJson attribute into ports. It keeps only ports whose message has signals. With
        /// no design, no controller or an empty string, the editor is still created, with an empty
        /// list.
        /// </summary>
        private void loadIcdMsgs()
        {
            ObservableCollection<MsgDataInfoViewModel> InIcdMsgInfoViewModels = new ObservableCollection<MsgDataInfoViewModel>();
            if (LogicDesign != null)
            {
                fatherController = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    string sendMsgsJson = (string)fatherController.GetAttribute("sendMsgsJson");
                    if (sendMsgsJson != "")
                    {
                        List<AFDXPort> msgs = JsonConvert.DeserializeObject<List<AFDXPort>>(sendMsgsJson);

                        foreach (AFDXPort port in msgs)
                        {
                            // A message without signals has nothing to bind, so ports with 3, 0
                            // and 2 signals yield two entries.
                            if (port.msg.SignalInMsgs.Count > 0)
                            {
                                InIcdMsgInfoViewModels.Add(new MsgDataInfoViewModel(port.msg,this));
                            }
                        }
                    }
                }
            }
            dataMsgEditorViewModel = new MsgDataBindingEditorViewModel(msgDataBindingEditInfo, InIcdMsgInfoViewModels, this);

            // Keeps the shown name in step with the editor's selection; it is null when nothing is
            // selected.
            SelectMsgName = dataMsgEditorViewModel.SelectMsg?.Name;
        }
        private VariableInfoModel _VarialbeItem;
        public VariableInfoModel VarialbeItem
        {
            get { return _VarialbeItem; }
            set { SetProperty(ref _VarialbeItem, value); }
        }
        /// <summary>
        /// The setter stores the guid and then looks up the matching design variable, so
        /// VarialbeItem follows the selection.
        /// </summary>
        public string SelectGuid
        {
            get
            {
                return msgDataBindingEditInfo.selectMsgGuid;
            }
            set
            {
                msgDataBindingEditInfo.selectMsgGuid = value;
                changeSendVarialbeItem();
            }
        }

        /// <summary>
        /// Scans the design's variables for the selected guid. If several match, the last one wins;
        /// if none match, VarialbeItem keeps its previous value.
        /// </summary>
        private void changeSendVarialbeItem()
        {
            if (LogicDesign != null)
            {
                var VariableItems = LogicDesign?.GetVariables(true, true);

                foreach (var item in VariableItems)
                {
                    if (item.Guid == msgDataBindingEditInfo.selectMsgGuid)
                    {
                        VarialbeItem = item;
                        RaisePropertyChanged("VarialbeItem");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both binding dictionaries from the editor rows, one keyed by signal guid and
        /// one by binding Name, both holding the same binding object. dataMsgEditorViewModel must
        /// already exist from a read of DataMsgEditorViewModel.
        /// </summary>
        [JsonIgnore]
        [CloneParameter(CloneMode.No)]
        public DelegateCommand<Window> OkCommand => _OkCommand
       ?? (_OkCommand = new DelegateCommand<Window>(wins =>
       {
           var signalBindingInfoDict = msgDataBindingEditInfo.signalBindingInfoDict;
           var signalBindingInfoDictName = msgDataBindingEditInfo.signalBindingInfoDictName;
           // Clearing first drops bindings for signals no longer shown, e.g. after switching to a
           // message with fewer signals.
           signalBindingInfoDict.Clear();
           signalBindingInfoDictName.Clear();
           foreach (var item in dataMsgEditorViewModel.SignalInMsgBindingViewModels)
           {
               signalBindingInfoDict[item.SignalInMsgViewModel.Guid] = item.SignalBindingInfoViewModel.signalBindingInfo;
               // Rows sharing a Name overwrite each other, so this dictionary can end up smaller
               // than the guid-keyed one.
               signalBindingInfoDictName[item.SignalBindingInfoViewModel.Name] = item.SignalBindingInfoViewModel.signalBindingInfo;
           }

           SelectMsgName = dataMsgEditorViewModel.SelectMsg?.Name;

           // Only a SettingView is closed; any other window passed in stays open.
           if (wins != null && wins is SettingView)
           {
               wins.Close();
           }

       }));

        [JsonIgnore]
        [CloneParameter(CloneMode.No)]
        public DelegateCommand<Window> CancelCommand => _CancelCommand
           ?? (_CancelCommand = new DelegateCommand<Window>(wins =>
           {
               if (wins != null && wins is SettingView)
               {
                   wins.Close();
               }
           }));



        private DelegateCommand<Window> _OkCommand;
        private DelegateCommand<Window> _CancelCommand;

        /// <summary>
        /// Picks the first port whose message Guid equals selectMsgGuid. sendPort stays null when
        /// nothing matches or the deserialized list is null, and CheckError treats that as a
        /// missing message.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            MsgWFDXSamplingSendModel result = new MsgWFDXSamplingSendModel();
            base.ExportProperties(result);
            if (LogicDesign != null)
            {
                fatherController = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    List<AFDXPort> msgs = JsonConvert.DeserializeObject<List<AFDXPort>>((string)fatherController.GetAttribute("sendMsgsJson"));
                    if (msgs != null)
                    {
                        foreach (AFDXPort msg in msgs)
                        {
                            if (msg.msg.Guid == msgDataBindingEditInfo.selectMsgGuid)
                            {
                                result.sendPort = msg;
                                break;
                            }
                        }
                    }
                }
            }
            result.fatherGuid = LogicDesign?.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault()?.Guid;
            result.msgDataBindingEditInfo = this.msgDataBindingEditInfo;
            return result;
        }
        /// <summary>
        /// Checks first that a message is selected, then that its guid still exists among the
        /// design variables and the controller's ports. The signal loop runs afterwards and its
        /// text replaces any earlier one, so only one error reaches the base.
        /// </summary>
        public override string CheckError(string ErrorText = null)
        {
            this.ErrorText = "";
            if (string.IsNullOrEmpty(msgDataBindingEditInfo.selectMsgGuid))
            {
                this.ErrorText = "未选择消息";
            }
            else if (LogicDesign.GetVariables(true, true).Where(x => x.Guid == msgDataBindingEditInfo.selectMsgGuid).FirstOrDefault() == null || ((MsgWFDXSamplingSendModel)ExportProperties()).sendPort == null)
            {
                this.ErrorText = "选择的消息不存在或被删除，请重新选择";
            }
            // A signal is unassigned when it neither keeps its original value nor has a binding
            // expression; the first one found ends the loop.
            foreach (var item in msgDataBindingEditInfo.signalBindingInfoDict)
            {
                if (!item.Value.isUseOriginalValue && string.IsNullOrEmpty(item.Value.bindingVarExp))
                {
                    this.ErrorText = "发送的消息存在未赋值的信号";
                    break;
                }
            }
            return base.CheckError(this.ErrorText);
        }

        /// <summary>
        /// Adds the selected message guid to the base list only when it is set.
        /// </summary>
        public override List<string> GetVariableChangeList(List<string> Keys = null)
        {
            var result = base.GetVariableChangeList(Keys);

            if (!string.IsNullOrEmpty(msgDataBindingEditInfo.selectMsgGuid))
            {
                result.Add(msgDataBindingEditInfo.selectMsgGuid);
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
            private MsgWFDXSamplingSendModel dataModel;
            /// <summary>
            /// Copies just the five properties that generation reads out of the exported
            /// ElementModel.
            /// </summary>
            public ResourceService(ElementModel DataModel)
            {
                dataModel = new MsgWFDXSamplingSendModel();
                dataModel.Guid = DataModel.GetProperty<string>("Guid");
                dataModel.Name = DataModel.GetProperty<string>("Name");
                dataModel.msgDataBindingEditInfo = DataModel.GetProperty<MsgDataBindingEditInfo>("msgDataBindingEditInfo");
                dataModel.sendPort = DataModel.GetProperty<AFDXPort>("sendPort");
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
                    string	assignmentCode =this.GetLogicCodeSnippet(varManageService);
                    string assignmentCode_with_indent = varManageService.Indent(assignmentCode, 1);
                    return new BlockResourceModel(dataModel.Guid, dataModel.Name, assignmentCode_with_indent);
                }
            }

            /// <summary>
            /// 获取自定义代码
            /// </summary>
            public string GetLogicCodeSnippet(ICodeManagementService varManageService)
            {
                // Needs sendPort to be set, since its portId feeds sendMsg and its msg supplies
                // the signals.
                string snippet = "";
                string sendValueName = "sendData";
                string controlName = varManageService.GetVarName(dataModel.fatherGuid);
                int portId;
                MsgDataInfo msgItem;
                AFDXPort port = dataModel.sendPort;
                portId = port.portId;
                msgItem = port.msg;
                if (dataModel.msgDataBindingEditInfo.dataType == MsgDataType.Hex)
                {
                    // With hexData 0A0B, controller variable ctl and port 3, this gives
                    // sendData=unhex("0A0B") and ctl.sendMsg(3,sendData), each on its own
                    // CRLF-separated line.
                    snippet += string.Format("\r\nsendData=unhex(\"{0}\")\r\n{1}.sendMsg({2},sendData)\r\n", dataModel.msgDataBindingEditInfo.hexData, controlName, portId);
                }
                else
                {
                    string msgName = varManageService.GetVarName(msgItem.Guid);
                    int count = 0;
                    string valueCode = "";
                    // Signals are addressed by position: the first uses member index 0 under the
                    // message variable, the next index 1, and so on, with values taken from
                    // signalBindingInfoDict.
                    foreach (var signalInMsg in msgItem.SignalInMsgs)
                    {
                        string signalValueName = msgName + "." + CodeGeneratorCoreHelper.GetObjectMemberName(count);
                        valueCode += CodeGeneratorCoreHelper.SetSignalValueCode(signalInMsg, signalValueName, dataModel.msgDataBindingEditInfo.signalBindingInfoDict);
                        count++;
                    }
                    snippet += valueCode;
                    // After the assignments, the encode code fills sendData from the selected
                    // message variable and the variable for the guid that GenIcdGuid derives from
                    // selectMsgGuid. The port send follows.
                    snippet += string.Format("\r\n{0}\r\n{1}.sendMsg({2},sendData)\r\n", CodeGeneratorCoreHelper.GetEncodeCodes(msgItem, varManageService.GetVarName(dataModel.msgDataBindingEditInfo.selectMsgGuid), sendValueName,varManageService.GetVarName(CodeGeneratorCoreHelper.GenIcdGuid(dataModel.msgDataBindingEditInfo.selectMsgGuid))), controlName, portId);
                }
                return snippet;
            }
        }
    }
}
