// Stand-in for the vendor SDK namespace PowersoftSDK.CurvesOperations.Interfaces, which can't be had: only the members this project calls.
namespace PowersoftSDK.CurvesOperations.Interfaces;

public interface IBaseCurve { }
