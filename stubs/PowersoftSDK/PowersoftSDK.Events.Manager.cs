// Stand-in for the vendor SDK namespace PowersoftSDK.Events.Manager, which can't be had: only the members this project calls.
namespace PowersoftSDK.Events.Manager;

public interface IEventManager { }

public class EventManager : IEventManager
{
    private static EventManager m_istance;
    public static EventManager Istance => m_istance ??= new EventManager();
}
