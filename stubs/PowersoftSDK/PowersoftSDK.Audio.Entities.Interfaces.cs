// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities.Interfaces, which can't be had: only the members this project calls.
namespace PowersoftSDK.Audio.Entities.Interfaces;

public interface IProvideCustomCurves { }
