/*
 * Backs a WPF controller block for an AFDX end system, holding its send ports, receive ports and
 * virtual links both as JSON strings and as lists that are lazily deserialized from those strings.
 * On top of the lists sit observable view-model collections for editing; each port is tied to a
 * virtual link by matching vlId. Edits can come from the link edit window, from an end-system XML
 * file or from a network ICD JSON file. OkCommand writes the collections back to the lists and
 * re-serializes every JSON string. The code-generation overrides then read the lists to emit
 * message structures, variables and a Python constructor call for the controller.
 */
using SelviRa.AFDXControllerComponents.Models.ExportModel;
using SelviRa.CodeGenerator.Core;
using SelviRa.Core.Helpers;
using SelviRa.Interfaces;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model.Attributes;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.Enums;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.Toolkit.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    /// <summary>
    /// Port and link edits are made in the view-model collections; the plain lists and JSON strings
    /// are only rewritten by the collection setters and by OkCommand.
    /// </summary>
    internal class MsgWFDXController : ControllerBase
    {
        /// <summary>
        /// Pack URI of the resource dictionary that supplies both control templates.
        /// </summary>
        private const string TemplateUri = "pack://application:,,,/SelviRa.AFDXControllerComponents;component/Resource/Styles/AFDXControllerComponentsStyles.xaml";
        /// <summary>
        /// Loaded once per type by the static constructor and shared by every instance.
        /// </summary>
        private static ResourceDictionary templateDic;
        private AFDXEndSystem _endSystem;

        /// <summary>
        /// Marked JsonIgnore, so persistence goes through endSystemJson instead. On first read it
        /// deserializes that string, or keeps a fresh AFDXEndSystem when the string is empty. After
        /// that the cached object is returned and later changes to the string are not re-read.
        /// </summary>
        [JsonIgnore]
        public AFDXEndSystem endSystem
        {
            get
            {
                if (_endSystem == null)
                {
                    _endSystem = new AFDXEndSystem();
                    if (endSystemJson != "")
                    {
                        _endSystem = JsonConvert.DeserializeObject<AFDXEndSystem>(endSystemJson);
                    }

                }
                return _endSystem;
            }
            set
            {
                if (value != _endSystem)
                {
                    _endSystem = value;
                    RaisePropertyChanged("endSystem");
                }

            }
        }
        /// <summary>
        /// JSON form of endSystem. OkCommand rewrites it.
        /// </summary>
        public string endSystemJson = "";

        /// <summary>
        /// Filled on first read of sendPorts, from sendMsgsJson or as an empty list. This object
        /// stays cached until the setter replaces it.
        /// </summary>
        private List<AFDXPort> _sendPorts;

        [JsonIgnore]
        public List<AFDXPort> sendPorts
        {
            get
            {
                if (_sendPorts == null)
                {
                    _sendPorts = new List<AFDXPort>();
                    if (sendMsgsJson != "")
                    {
                        _sendPorts = JsonConvert.DeserializeObject<List<AFDXPort>>(sendMsgsJson);
                    }

                }
                return _sendPorts;
            }
            set
            {
                if (value != _sendPorts)
                {
                    _sendPorts = value;
                    RaisePropertyChanged("sendPorts");
                }

            }
        }
        /// <summary>
        /// JSON of the send ports. It is read only when _sendPorts is still null, so writing it
        /// later does not refresh sendPorts.
        /// </summary>
        public string sendMsgsJson = "";
        private List<AFDXPort> _recvPorts;

        [JsonIgnore]
        public List<AFDXPort> recvPorts
        {
            get
            {
                if (_recvPorts == null)
                {
                    _recvPorts = new List<AFDXPort>();
                    if (recvMsgsJson != "")
                    {
                        _recvPorts = JsonConvert.DeserializeObject<List<AFDXPort>>(recvMsgsJson);
                    }

                }
                return _recvPorts;
            }
            set
            {
                if (value != _recvPorts)
                {
                    _recvPorts = value;
                    RaisePropertyChanged("recvPorts");
                }

            }
        }
        public string recvMsgsJson = "";
        /// <summary>
        /// Lazily built from virtualLinksJson, in the same way as the port lists.
        /// </summary>
        private List<AFDXVirtualLink> _virtualLinks;

        [JsonIgnore]
        public List<AFDXVirtualLink> virtualLinks
        {
            get
            {
                if (_virtualLinks == null)
                {
                    _virtualLinks = new List<AFDXVirtualLink>();
                    if (virtualLinksJson != "")
                    {
                        _virtualLinks = JsonConvert.DeserializeObject<List<AFDXVirtualLink>>(virtualLinksJson);
                    }

                }
                return _virtualLinks;
            }
            set
            {
                if (value != _virtualLinks)
                {
                    _virtualLinks = value;
                    RaisePropertyChanged("virtualLinks");
                }

            }
        }
        public string virtualLinksJson = "";
        /// <summary>
        /// Used as a set of the VL ids referenced by any port: each key maps to itself. OkCommand
        /// rebuilds it to decide which virtual links are kept.
        /// </summary>
        public Dictionary<int, int> vildDic = new Dictionary<int, int>();

        private int cardId;

        public int CardId
        {
            get { return cardId; }
            set { SetProperty(ref cardId, value); }
        }
        private int channelId;

        public int ChannelId
        {
            get { return channelId; }
            set { SetProperty(ref channelId, value); }
        }

        private string eSName = "";

        public string ESName
        {
            get { return eSName; }
            set { SetProperty(ref eSName, value); }
        }


        /// <summary>
        /// GetCodeResourceServices passes card index 1 for this default name and 0 for any other
        /// name.
        /// </summary>
        private string cardName = "WFDX100";

        public string CardName
        {
            get { return cardName; }
            set { SetProperty(ref cardName, value); }
        }

        /// <summary>
        /// Tree nodes that are not AFDXPortViewModel give null here, and the SelectPort setter
        /// ignores null, so the previous selection stays.
        /// </summary>
        public void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectPort = e.NewValue as AFDXPortViewModel;
        }

        private ObservableCollection<AFDXPortViewModel> sendPortViewModel;
        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public ObservableCollection<AFDXPortViewModel> SendPortViewModel
        {
            // Built once, from sendPorts. Reading VirtualLinksViewModel first builds the link
            // collection, so each port can be attached to the model of the first link whose VlId
            // equals its vlId. A port with no matching link keeps whatever aFDXVirtualLink it
            // already had.
            get
            {
                if (sendPortViewModel == null)
                {
                    sendPortViewModel = new ObservableCollection<AFDXPortViewModel>();
                    foreach (var portItem in sendPorts)
                    {
                        foreach (var virtualLink in VirtualLinksViewModel)
                        {
                            if (virtualLink.VlId == portItem.vlId)
                            {
                                portItem.aFDXVirtualLink = virtualLink.model;
                                break;
                            }
                        }                        
                        sendPortViewModel.Add(new AFDXPortViewModel(portItem));
                    }
                }
                return sendPortViewModel;
            }
            set
            {
                // Replacing the collection resyncs sendPorts in place. The list object is cleared
                // and refilled from each item's afdxPort, so its reference stays the same.
                if(value != sendPortViewModel)
                {
                    sendPortViewModel = value;
                    sendPorts.Clear();
                    foreach(AFDXPortViewModel item in sendPortViewModel)
                    {
                        sendPorts.Add(item.afdxPort);
                    }                    
                    RaisePropertyChanged("SendPortViewModel");
                }                
            }
        }
        private ObservableCollection<AFDXPortViewModel> recvPortViewModel;
        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public ObservableCollection<AFDXPortViewModel> RecvPortViewModel
        {
            get
            {
                // Same lazy build as SendPortViewModel, but from recvPorts.
                if (recvPortViewModel == null)
                {
                    recvPortViewModel = new ObservableCollection<AFDXPortViewModel>();
                    foreach (var portItem in recvPorts)
                    {
                        foreach (var virtualLink in VirtualLinksViewModel)
                        {
                            if (virtualLink.VlId == portItem.vlId)
                            {
                                portItem.aFDXVirtualLink = virtualLink.model;
                                break;
                            }
                        }
                        recvPortViewModel.Add(new AFDXPortViewModel(portItem));
                    }
                }
                return recvPortViewModel;
            }
            set
            {
                // Keeps recvPorts in step with the new collection by clearing and refilling the
                // same list object.
                if(value != recvPortViewModel)
                {
                    recvPortViewModel = value;
                    RaisePropertyChanged("RecvPortViewModel");
                    recvPorts.Clear();
                    foreach(AFDXPortViewModel item in recvPortViewModel)
                    {
                        recvPorts.Add(item.afdxPort);
                    }
                }                
            }
        }
        private ObservableCollection<AFDXVirtualLinkViewModel> virtualLinksViewModel;
        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public ObservableCollection<AFDXVirtualLinkViewModel> VirtualLinksViewModel
        {
            get
            {
                // Wraps each AFDXVirtualLink from virtualLinks, in list order.
                if (virtualLinksViewModel == null)
                {
                    virtualLinksViewModel = new ObservableCollection<AFDXVirtualLinkViewModel>();
                    foreach (var portItem in virtualLinks)
                    {                       
                        virtualLinksViewModel.Add(new AFDXVirtualLinkViewModel(portItem));
                    }
                }
                return virtualLinksViewModel;
            }
            set
            {
                // Refills virtualLinks from the models of the new collection. LoadXMLConfigFunc
                // relies on this both when it imports and when it restores after a failure.
                if (value != virtualLinksViewModel)
                {
                    virtualLinksViewModel = value;
                    RaisePropertyChanged("VirtualLinksViewModel");
                    virtualLinks.Clear();
                    foreach (AFDXVirtualLinkViewModel item in virtualLinksViewModel)
                    {
                        virtualLinks.Add(item.model);
                    }
                }
            }
        }
        private AFDXPortViewModel selectPort;
        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public AFDXPortViewModel SelectPort
        {
            get
            {
                return selectPort;
            }
            // Any non-null value switches the detail panel on and the tip off, even when the same
            // port is selected again.
            set
            {
                if(value != null)
                {
                    isSelectMsg = Visibility.Visible;
                    isDisplayTip = Visibility.Hidden;
                    RaisePropertyChanged("isDisplayTip");
                    RaisePropertyChanged("isSelectMsg");
                }
                // Only a new, non-null port changes the selection. SelectVL is then moved to the
                // first link with the same VlId; if none matches, SelectVL keeps its previous
                // value.
                if (value != null && value != selectPort)
                {
                    selectPort = value;
                    RaisePropertyChanged("SelectPort");
                    foreach (AFDXVirtualLinkViewModel item in VirtualLinksViewModel)
                    {
                        if (item.VlId == selectPort.VlId)
                        {
                            SelectVL = item;
                            break;
                        }
                    }
                }
            }
        }

        private Visibility _isSelectMsg = Visibility.Hidden;

        [JsonIgnore]
        public Visibility isSelectMsg
        {
            get
            {
                return _isSelectMsg;
            }
            set
            {
                if (value != _isSelectMsg)
                {
                    _isSelectMsg = value;
                    RaisePropertyChanged("isSelectMsg");
                }
            }
        }

        /// <summary>
        /// Derived from isSelectMsg: Visible exactly when isSelectMsg is Hidden, otherwise Hidden.
        /// </summary>
        public Visibility isDisplayTip
        {
            get
            {
                if (isSelectMsg == Visibility.Hidden)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            // The assigned value is discarded; assigning only raises a change notification so the
            // bound view re-reads the derived value.
            set
            {
                RaisePropertyChanged("isDisplayTip");
            }
        }

        public override void OpenSettingView()
        {
            base.OpenSettingView();            
        }
        /// <summary>
        /// Scratch link edited by the link edit window. NewSendPortFunc and NewRecvPortFunc replace
        /// it, and ConfirmCommand reads it. The initial empty link keeps bindings from seeing null.
        /// </summary>
        private AFDXVirtualLinkViewModel _aFDXVirtualLinkViewModel = new AFDXVirtualLinkViewModel(new AFDXVirtualLink());

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public AFDXVirtualLinkViewModel aFDXVirtualLinkViewModel
        {
            get
            {
                return _aFDXVirtualLinkViewModel;
            }
            set
            {
                if (value != _aFDXVirtualLinkViewModel)
                {
                    _aFDXVirtualLinkViewModel = value;
                    RaisePropertyChanged("aFDXVirtualLinkViewModel");
                }
            }
        }

        /// <summary>
        /// Link shown for the selected port; the SelectPort setter moves it.
        /// </summary>
        private AFDXVirtualLinkViewModel selectVL = new AFDXVirtualLinkViewModel(new AFDXVirtualLink());
        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public AFDXVirtualLinkViewModel SelectVL
        {
            get { return selectVL; }
            set
            {
                if(value != selectVL)
                {
                    selectVL = value;
                    RaisePropertyChanged("SelectVL");
                }
            }
        }

        private DelegateCommand<object> loadXMLConfig;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<object> LoadXMLConfig
        {
            get
            {
                // Created on first access and reused afterwards; the other command properties
                // follow the same pattern.
                return loadXMLConfig == null ? loadXMLConfig = new DelegateCommand<object>(LoadXMLConfigFunc) : loadXMLConfig;
            }
        }

        private DelegateCommand<object> loadAfdxNetIcdConfig;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<object> LoadAfdxNetIcdConfig
        {
            get
            {
                return loadAfdxNetIcdConfig == null ? loadAfdxNetIcdConfig = new DelegateCommand<object>(LoadAfdxNetIcdConfigFunc) : loadAfdxNetIcdConfig;
            }
        }

        private DelegateCommand<object> newRecvPort;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<object> NewRecvPort
        {
            get
            {
                return newRecvPort == null ? newRecvPort = new DelegateCommand<object>(NewRecvPortFunc) : newRecvPort;
            }
        }

        private DelegateCommand<object> newSendPort;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<object> NewSendPort
        {
            get
            {
                return newSendPort == null ? newSendPort = new DelegateCommand<object>(NewSendPortFunc) : newSendPort;
            }
        }

        private DelegateCommand<object> delPort;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<object> DelPort
        {
            get
            {
                return delPort == null ? delPort = new DelegateCommand<object>(DelPortFunc) : delPort;
            }
        }

        private DelegateCommand<Window> _ConfirmCommand;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<Window> ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    // Adds a new port that uses the link described by aFDXVirtualLinkViewModel.
                    // The isSend flag, set when the edit window was opened, decides whether the
                    // port goes to the send or the receive collection.
                    _ConfirmCommand = new DelegateCommand<Window>((wins) =>
                    {
                        AFDXPort port = new AFDXPort();
                        AFDXPortViewModel afdxPortView = new AFDXPortViewModel(port);                        
                        // The scratch link is added only when its VlId is new. For example, if VL
                        // 12 already exists, the new port is bound to the existing VL 12 model and
                        // the scratch values are not stored.
                        if (VirtualLinksViewModel.Where(x => x.VlId == aFDXVirtualLinkViewModel.VlId).FirstOrDefault() == null)
                        {
                            VirtualLinksViewModel.Add(aFDXVirtualLinkViewModel);
                        }
                        // After the check above a link with this VlId is always present, so
                        // FirstOrDefault finds one.
                        afdxPortView.VirtualLink = VirtualLinksViewModel.Where(x => x.VlId == aFDXVirtualLinkViewModel.VlId).FirstOrDefault().model;
                        port.vlId = aFDXVirtualLinkViewModel.VlId;
                        if (isSend)
                        {
                            sendPortViewModel.Add(afdxPortView);
                        }
                        else
                        {
                            recvPortViewModel.Add(afdxPortView);
                        }                       
                        // Selecting the new port shows its detail panel through the SelectPort
                        // setter.
                        SelectPort = afdxPortView;
                        wins?.Close();                        
                    });                    
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// Set by NewSendPortFunc (true) or NewRecvPortFunc (false) and read by ConfirmCommand.
        /// </summary>
        public bool isSend = false;

        private DelegateCommand<Window> _OkCommand;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<Window> OkCommand
        {
            get
            {
                if (_OkCommand == null)
                {
                    // Commits the edit collections. Each port's vlId is taken from its attached
                    // link, the lists are rebuilt, unused links are dropped, every JSON string is
                    // re-serialized, and the window is closed if it is a SettingView.
                    _OkCommand = new DelegateCommand<Window>((wins) =>
                    {
                        vildDic.Clear();
                        recvPorts.Clear();
                        foreach(AFDXPortViewModel item in recvPortViewModel)
                        {
                            // The link chosen in the editor wins over the port's stored vlId.
                            item.afdxPort.vlId = item.afdxPort.aFDXVirtualLink.vlId;
                            recvPorts.Add(item.afdxPort);
                            // Records each distinct VL id once, whether it comes from a send or a
                            // receive port.
                            if (!vildDic.ContainsKey(item.afdxPort.vlId))
                            {
                                vildDic[item.afdxPort.vlId] = item.afdxPort.vlId;
                            }                            
                        }
                        sendPorts.Clear();
                        foreach(AFDXPortViewModel item in sendPortViewModel)
                        {
                            item.afdxPort.vlId = item.afdxPort.aFDXVirtualLink.vlId;                            
                            sendPorts.Add(item.afdxPort);
                            if (!vildDic.ContainsKey(item.afdxPort.vlId))
                            {
                                vildDic[item.afdxPort.vlId] = item.afdxPort.vlId;
                            }
                        }
                        // Only links referenced by at least one port survive. For example, links
                        // 10, 20 and 30 with ports on 10 and 30 leave 10 and 30.
                        virtualLinks.Clear();
                        foreach (AFDXVirtualLinkViewModel item in virtualLinksViewModel)
                        {                            
                            if (vildDic.ContainsKey(item.model.vlId))
                            {
                                virtualLinks.Add(item.model);
                            }
                        }

                        // Serialized after the rebuild, so the JSON matches the lists exactly.
                        sendMsgsJson = JsonConvert.SerializeObject(sendPorts);
                        recvMsgsJson = JsonConvert.SerializeObject(recvPorts);
                        virtualLinksJson = JsonConvert.SerializeObject(virtualLinks);

                        // The end system carries the same list objects and is serialized last, so
                        // endSystemJson contains the ports and links as well.
                        endSystem.sendPorts = sendPorts;
                        endSystem.recvPorts = recvPorts;
                        endSystem.virtualLinks = virtualLinks;
                        endSystemJson = JsonConvert.SerializeObject(endSystem);

                        if (wins != null && wins is SettingView)
                        {
                            wins.Close();
                        }                        
                    });
                }
                return _OkCommand;
            }
        }

        private DelegateCommand<Window> _CancelCommand;

        [CloneParameter(CloneMode.Ignore, 0)]
        [JsonIgnore]
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    // Closes the settings window without writing the collections back to the lists
                    // and JSON strings; only OkCommand does that.
                    _CancelCommand = new DelegateCommand<Window>((wins) =>
                    {
                        if (wins != null && wins is SettingView)
                        {
                            wins.Close();
                        }
                    });
                }
                return _CancelCommand;
            }
        }


        static MsgWFDXController()
        {
            // The template dictionary is loaded from the assembly resource before the first
            // instance is built.
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        public MsgWFDXController() : base()
        {
            // Both templates are looked up by key in the shared dictionary.
            ViewTemplate = templateDic["MsgWFDXControllerViewTemplate"] as ControlTemplate;

            SettingTemplate = templateDic["MsgWFDXControllerSettingTemplate"] as ControlTemplate;

            // Fixed block size, and resizing is turned off.
            Width = 100;
            Height = 125;
            IsResize = false;
        }

        /// <summary>
        /// Prepares an empty scratch link and opens the non-modal link edit window bound to this
        /// controller. The window edits aFDXVirtualLinkViewModel, and its ConfirmCommand creates
        /// the port.
        /// </summary>
        public void NewSendPortFunc(object obj)
        {
            AFDXVirtualLink afdxVirtualLink = new AFDXVirtualLink();            
            aFDXVirtualLinkViewModel = new AFDXVirtualLinkViewModel(afdxVirtualLink);            
            Views.WFDXLinkEditWindow editWindow = new Views.WFDXLinkEditWindow();
            editWindow.DataContext = this;
            editWindow.Show();
            // Set after Show returns. This is still before any confirm, because Show does not
            // block and confirm runs later on the same UI thread.
            isSend = true;
        }

        /// <summary>
        /// Removing from both collections works for either kind of port; Remove on the collection
        /// that lacks the item has no effect.
        /// </summary>
        public void DelPortFunc(object obj)
        {
            sendPortViewModel.Remove(SelectPort);
            recvPortViewModel.Remove(SelectPort);
            // Assigning a fresh port makes the setter set isSelectMsg to Visible, so the next line
            // must follow it to hide the detail panel again.
            SelectPort = new AFDXPortViewModel(new AFDXPort());
            isSelectMsg = Visibility.Hidden;
            isDisplayTip = Visibility.Visible;
        }

        public void NewRecvPortFunc(object obj)
        {
            AFDXVirtualLink afdxVirtualLink = new AFDXVirtualLink();
            aFDXVirtualLinkViewModel = new AFDXVirtualLinkViewModel(afdxVirtualLink);
            Views.WFDXLinkEditWindow editWindow = new Views.WFDXLinkEditWindow();
            editWindow.DataContext = this;
            editWindow.Show();
            isSend = false;
        }

        /// <summary>
        /// Scans the committed lists, not the edit collections. Each failing check overwrites
        /// ErrorText, so only the last problem found is passed to the base check. Receive ports
        /// need both a destination and a source IP; send ports only a destination IP.
        /// </summary>
        public override string CheckError(string ErrorText = null)
        {
            this.ErrorText = "";
            foreach(var item in recvPorts)
            {
                if (string.IsNullOrEmpty(item.dstIp))
                {
                    this.ErrorText = "输出消息块中{" + item.msg.Name + "}存在消息配置错误  ： 其中{DstIp}未填";
                }
                if (string.IsNullOrEmpty(item.srcIp))
                {
                    this.ErrorText = "输出消息块中{" + item.msg.Name + "}存在消息配置错误  ： 其中{SrcIp}未填";
                }
            }
            // Send ports are checked for an empty destination IP only.
            foreach(var item in sendPorts)
            {
                if (string.IsNullOrEmpty(item.dstIp))
                {
                    this.ErrorText = "输出消息块中{" + item.msg.Name + "}存在消息配置错误  ： 其中{DstIp}未填";
                }
            }
            return base.CheckError(this.ErrorText);
        }

        /// <summary>
        /// Imports an end-system XML file and replaces the ports and links with its contents.
        /// Message structures already defined on existing ports are carried over by port id. Any
        /// exception restores the previous collections and shows an error notification.
        /// </summary>
        public void LoadXMLConfigFunc(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "请选择AFDX终端xml配置";
            openFileDialog.Filter = "XML文件(*.xml)|*.xml";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Read through the getters so the collections exist before they are saved for
                // rollback.
                var oldSendPortViewModel = SendPortViewModel;
                var oldRecvPortViewModel = RecvPortViewModel;
                var oldVirtualLinksViewModel = VirtualLinksViewModel;
                try
                {
                    // Keeps the MsgDataInfo of every port that already has signals, keyed by
                    // PortId, so it can be put back on the imported port with the same id. When a
                    // send and a receive port share an id, the receive port's entry is the one
                    // kept.
                    bool isExistField = false;
                    Dictionary<int, MsgDataInfo> msgDic = new Dictionary<int, MsgDataInfo>();
                    foreach(var item in sendPortViewModel)
                    {
                        if (item.MsgStruct.MsgDataInfo.SignalInMsgs.Count > 0)
                        {
                            msgDic[item.PortId] = item.MsgStruct.MsgDataInfo;
                            isExistField = true;
                        }
                    }
                    foreach (var item in recvPortViewModel)
                    {
                        if (item.MsgStruct.MsgDataInfo.SignalInMsgs.Count > 0)
                        {
                            msgDic[item.PortId] = item.MsgStruct.MsgDataInfo;
                            isExistField = true;
                        }
                    }

                                    
                    // Writing the fields directly bypasses the setters, so the lists are not
                    // cleared until the new collections are assigned through the properties below.
                    sendPortViewModel = new ObservableCollection<AFDXPortViewModel>();
                    recvPortViewModel = new ObservableCollection<AFDXPortViewModel>();
                    virtualLinksViewModel = new ObservableCollection<AFDXVirtualLinkViewModel>();

                    string file_name = openFileDialog.FileName;
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, the document loader does not fetch external resources such
                    // as DTDs or external entities.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(file_name);
                    // Expects a CfgFileGlobal root containing an EndSystemTable element. If either
                    // is missing, a null reference is thrown and the catch rolls back.
                    XmlNode root = xmlDocument.SelectSingleNode("CfgFileGlobal").SelectSingleNode("EndSystemTable");
                    ESName = root.Attributes["Name"].Value;
                    string ipAddress = root.SelectNodes("PartitionItem")[0].Attributes["IPAddress"].Value;
                    endSystem.esId = int.Parse(ipAddress.Split('.')[2]);


                    ObservableCollection<AFDXVirtualLinkViewModel> afdxVirtualLinkViewModels = new ObservableCollection<AFDXVirtualLinkViewModel>();
                    // Send VLs supply BAG, jitter, VLID and Lmax. Parsing uses the current
                    // culture, and a malformed number throws into the catch.
                    foreach (XmlElement item in root.SelectNodes("ES_SndVL"))
                    {
                        AFDXVirtualLink link = new AFDXVirtualLink();
                        link.bag = int.Parse(item.Attributes["BAG"].Value);
                        link.jitter = float.Parse(item.Attributes["Jitter"].Value);
                        link.vlId = int.Parse(item.Attributes["VLID"].Value);
                        link.lmax = int.Parse(item.Attributes["Lmax"].Value);

                        // Each destination name is appended followed by a comma; for example,
                        // names A and B append "A,B,".
                        foreach (XmlElement item_1 in item.SelectNodes("DstESNameList"))
                        {
                            link.dstEsNames += item_1.Attributes["DstESName"].Value + ",";
                        }
                        afdxVirtualLinkViewModels.Add(new AFDXVirtualLinkViewModel(link));
                    }
                    // Receive VLs supply only VLID and SkewMax. They go into the same collection
                    // as send VLs, so if an id appears twice, lookups by id take the first entry.
                    foreach (XmlElement item in root.SelectNodes("ES_RcvVL"))
                    {
                        AFDXVirtualLink link = new AFDXVirtualLink();
                        link.vlId = int.Parse(item.Attributes["VLID"].Value);
                        link.skew = int.Parse(item.Attributes["SkewMax"].Value);
                        foreach (XmlElement item_1 in item.SelectNodes("DstESNameList"))
                        {
                            link.dstEsNames += item_1.Attributes["DstESName"].Value + ",";
                        }
                        afdxVirtualLinkViewModels.Add(new AFDXVirtualLinkViewModel(link));
                    }
                    // Going through the setter also rebuilds the virtualLinks list before the
                    // ports look up their links.
                    VirtualLinksViewModel = afdxVirtualLinkViewModels;

                    // Receive ports take their link from the RxVlId attribute. The link's model is
                    // attached when a link with that id was imported.
                    foreach (XmlElement item in root.SelectNodes("ReceivePort"))
                    {
                        AFDXPort port = new AFDXPort();
                        port.portId = int.Parse(item.Attributes["PortId"].Value);
                        port.srcIp = item.Attributes["SrcIP"].Value;
                        port.dstIp = item.Attributes["DstIP"].Value;
                        port.dstUdpPort = int.Parse(item.Attributes["DstUDP"].Value);
                        port.samplingFreq = int.Parse(item.Attributes["SamplingFrequency"].Value);
                        port.srcUdpPort = int.Parse(item.Attributes["SrcUDP"].Value);
                        port.len = int.Parse(item.Attributes["MessageLength"].Value);
                        port.type = (AFDXPortType)int.Parse(item.Attributes["PortType"].Value);
                        port.vlId = int.Parse(item.Attributes["RxVlId"].Value);

                        foreach (var item1 in VirtualLinksViewModel)
                        {
                            if (item1.VlId == port.vlId)
                            {
                                port.aFDXVirtualLink = item1.model;
                                break;
                            }
                        }
                        RecvPortViewModel.Add(new AFDXPortViewModel(port));
                    }
                    // Reassigning the property sorts the ports by PortId and resyncs recvPorts
                    // from the sorted order.
                    RecvPortViewModel = new ObservableCollection<AFDXPortViewModel>(recvPortViewModel.OrderBy(item => item.PortId));
                    // Send ports read TxVlId and TxSubvlId and have no SrcIP attribute.
                    foreach (XmlElement item in root.SelectNodes("SendPort"))
                    {
                        AFDXPort port = new AFDXPort();
                        port.portId = int.Parse(item.Attributes["PortId"].Value);
                        port.dstIp = item.Attributes["DstIP"].Value;
                        port.dstUdpPort = int.Parse(item.Attributes["DstUDP"].Value);
                        port.samplingFreq = int.Parse(item.Attributes["SamplingFrequency"].Value);
                        port.srcUdpPort = int.Parse(item.Attributes["SrcUDP"].Value);
                        port.subVlId = int.Parse(item.Attributes["TxSubvlId"].Value);
                        port.len = int.Parse(item.Attributes["MessageLength"].Value);
                        port.type = (AFDXPortType)int.Parse(item.Attributes["PortType"].Value);
                        port.vlId = int.Parse(item.Attributes["TxVlId"].Value);                        
                        foreach (var item1 in VirtualLinksViewModel)
                        {
                            if(item1.VlId == port.vlId)
                            {
                                port.aFDXVirtualLink = item1.model;
                                break;
                            }
                        }
                        AFDXPortViewModel afdxPortView = new AFDXPortViewModel(port);
                        SendPortViewModel.Add(afdxPortView);
                    }
                    // Sorting and list resync are the same as for receive ports.
                    SendPortViewModel = new ObservableCollection<AFDXPortViewModel>(sendPortViewModel.OrderBy(item => item.PortId));
                    // Saved structures are reattached only to imported ports whose portId matches
                    // a saved key; ports without a match keep the message their constructor gave
                    // them.
                    if (isExistField)
                    {
                        foreach(var item in sendPortViewModel)
                        {
                            if (msgDic.ContainsKey(item.afdxPort.portId))
                            {
                                item.afdxPort.msg = msgDic[item.afdxPort.portId];
                            }
                        }

                        foreach (var item in recvPortViewModel)
                        {
                            if (msgDic.ContainsKey(item.afdxPort.portId))
                            {
                                item.afdxPort.msg = msgDic[item.afdxPort.portId];
                            }
                        }
                    }
                    HandyControl.Controls.Growl.Success("导入完成");
                }
                catch (Exception)
                {
                    // The setters also rebuild the underlying lists from the restored collections.
                    SendPortViewModel = oldSendPortViewModel;
                    RecvPortViewModel = oldRecvPortViewModel;
                    VirtualLinksViewModel = oldVirtualLinksViewModel;
                    HandyControl.Controls.Growl.Error("xml文件配置导入有误");
                }
            }
        }

        /// <summary>
        /// Reads a network ICD JSON file and assigns message structures and names to existing ports
        /// whose id matches each message's id. Ports and links are not added or removed. A file
        /// without VirtualLinks returns without any notification.
        /// </summary>
        public void LoadAfdxNetIcdConfigFunc(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "请选择AFDX网络json配置";
            openFileDialog.Filter = "json文件(*.json)|*.json";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    JObject root = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(openFileDialog.FileName));
                    if (root["VirtualLinks"] == null)
                    {
                        return;
                    }
                    foreach (var link in root["VirtualLinks"])
                    {
                        var vlid = link["VLID"].ToObject<int>();
                        foreach (var msg in link["Icd"]["AFDXMsgs"])
                        {
                            var subVLID = msg["SubVLID"].ToObject<int>();
                            var SrcPort = msg["SrcPort"].ToObject<int>();
                            var DstPort = msg["DstPort"].ToObject<int>();
                            int portId = msg["id"].ToObject<int>();
                            string MsgStruct = msg["MsgStruct"].ToString();
                            string msgName = msg["Name"].ToString();
                            // Each message gets its own MsgDataInfo, with RefreshGuid applied and
                            // then a new 32-character dash-free GUID, so repeated imports produce
                            // distinct identifiers.
                            MsgDataInfo dataInfo = JsonConvert.DeserializeObject<MsgDataInfo>(MsgStruct);
                            dataInfo.RefreshGuid();
                            dataInfo.Guid = Guid.NewGuid().ToString().Replace("-","");
                            // Both collections are searched; a send port and a receive port with
                            // the same id would share this same MsgDataInfo instance.
                            foreach(var item in SendPortViewModel)
                            {
                                if (portId == item.afdxPort.portId)
                                {
                                    item.afdxPort.msg = dataInfo;
                                    item.MsgName = msgName;
                                }
                            }
                            foreach (var item in RecvPortViewModel)
                            {
                                if (portId == item.afdxPort.portId)
                                {
                                    item.afdxPort.msg = dataInfo;
                                    item.MsgName = msgName;
                                }
                            }
                        }
                    }

                    HandyControl.Controls.Growl.Success("导入完成");
                }
                catch
                {
                    // Any missing key or bad value in the JSON ends up here. Ports updated before
                    // the error keep their new messages.
                    HandyControl.Controls.Growl.Error("json文件配置导入有误");
                }
            }
        }
        /// <summary>
        /// Lookup by name for the base class; names other than the six listed return null.
        /// </summary>
        public override object GetAttribute(string AttributeName)
        {
            switch (AttributeName)
            {
                case "endSystem":
                    return endSystem;
                case "recvPorts":
                    return recvPorts;
                case "sendPorts":
                    return sendPorts;
                case "recvMsgsJson":
                    return recvMsgsJson;                
                case "sendMsgsJson":
                    return sendMsgsJson;
                case "endSystemJson":
                    return endSystemJson;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds one object variable per port whose message has signals, after the base variables.
        /// The variable's Guid and its object definition both use the message Guid.
        /// </summary>
        public override List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {
            // Called with IsSelfBuilt false, so the structure list includes whatever the base
            // returns in that mode plus the port message structures.
            var structures = GetStructures(false);
            var variables = base.GetVariables(IsSelfBuilt, isBuiltIncomponent);
            // When built-in component variables are not requested, only the base variables are
            // returned.
            if (!isBuiltIncomponent)
            {
                return variables;
            }
            for (int i = 0; i < sendPorts.Count; i++)
            {
                if (sendPorts[i].msg.SignalInMsgs.Count > 0)
                {
                    ObservableCollection<StructureInfoModel> varItemStructs = new ObservableCollection<StructureInfoModel>();
                    // AddRange consumes the query right away, so capturing the loop index i in the
                    // lambda sees the current value.
                    varItemStructs.AddRange(structures.Where(x => x.Guid == sendPorts[i].msg.Guid));            

                    variables.Add(new VariableInfoModel()
                    {
                        Guid = sendPorts[i].msg.Guid,
                        VariableName = sendPorts[i].msg.Name,
                        VariableValue = "",
                        VariableType = VariableType.Obj,
                        ObjectDefineGuid = sendPorts[i].msg.Guid,
                        ObjectValues = varItemStructs,
                        Region = this.Region,
                        VariableSource = VariableSourceEnum.自建,
                        FatherId = this.FatherId
                    });
                }
            }
            for (int i = 0; i < recvPorts.Count; i++)
            {
                if (recvPorts[i].msg.SignalInMsgs.Count > 0)
                {
                    ObservableCollection<StructureInfoModel> varItemStructs = new ObservableCollection<StructureInfoModel>();
                    varItemStructs.AddRange(structures.Where(x => x.Guid == recvPorts[i].msg.Guid));

                    variables.Add(new VariableInfoModel()
                    {
                        Guid = recvPorts[i].msg.Guid,
                        VariableName = recvPorts[i].msg.Name,
                        VariableValue = "",
                        VariableType = VariableType.Obj,
                        ObjectDefineGuid = recvPorts[i].msg.Guid,
                        ObjectValues = varItemStructs,
                        Region = this.Region,
                        VariableSource = VariableSourceEnum.自建,
                        FatherId = this.FatherId
                    });
                }
            }
            return variables;
        }
        /// <summary>
        /// For each port whose message has signals, appends the structure models generated from
        /// that message. Send ports come before receive ports.
        /// </summary>
        public override List<StructureInfoModel> GetStructures(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {
            List<StructureInfoModel> structures = base.GetStructures(IsSelfBuilt, isBuiltIncomponent);
            if (!isBuiltIncomponent)
            {
                return structures;
            }
            foreach(var item in sendPorts)
            {
                if(item.msg.SignalInMsgs.Count > 0)
                {
                    structures.AddRange(
                        item.msg.MsgDataInfoConvertToSignalInMsg().GenStructureInfoModels());
                }
            }
            foreach (var item in recvPorts)
            {
                if (item.msg.SignalInMsgs.Count > 0)
                {
                    structures.AddRange(
                        item.msg.MsgDataInfoConvertToSignalInMsg().GenStructureInfoModels());
                }
            }
            return structures;
        }

        /// <summary>
        /// Copies both port lists and the card settings onto a new MsgWFDXControllerModel after the
        /// base fills in its common properties.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            MsgWFDXControllerModel model = new MsgWFDXControllerModel();
            base.ExportProperties(model);
            model.recvPorts = recvPorts;
            model.sendPorts = sendPorts;
            model.CardName = CardName;
            model.ChannelId = ChannelId;            
            return model;
        }

        /// <summary>
        /// Adds the message Guid of every port, with or without signals. A Guid shared by several
        /// ports appears more than once.
        /// </summary>
        public override List<string> GetVariableChangeList(List<string> Keys = null)
        {
            var variObjDefines = base.GetVariableChangeList(Keys);
            foreach (var item in recvPorts)
            {
                variObjDefines.Add(item.msg.Guid);
            }
            foreach (var item in sendPorts)
            {
                variObjDefines.Add(item.msg.Guid);
            }
            return variObjDefines;
        }

        /// <summary>
        /// Rebuilds a MsgWFDXControllerModel from the exported data and returns one resource
        /// service. That service holds the message class definitions, one instance variable per
        /// message with signals, the DLL library reference, and the controller's constructor call.
        /// </summary>
        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            MsgWFDXControllerModel model = new MsgWFDXControllerModel();
            // Every exported key is copied by name first. The port lists are then fetched again as
            // typed lists, so they are not left in a different deserialized form.
            foreach (var property in DataModel.Keys)
            {
                ObjHelper.SetProperty(model, property, DataModel[property]);
            }            
            model.recvPorts = ObjHelper.GetProperty<List<AFDXPort>>(DataModel, "recvPorts");
            model.sendPorts = ObjHelper.GetProperty<List<AFDXPort>>(DataModel, "sendPorts");
            List<ICodeResourceService> codeResourceServices = new List<ICodeResourceService>();
            // Registers the AFDXController DLL under the import name used in the constructor call
            // below.
            LibResourceModel libResource = new LibResourceModel(LibTypeEnum.DLL, "AFDXController", ImportTypeEnum.FromImport, AssemblyName, "WINDHOVER_AFDXController");
            ResourceService resourceService = new ResourceService();
            var importCode = "";
            foreach (var port in model.sendPorts)
            {
                if (port.msg.SignalInMsgs.Count > 0)
                {
                    // Definitions are concatenated with CRLF separators into one import snippet.
                    importCode += port.msg.GenMsgDataInfoDefineCode() + "\r\n";
                    // The instance's value is a constructor call of the message's generated class
                    // name.
                    resourceService.InternalVariables.Add(new VariableInfoModel()
                    {
                        Guid = port.msg.Guid.GenIcdGuid(),
                        VariableType = VariableType.Obj,
                        VariableValue = port.msg.Guid.GetClassName() + "() ",
                    });
                }
            }
            foreach (var port in model.recvPorts)
            {
                if (port.msg.SignalInMsgs.Count > 0)
                {
                    importCode += port.msg.GenMsgDataInfoDefineCode() + "\r\n";
                    resourceService.InternalVariables.Add(new VariableInfoModel()
                    {
                        Guid = port.msg.Guid.GenIcdGuid(),
                        VariableType = VariableType.Obj,
                        VariableValue = port.msg.Guid.GetClassName() + "() ",
                    });
                }
            }
            resourceService.ImportCodeSnippet = importCode;            
            resourceService.LibResourceModels.Add(libResource);
            resourceService.DependentLibs.Add(new PythonLibResource(libResource));
            // A local derived from CardName, separate from the CardId property.
            var cardId = 0;
            if (model.CardName == "WFDX100")
            {
                cardId += 1;
            }
            // For example, CardName WFDX100 with ChannelId 2 produces
            // WINDHOVER_AFDXController.AFDXController('WFDX100',1,2).
            resourceService.InternalVariables.Add(new VariableInfoModel()
            {
                Guid = model.Guid,
                VariableType = VariableType.Obj,
                VariableName = "AFDX控制器",
                VariableValue = $"WINDHOVER_AFDXController.AFDXController('{model.CardName}',{cardId},{model.ChannelId})"
            });
            codeResourceServices.Add(resourceService);

            

            return codeResourceServices;
        }

        /// <summary>
        /// Plain holder filled by GetCodeResourceServices.
        /// </summary>
        public class ResourceService : IPyCodeResourceService
        {
            public List<LibResourceModel> LibResourceModels { get; set; } = new List<LibResourceModel>();

            public List<LibResource> DependentLibs { get; set; } = new List<LibResource>();

            public string ImportCodeSnippet { get; set; }

            public List<VariableInfoModel> InternalVariables { get; set; } = new List<VariableInfoModel>();

            /// <summary>
            /// Returns the stored snippet; the management service argument is not used.
            /// </summary>
            public string GetImportCodeSnippet(ICodeManagementService varManageService)
            {
                return ImportCodeSnippet;
            }
        }
    }
}
