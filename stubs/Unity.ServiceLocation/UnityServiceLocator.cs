// Stand-in for Unity.ServiceLocation's UnityServiceLocator (package Unity.ServiceLocation), written for this build.
using CommonServiceLocator;

namespace Unity.ServiceLocation;

/// <summary>A CommonServiceLocator that resolves from a Unity container.</summary>
public class UnityServiceLocator : ServiceLocatorImplBase
{
    private readonly IUnityContainer _container;

    public UnityServiceLocator(IUnityContainer container)
    {
        _container = container ?? throw new ArgumentNullException(nameof(container));
    }

    protected override object DoGetInstance(Type serviceType, string key) => _container.Resolve(serviceType, key);

    protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => _container.ResolveAll(serviceType);
}
