// Stand-in for the maker's common library (Unicon.Common), not in the tree: the service container.
using System;
using System.Collections.Generic;

namespace Unicon.Common.DependencyInjection
{
    public static class StaticContainer
    {
        public static Container Container { get; } = new Container();
    }

    public class Container
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void Register<T>(T service) => _services[typeof(T)] = service;

        public T Resolve<T>() =>
            _services.TryGetValue(typeof(T), out object service) ? (T)service : throw new InvalidOperationException("Нет службы " + typeof(T).Name);
    }
}
