/*
 * A DSP4 model whose every DeviceFamily access returns a new V3SE custom family, which therefore
 * reports four presets per slot.
 */
using PowersoftSDK.Audio.Models.DSP4;
using PowersoftSDK.Entities;

namespace ArmoniaProManager.Plugin.DSPInit
{
    public class Dsp4New : DSP4Model
    {
        public Dsp4New() : base()
        {
        }
        
        public override IDeviceFamily DeviceFamily
        {
            get
            {
                return new CustomModelDeviceFamily("79F93AAB-B127-4A60-9B9D-BE1107635D4B", "Pippo", DspType.V3SE);
            }
        }
    }
}
