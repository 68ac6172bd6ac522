/*
 * Stand-in for the host program's Python code generator: the code-resource interfaces and models that
 * components hand it, the code management service that names variables and indents code, and the
 * helper that writes Python for messages and their signals.
 */
using SelviRa.Model.Enums;
using SelviRa.Model.InnerModel;
using System.Collections.Generic;
using System.Linq;

namespace SelviRa.Interfaces
{
    public interface ICodeManagementService
    {
        string GetVarName(string guid);

        string GetIcdVarName(string guid);

        string Indent(string code, int indentNum);
    }

    /// <summary>Names each variable after its Guid, and indents by four spaces a level.</summary>
    public class CodeManagementService : ICodeManagementService
    {
        public string GetVarName(string guid) => "var_" + guid;

        public string GetIcdVarName(string guid) => GetVarName(SelviRa.CodeGenerator.Core.CodeGeneratorCoreHelper.GenIcdGuid(guid));

        public string Indent(string code, int indentNum)
        {
            var tab = new string(' ', 4 * indentNum);
            return string.Join("\n", code.Replace("\r\n", "\n").Split('\n').Select(line => line.Length > 0 ? tab + line : line));
        }
    }
}

namespace SelviRa.Interfaces.CodeGenerator
{
    public interface ICodeResourceService
    {
    }

    public interface IPyCodeResourceService : ICodeResourceService
    {
        List<SelviRa.Model.CodeGeneratorModels.LibResource> DependentLibs { get; set; }
    }
}

namespace SelviRa.Model.CodeGeneratorModels
{
    public class BlockResourceModel
    {
        public BlockResourceModel(string guid, string name, string codeSnippet = "")
        {
            Guid = guid;
            Name = name;
        }

        public string Guid { get; }

        public string Name { get; }
    }

    /// <summary>An event block: the code that registers its event, and the code run when it fires.</summary>
    public class EventBlockResourceModel : BlockResourceModel
    {
        public EventBlockResourceModel(string guid, string name, string registCode = "", string codeSnippet = "") : base(guid, name, codeSnippet)
        {
        }
    }

    public class LibResource
    {
    }

    public class LibResourceModel
    {
        public LibResourceModel(LibTypeEnum libType, string libName, ImportTypeEnum importType, string assemblyName, string moduleName)
        {
        }
    }

    public class PythonLibResource : LibResource
    {
        public PythonLibResource(LibResourceModel model)
        {
        }
    }
}

namespace SelviRa.CodeGenerator.Core
{
    /// <summary>
    /// Python for messages. A message's class holds its signals as bit fields of its bytes, counted
    /// from the first byte's high bit; a message variable holds them as members m0, m1, ...
    /// </summary>
    public static class CodeGeneratorCoreHelper
    {
        public static string GenIcdGuid(this string guid) => guid + "_icd";

        public static string GetClassName(this string guid) => "Msg_" + guid;

        public static string GetObjectMemberName(int index) => "m" + index;

        public static string GenMsgDataInfoDefineCode(this MsgDataInfo msg)
        {
            var bytes = (msg.SignalInMsgs.Select(s => s.StartBit + s.BitLength).DefaultIfEmpty(0).Max() + 7) / 8;
            var fields = msg.SignalInMsgs.Select(s => (s.Name, Shift: bytes * 8 - s.StartBit - s.BitLength, Mask: (1L << s.BitLength) - 1)).ToList();
            var code = $"class {GetClassName(msg.Guid)}:\r\n    def unpack(self, buf):\r\n        v = int.from_bytes(bytes(buf[:{bytes}]), 'big')\r\n";
            code += string.Concat(fields.Select(f => $"        self.{f.Name} = (v >> {f.Shift}) & {f.Mask}\r\n"));
            code += "    def pack(self):\r\n        v = 0\r\n";
            code += string.Concat(fields.Select(f => $"        v |= (int(self.{f.Name}) & {f.Mask}) << {f.Shift}\r\n"));
            return code + $"        return v.to_bytes({bytes}, 'big')\r\n";
        }

        /// <summary>Copies a received signal from the unpacked message object into member index of the message variable.</summary>
        public static string SetValueCode(SignalInMsg signal, string icdVarName, string msgVarName, int index)
        {
            return $"{msgVarName}.{GetObjectMemberName(index)} = {icdVarName}.{signal.Name}\r\n";
        }

        /// <summary>Assigns a signal its bound expression, unless it keeps its original value.</summary>
        public static string SetSignalValueCode(SignalInMsg signal, string signalValueName, Dictionary<string, SignalBindingInfo> bindings)
        {
            return bindings.TryGetValue(signal.Guid, out var binding) && !binding.isUseOriginalValue ? $"{signalValueName} = {binding.bindingVarExp}\r\n" : "";
        }

        /// <summary>Copies the message variable's members into the message object and packs it into sendValueName.</summary>
        public static string GetEncodeCodes(MsgDataInfo msg, string msgVarName, string sendValueName, string icdVarName)
        {
            return string.Concat(msg.SignalInMsgs.Select((s, i) => $"{icdVarName}.{s.Name} = {msgVarName}.{GetObjectMemberName(i)}\r\n")) + $"{sendValueName} = {icdVarName}.pack()";
        }
    }
}
