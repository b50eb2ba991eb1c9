// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.CustomModels, which can't be had: only the members this project calls.
// Its own assembly, a plug-in the program finds in its plug-in folder and activates, as the DSP initializer expects.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Audio.CustomModels.Core.Xml;
using PowersoftSDK.Entities;
using PowersoftSDK.Plugins;

namespace PowersoftSDK.Audio.CustomModels;

// The plug-in that turns custom model descriptions into entity models, named <based on><unique id>; their entities are Flexa-platform amplifiers.
[PluginInformation("163DF21A-8FBB-4A5C-979E-13A55F058262", "Custom models", typeof(CustomEntityModelPlugin))]
public class CustomModelsPlugin : CustomEntityModelPlugin
{
    private readonly List<IEntityModel> m_models = new();

    public CustomModelsPlugin(IPluginHost host) : base(host)
    {
    }

    public IEnumerable<IEntityModel> Models { get { lock (m_models) return m_models.ToList(); } }

    public bool AddCustomModel(CustomModelInfo model, string folder)
    {
        lock (m_models)
        {
            if (m_models.Any(m => m.UniqueId == model.BasedOn + model.UniqueId))
                return false;
            m_models.Add(new CustomEntityModel(model));
            return true;
        }
    }

    private class CustomEntityModel : IEntityModel, IDeviceFamily
    {
        private readonly CustomModelInfo m_info;

        public CustomEntityModel(CustomModelInfo info)
        {
            m_info = info;
        }

        public string UniqueId => m_info.BasedOn + m_info.UniqueId;
        public string Name => m_info.Name;
        public int EntitiesNumber => 1;
        public IDeviceFamily DeviceFamily => this;
        public string ID => m_info.DeviceFamily?.GUID;
        public IEntity CreateEntity(Guid uniqueId) => new Models.Flexa.Flexa(uniqueId) { Model = this };
    }
}
