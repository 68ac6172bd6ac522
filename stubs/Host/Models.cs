/*
 * Stand-in for the host program's data models: the export model, the message and signal models, the
 * AFDX end-system models, the variable and structure models and the plug-in's component definitions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace SelviRa.Model.ExportModel
{
    /// <summary>A component's exported settings: the properties of the model's own type, read by name.</summary>
    public class ElementModel
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public IEnumerable<string> Keys => GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != nameof(Keys)).Select(p => p.Name);

        public object this[string key] => GetType().GetProperty(key)?.GetValue(this);

        public T GetProperty<T>(string key) => (T)this[key];
    }
}

namespace SelviRa.Model.InnerModel
{
    public class SignalInMsg
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");

        public string Name { get; set; }

        public int StartBit { get; set; }

        public int BitLength { get; set; }

        public List<SignalInMsg> SignalInMsgs { get; set; } = new List<SignalInMsg>();

        /// <summary>One member a signal, in the structure named by this signal's Guid.</summary>
        public List<VariableModel.StructureInfoModel> GenStructureInfoModels()
        {
            return SignalInMsgs.Select((s, i) => new VariableModel.StructureInfoModel { Guid = Guid, Name = CodeGenerator.Core.CodeGeneratorCoreHelper.GetObjectMemberName(i) }).ToList();
        }
    }

    public class MsgDataInfo
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public List<SignalInMsg> SignalInMsgs { get; set; } = new List<SignalInMsg>();

        public void RefreshGuid()
        {
            foreach (var signal in SignalInMsgs)
            {
                signal.Guid = System.Guid.NewGuid().ToString("N");
            }
        }

        public SignalInMsg MsgDataInfoConvertToSignalInMsg() => new SignalInMsg { Guid = Guid, Name = Name, SignalInMsgs = SignalInMsgs };
    }

    public enum MsgDataType { Signal, Hex }

    public class SignalBindingInfo
    {
        public bool isUseOriginalValue { get; set; }

        public string bindingVarExp { get; set; }
    }

    /// <summary>A send block's message choice, its signals' bindings by signal Guid and by name, or its hex data.</summary>
    public class MsgDataBindingEditInfo
    {
        public string selectMsgGuid { get; set; }

        public MsgDataType dataType { get; set; }

        public string hexData { get; set; } = "";

        public Dictionary<string, SignalBindingInfo> signalBindingInfoDict { get; set; } = new Dictionary<string, SignalBindingInfo>();

        public Dictionary<string, SignalBindingInfo> signalBindingInfoDictName { get; set; } = new Dictionary<string, SignalBindingInfo>();
    }
}

namespace SelviRa.Model.InnerModel.ControllerMsgModels
{
    public enum AFDXPortType { Sampling, Queuing }

    public class AFDXVirtualLink
    {
        public int vlId;
        public int bag;
        public int lmax;
        public float jitter;
        public int skew;
        public string dstEsNames;
    }

    public class AFDXPort
    {
        public int portId;
        public string srcIp;
        public string dstIp;
        public int srcUdpPort;
        public int dstUdpPort;
        public int samplingFreq;
        public int vlId;
        public int subVlId;
        public int len;
        public AFDXPortType type;
        public MsgDataInfo msg = new MsgDataInfo();
        public AFDXVirtualLink aFDXVirtualLink = new AFDXVirtualLink();
    }

    public class AFDXEndSystem
    {
        public int esId;
        public List<AFDXPort> sendPorts = new List<AFDXPort>();
        public List<AFDXPort> recvPorts = new List<AFDXPort>();
        public List<AFDXVirtualLink> virtualLinks = new List<AFDXVirtualLink>();
    }
}

namespace SelviRa.Model.InnerModel.VariableModel
{
    /// <summary>One member of the structure that Guid names.</summary>
    public class StructureInfoModel
    {
        public string Guid { get; set; }

        public string Name { get; set; }
    }

    public class VariableInfoModel
    {
        public string Guid { get; set; }

        public string VariableName { get; set; }

        public string VariableValue { get; set; }

        public Enums.VariableType VariableType { get; set; }

        public string ObjectDefineGuid { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<StructureInfoModel> ObjectValues { get; set; }

        public string Region { get; set; }

        public Enums.VariableSourceEnum VariableSource { get; set; }

        public string FatherId { get; set; }
    }
}

namespace SelviRa.Model.InnerModel.Assembly
{
    /// <summary>A component that a plug-in offers: its class, and the controller it is placed under, if any.</summary>
    public class ComponentModel
    {
        public string ClassName { get; set; }

        public string FatherController { get; set; }

        public string AssemblyName { get; set; }
    }

    public class AssemblyModel
    {
        public List<ComponentModel> Components { get; set; } = new List<ComponentModel>();
    }
}
