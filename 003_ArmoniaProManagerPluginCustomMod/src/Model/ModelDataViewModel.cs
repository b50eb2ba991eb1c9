/*
 * Wraps a ModelData for binding and exposes two of its values as properties that read and write
 * the wrapped object directly. Edits therefore land in the shared instance, and a change
 * notification is raised only when the value actually differs. ModelId maps to the model's Name.
 * The constructor rejects null, which the getters depend on because they dereference the field
 * without checks.
 */
using System;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.MVVM.Windows;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Model
{
    public class ModelDataViewModel : LocalizableScreen
    {
        private readonly ModelData m_ModelData;
        
        #region Properties

        public string ModelId
        {
            get
            {
                return m_ModelData.Name;
            }
            set
            {
                if(!Equals(m_ModelData.Name,value))
                {
                    m_ModelData.Name = value;
                    NotifyOfPropertyChange(() => ModelId);
                }
            }
        }

        public int ModulesCount
        {
            get
            {
                    return m_ModelData.ModulesCount;
            }
            set
            {
                if (!Equals(m_ModelData.ModulesCount,value))
                {
                    m_ModelData.ModulesCount = value;
                    NotifyOfPropertyChange(() => ModulesCount);
                }
            }
        }
        #endregion

        #region Constructors

        public ModelDataViewModel(ModelData modelData)
        {
            if (modelData == null)
            {
                throw new ArgumentNullException("modelData");
            }

            m_ModelData = modelData;
        }

        #endregion
    }
}
