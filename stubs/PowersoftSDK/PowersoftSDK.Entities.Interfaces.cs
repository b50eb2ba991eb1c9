// Stand-in for the vendor SDK namespace PowersoftSDK.Entities.Interfaces, which can't be had: only the members this project calls.
namespace PowersoftSDK.Entities.Interfaces;

public interface IModificationManager { }

public interface IEntitySystemProvider { BaseEntitySystem EntitySystem { get; } }

public interface IEntitySystemProvider<out T> where T : BaseEntitySystem { T EntitySystem { get; } }
