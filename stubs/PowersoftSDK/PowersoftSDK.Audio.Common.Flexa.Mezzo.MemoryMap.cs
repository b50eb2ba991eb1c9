// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Flexa.Mezzo.MemoryMap (the Mezzo memory map), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.Commands.Raw;

namespace PowersoftSDK.Audio.Common.Flexa.Mezzo.MemoryMap;

// The areas of the Mezzo memory that the initializer writes; the vendor's addresses can't be had, so they are numbered here.
public class MezzoMemoryMap
{
    public static MezzoMemoryMap Map { get; } = new();

    public UnlockWriteInfoParamsArea UnlockWriteInfoParams { get; } = new();
    public InfoArea Info { get; } = new();
    public SystemRebootArea SystemReboot { get; } = new();

    public class UnlockWriteInfoParamsArea
    {
        public RawMemoryArea UnlockWriteInfo { get; } = new(1, 4);
    }

    public class InfoArea
    {
        public ReadOnlyAreaDataStructArea ReadOnlyAreaDataStruct { get; } = new();
    }

    public class ReadOnlyAreaDataStructArea
    {
        public RawMemoryArea ManufacturerID { get; } = new(2, 64);
        public RawMemoryArea ManufacturerModel { get; } = new(3, 64);
    }

    public class SystemRebootArea
    {
        public RawMemoryArea SystemReboot { get; } = new(4, 1);
    }
}
