// Stand-in for Ninject's kernel: bindings of a service to a type or a method, and resolution of a
// bound service or of a concrete class through its public constructor with the most parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        IBindingToSyntax<T> Bind<T>();

        /// <summary>
        /// The service, or null when it is neither bound nor constructible.
        /// </summary>
        object TryGet(Type service);

        IEnumerable<object> GetAll(Type service);
    }

    public interface IContext
    {
        IKernel Kernel { get; }
    }

    public interface IBindingToSyntax<T>
    {
        void To<TImplementation>() where TImplementation : T;

        void ToMethod(Func<IContext, T> method);
    }

    public class StandardKernel : IKernel, IContext
    {
        readonly Dictionary<Type, List<Func<object>>> bindings = new Dictionary<Type, List<Func<object>>>();

        public IKernel Kernel => this;

        /// <summary>
        /// Bindings have no scope: each resolution runs the binding again and builds a new object,
        /// whereas Ninject also offers scopes such as InSingletonScope.
        /// </summary>
        public IBindingToSyntax<T> Bind<T>() => new Binding<T>(this);

        void Add(Type service, Func<object> create)
        {
            lock (bindings)
            {
                if (!bindings.TryGetValue(service, out var list))
                    bindings[service] = list = new List<Func<object>>();
                list.Add(create);
            }
        }

        public object TryGet(Type service)
        {
            List<Func<object>> list;
            lock (bindings)
                bindings.TryGetValue(service, out list);
            if (list != null)
                return list.Last()();
            return Construct(service);
        }

        public IEnumerable<object> GetAll(Type service)
        {
            List<Func<object>> list;
            lock (bindings)
                bindings.TryGetValue(service, out list);
            return list == null ? Enumerable.Empty<object>() : list.Select(create => create()).ToList();
        }

        object Construct(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || type == typeof(string))
                return null;
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var arguments = constructor.GetParameters().Select(p => TryGet(p.ParameterType)).ToArray();
                if (arguments.All(a => a != null))
                    return constructor.Invoke(arguments);
            }
            return null;
        }

        public void Dispose()
        {
            lock (bindings)
                bindings.Clear();
        }

        class Binding<T> : IBindingToSyntax<T>
        {
            readonly StandardKernel kernel;

            public Binding(StandardKernel kernel)
            {
                this.kernel = kernel;
            }

            public void To<TImplementation>() where TImplementation : T =>
                kernel.Add(typeof(T), () => kernel.Construct(typeof(TImplementation)));

            public void ToMethod(Func<IContext, T> method) =>
                kernel.Add(typeof(T), () => method(kernel));
        }
    }
}
