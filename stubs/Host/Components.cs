/*
 * Stand-in for the host program's component framework: the component bases that the plug-in's blocks
 * derive from, the logic design that holds them, the settings window, and the enums and attributes
 * they use. Plain versions that let the plug-in's code run; the host itself is not rebuilt.
 */
using Prism.Mvvm;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model;
using SelviRa.Model.Enums;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.Model
{
    public enum ComponentViewStyle { Send }
}

namespace SelviRa.Model.Enums
{
    public enum TriggerTypeEnum { Conditions }

    public enum VariableType { Obj }

    public enum VariableSourceEnum { 自建 }

    public enum LibTypeEnum { DLL }

    public enum ImportTypeEnum { FromImport }
}

namespace SelviRa.Model.Attributes
{
    public enum CloneMode { Ignore, No }

    /// <summary>Tells the host's copy of a component how to treat the property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CloneParameterAttribute : Attribute
    {
        public CloneParameterAttribute(CloneMode mode, int depth = 0)
        {
        }
    }
}

namespace SelviRa.Interfaces.ComponentInterface
{
    public interface ILogicDesignItem
    {
        string Guid { get; }

        object GetAttribute(string AttributeName);

        List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true);
    }

    public interface ILogicDesign
    {
        List<ILogicDesignItem> TotalInvItems { get; }

        List<VariableInfoModel> GetVariables(bool IsSelfBuilt, bool isBuiltIncomponent);
    }

    /// <summary>The design canvas's components; its variables are those of all its components.</summary>
    public class LogicDesign : ILogicDesign
    {
        public List<ILogicDesignItem> TotalInvItems { get; } = new List<ILogicDesignItem>();

        public List<VariableInfoModel> GetVariables(bool IsSelfBuilt, bool isBuiltIncomponent)
        {
            return TotalInvItems.SelectMany(x => x.GetVariables(IsSelfBuilt, isBuiltIncomponent)).ToList();
        }
    }
}

namespace SelviRa.Toolkit.Windows
{
    public class SettingView : Window
    {
    }
}

namespace SelviRa.Toolkit.ViewMdoels
{
    /// <summary>A block on the design canvas. Holds no WPF value-type field, so that it loads off Windows.</summary>
    public class InvokableBase : BindableBase, ILogicDesignItem
    {
        private readonly string guid = System.Guid.NewGuid().ToString("N");

        string ILogicDesignItem.Guid => guid;

        public string Name { get; set; }

        public ControlTemplate ViewTemplate { get; set; }

        public ControlTemplate SettingTemplate { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsResize { get; set; } = true;

        public bool IsShowBorder { get; set; } = true;

        public TriggerTypeEnum TriggerType { get; set; }

        public ComponentViewStyle ComponentStyle { get; set; }

        public ILogicDesign LogicDesign { get; set; }

        public string RelevanceControllerGuid { get; set; }

        public string ErrorText { get; set; } = "";

        public virtual void OpenSettingView()
        {
            new SettingView { DataContext = this, Content = new Control { Template = SettingTemplate }, SizeToContent = SizeToContent.WidthAndHeight }.ShowDialog();
        }

        public virtual ElementModel ExportProperties(ElementModel dataModel = null)
        {
            dataModel = dataModel ?? new ElementModel();
            dataModel.Guid = guid;
            dataModel.Name = Name;
            return dataModel;
        }

        public virtual string CheckError(string ErrorText = null)
        {
            this.ErrorText = ErrorText ?? "";
            return this.ErrorText;
        }

        public virtual object GetAttribute(string AttributeName) => null;

        public virtual List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true) => new List<VariableInfoModel>();

        public virtual List<StructureInfoModel> GetStructures(bool IsSelfBuilt = true, bool isBuiltIncomponent = true) => new List<StructureInfoModel>();

        public virtual List<string> GetVariableChangeList(List<string> Keys = null) => new List<string>(Keys ?? new List<string>());

        public virtual List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel) => new List<ICodeResourceService>();
    }

    /// <summary>A controller block: the blocks placed under it name it in RelevanceControllerGuid.</summary>
    public class ControllerBase : InvokableBase
    {
        public string Region { get; set; }

        public string FatherId { get; set; }

        public string AssemblyName { get; set; }
    }
}
