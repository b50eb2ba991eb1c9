/*
 * Describes the memory layout and product family of a device, with its behaviour picked by the DSP
 * type given at construction. The constructor marks the family as handling preset locking,
 * including per single preset, and stores the type. GetSlots and OfficialProductFamily then branch
 * on that type. Every slot list holds a read-write ListFile slot and a read-write EEPROM slot,
 * both with the same preset count.
 */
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

        /// <summary>
        /// Preset count per slot: V2 gets 10, and Evo and EvoSE get 0. DCellV1 and every other
        /// type, V3 and V3SE included, fall to the default branch and get 4. A new array is built
        /// on each call.
        /// </summary>
        public override DeviceFamilyMemorySlot[] GetSlots()
        {
            switch(this.m_DspType)
            {
                case DspType.V2:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.ListFile, NumberOfPresets= 10},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.EEProm, NumberOfPresets= 10},
                    };

                case DspType.Evo:
                case DspType.EvoSE:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.ListFile, NumberOfPresets= 0},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.EEProm, NumberOfPresets= 0},
                    };

                default:
                case DspType.DCellV1:
                    return new DeviceFamilyMemorySlot[]
                    {
                        new DeviceFamilyMemorySlot(){ Description="ListFile",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.ListFile, NumberOfPresets= 4},
                        new DeviceFamilyMemorySlot(){ Description="EEPROM",MemoryAccess= MemoryAccessEnum.ReadWrite, MemoryType= MemoryTypeEnum.EEProm, NumberOfPresets= 4},
                    };
            }
        }

        /// <summary>
        /// V3 and V3SE map to one fixed family name and DCellV1 maps to another. Every other type
        /// returns an empty string.
        /// </summary>
        public override string OfficialProductFamily
        {
            get
            {
                if (this.m_DspType == DspType.V3 || this.m_DspType == DspType.V3SE)
                {
                    return "DIGIMOD-SERIES";
                }
                else if (m_DspType == DspType.DCellV1)
                {
                    return "D-Cell-Series";
                }

                return string.Empty;
            }
        }
    }
}
