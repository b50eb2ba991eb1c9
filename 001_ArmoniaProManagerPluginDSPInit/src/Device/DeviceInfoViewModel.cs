/*
 * Child view model with two ModelDataViewModel wrappers, one for base data and one for vendor
 * data, each over its own new ModelData. It also holds a Serial string that raises a change
 * notification only when the value really changes. DeviceViewModel creates two of these and sets
 * itself as their Parent.
 */
using System.Linq.Expressions;
using ArmoniaProManager.Plugin.DSPInit.Model;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.MVVM.Windows;

namespace ArmoniaProManager.Plugin.DSPInit.Device
{
    public class DeviceInfoViewModel: LocalizableChild
    {
        public ModelDataViewModel BaseModelData { get; private set; }

        public ModelDataViewModel VendorModelData { get; private set; }

        private string _serial;

        public string Serial
        {
            get { return _serial; }
            set
            {
                // The static Equals accepts null on either side, so setting null over null raises
                // no notification.
                if (!Equals(_serial, value))
                {
                    _serial = value;
                    NotifyOfPropertyChange(() => Serial);
                }
            }
        }

        public DeviceInfoViewModel()
        {
            BaseModelData = new ModelDataViewModel(new ModelData());
            VendorModelData = new ModelDataViewModel(new ModelData());
        }
    }
}
