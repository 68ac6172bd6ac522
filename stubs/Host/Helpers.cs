/*
 * Stand-in for the host program's helpers: reflection on export models, JSON (handed on to
 * Newtonsoft.Json), the plug-ins' stored component definitions and the host's component lists.
 */
using Newtonsoft.Json;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel.Assembly;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace SelviRa.Core.Helpers
{
    public static class ObjHelper
    {
        public static void SetProperty(object obj, string name, object value)
        {
            var property = obj.GetType().GetProperty(name);
            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, value);
            }
        }

        public static T GetProperty<T>(ElementModel model, string name) => model.GetProperty<T>(name);
    }

    public static class JsonHelper
    {
        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class AssemblyHelper
    {
        /// <summary>The JSON stored as "name.json" beside the plug-ins' assemblies, "" when there is none.</summary>
        public static string GetAssemblyJson(string name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    /// <summary>The components that the plug-ins register: top-level ones and those placed under a controller.</summary>
    public static class ComponentHelper
    {
        public static List<ComponentModel> Components { get; } = new List<ComponentModel>();

        public static List<ComponentModel> ControllerComponents { get; } = new List<ComponentModel>();
    }

    public static class CollectionHelper
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
