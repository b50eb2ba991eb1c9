using PowersoftSDK.Entities;

namespace ArmoniaProManager.Plugin.DSPInit
{
    public class CustomModelDeviceFamily : DeviceFamily
    {
        private DspType m_DspType;

        public CustomModelDeviceFamily(string guid, string description, DspType dsptype):base (guid)
        {
            Description = description;
            HandlesPresetLocking = true;
            m_HandlesSinglePresetLocking = true;
            m_DspType = dsptype;
        }

        public override DeviceFamilyMemorySlot[] GetSlots()
        {
            switch(this.m_DspType)
            {
                case PowersoftSDK.Entities.DspType.V2:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.ListFile, NumberOfPresets= 10},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.EEProm, NumberOfPresets= 10},
                    };

                case PowersoftSDK.Entities.DspType.Evo:
                case PowersoftSDK.Entities.DspType.EvoSE:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.ListFile, NumberOfPresets= 0},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.EEProm, NumberOfPresets= 0},
                    };

                default:
                case PowersoftSDK.Entities.DspType.DCellV1:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.ListFile, NumberOfPresets= 4},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= PowersoftSDK.Entities.MemoryAccessEnum.ReadWrite, MemoryType= PowersoftSDK.Entities.MemoryTypeEnum.EEProm, NumberOfPresets= 4},
                    };
            }
        }

        public override string OfficialProductFamily
        {
            get
            {
                if (this.m_DspType == PowersoftSDK.Entities.DspType.V3 || this.m_DspType == PowersoftSDK.Entities.DspType.V3SE)
                {
                    return "DIGIMOD-SERIES";
                }
                else if (m_DspType == PowersoftSDK.Entities.DspType.DCellV1)
                {
                    return "D-Cell-Series";
                }

                return string.Empty;
            }
        }
    }
}
