/*
 * Wraps a model data object for binding, exposing its name as ModelId and its module count, and
 * raising change notifications only when a setter stores a different value.
 */
using System;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.ArmoniaProMan.Common.Model;
namespace ArmoniaProManager.Plugin.DSPInit.Model
{
    public class ModelDataViewModel : LocalizableScreen
    {
        private readonly ModelData m_ModelData;

        public string ModelId
        {
            get { return m_ModelData.Name; }
            set
            {
                // Skipping equal values avoids redundant notifications; only edits made through
                // these setters notify, not direct changes to the wrapped object.
                if (!object.Equals(m_ModelData.Name, value))
                {
                    m_ModelData.Name = value;
                    this.NotifyOfPropertyChange<string>(()=>ModelId);
                }
            }
        }

        public int ModulesCount
        {
            get { return m_ModelData.ModulesCount; }
            set
            {
                if (!object.Equals(m_ModelData.ModulesCount, value))
                {
                    m_ModelData.ModulesCount = value;
                    this.NotifyOfPropertyChange<int>(()=>ModulesCount);
                }
            }
        }

        public ModelDataViewModel(ModelData modelData)
        {
            if (modelData == null)
            {
                throw new ArgumentNullException("modelData");
            }

            m_ModelData = modelData;

        }
    }
}
