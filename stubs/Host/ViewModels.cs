/*
 * Stand-in for the host program's message view models: a message for binding, and the editor of a
 * send block's message choice, signal bindings and hex data.
 */
using Prism.Mvvm;
using SelviRa.Model.InnerModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelviRa.Core.ViewModels
{
    public class MsgDataInfoViewModel : BindableBase
    {
        /// <summary>owner: the component or port view model that shows the message.</summary>
        public MsgDataInfoViewModel(MsgDataInfo msgDataInfo, object owner)
        {
            MsgDataInfo = msgDataInfo;
        }

        public MsgDataInfo MsgDataInfo { get; }

        public string Guid => MsgDataInfo.Guid;

        public string Name => MsgDataInfo.Name;
    }

    public class SignalBindingInfoViewModel : BindableBase
    {
        public SignalBindingInfoViewModel(string name, SignalBindingInfo signalBindingInfo)
        {
            Name = name;
            this.signalBindingInfo = signalBindingInfo;
        }

        public SignalBindingInfo signalBindingInfo { get; }

        public string Name { get; }

        public bool IsUseOriginalValue
        {
            get => signalBindingInfo.isUseOriginalValue;
            set
            {
                signalBindingInfo.isUseOriginalValue = value;
                RaisePropertyChanged();
            }
        }
    }

    public class SignalInMsgBindingViewModel
    {
        public SignalInMsg SignalInMsgViewModel { get; set; }

        public SignalBindingInfoViewModel SignalBindingInfoViewModel { get; set; }
    }

    /// <summary>Edits a copy of each binding of the chosen message's signals; the owner keeps them on OK.</summary>
    public class MsgDataBindingEditorViewModel : BindableBase
    {
        private readonly MsgDataBindingEditInfo editInfo;
        private MsgDataInfoViewModel selectMsg;
        private bool isAllUseOriginalValue;

        public MsgDataBindingEditorViewModel(MsgDataBindingEditInfo editInfo, ObservableCollection<MsgDataInfoViewModel> msgs, object owner)
        {
            this.editInfo = editInfo;
            Msgs = msgs;
            SelectMsg = msgs.FirstOrDefault(x => x.Guid == editInfo.selectMsgGuid);
        }

        public ObservableCollection<MsgDataInfoViewModel> Msgs { get; }

        public ObservableCollection<SignalInMsgBindingViewModel> SignalInMsgBindingViewModels { get; } = new ObservableCollection<SignalInMsgBindingViewModel>();

        public MsgDataInfoViewModel SelectMsg
        {
            get => selectMsg;
            set
            {
                if (!SetProperty(ref selectMsg, value) || value == null)
                {
                    return;
                }
                editInfo.selectMsgGuid = value.Guid;
                SignalInMsgBindingViewModels.Clear();
                foreach (var signal in value.MsgDataInfo.SignalInMsgs)
                {
                    editInfo.signalBindingInfoDict.TryGetValue(signal.Guid, out var binding);
                    var copy = new SignalBindingInfo { isUseOriginalValue = binding?.isUseOriginalValue ?? true, bindingVarExp = binding?.bindingVarExp };
                    SignalInMsgBindingViewModels.Add(new SignalInMsgBindingViewModel { SignalInMsgViewModel = signal, SignalBindingInfoViewModel = new SignalBindingInfoViewModel(signal.Name, copy) });
                }
            }
        }

        public bool IsAllUseOriginalValue
        {
            get => isAllUseOriginalValue;
            set => SetProperty(ref isAllUseOriginalValue, value);
        }

        public bool IsHexData
        {
            get => editInfo.dataType == MsgDataType.Hex;
            set => editInfo.dataType = value ? MsgDataType.Hex : MsgDataType.Signal;
        }

        public string HexData
        {
            get => editInfo.hexData;
            set => editInfo.hexData = value;
        }
    }
}
