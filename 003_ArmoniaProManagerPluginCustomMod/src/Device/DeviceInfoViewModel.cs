using Caliburn.Micro;
using PowersoftSDK.MVVM.Windows;
using ArmoniaProManager.Plugin.CustomModelBuilder.Model;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Device
{
    public class DeviceInfoViewModel : LocalizableChild
    {
        #region Public Properties
        /// <summary>
        /// Retrieves the base model data
        /// </summary>
        public ModelDataViewModel BaseModelData { get; private set; }

        /// <summary>
        /// Retrieves the vendor model data
        /// </summary>
        public ModelDataViewModel VendorModelData { get; private set; }

        /// <summary>
        /// Gets/sets the serial string of the current DSP
        /// </summary>
        public string Serial { get { return _serial; } set { if (!Equals(_serial, value)) { _serial = value; NotifyOfPropertyChange(() => Serial); } } }
        #endregion

        #region Constructors
        public DeviceInfoViewModel()
        {
            BaseModelData = new ModelDataViewModel(new PowersoftSDK.ArmoniaProMan.Common.Model.ModelData());
            VendorModelData = new ModelDataViewModel(new PowersoftSDK.ArmoniaProMan.Common.Model.ModelData());
        }
        #endregion

        #region Private Fields
        private string _serial;
        #endregion
    }
}
