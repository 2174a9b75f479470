// Stand-in for Ninject and Ninject.Web.Common, which NuGet does not serve here: a kernel that builds a type by
// its largest constructor from its bindings, and a Bootstrapper that hands the kernel to MVC as its resolver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        BindingBuilder<T> Bind<T>();

        object Get(Type service);
    }

    public class StandardKernel : IKernel
    {
        internal readonly Dictionary<Type, Func<object>> Bindings = new Dictionary<Type, Func<object>>();

        public BindingBuilder<T> Bind<T>()
        {
            return new BindingBuilder<T>(this);
        }

        public object Get(Type service)
        {
            Func<object> create;
            if (Bindings.TryGetValue(service, out create))
                return create();
            // An unbound interface or abstract type gives null in this stub, where Ninject throws
            // an ActivationException.
            if (service.IsInterface || service.IsAbstract)
                return null;
            var constructor = service.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        public void Dispose()
        {
            Bindings.Clear();
        }
    }

    public class BindingBuilder<T>
    {
        private readonly StandardKernel kernel;

        public BindingBuilder(StandardKernel kernel)
        {
            this.kernel = kernel;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            kernel.Bindings[typeof(T)] = () => kernel.Get(typeof(TImplementation));
        }

        public void ToMethod(Func<IKernel, T> method)
        {
            kernel.Bindings[typeof(T)] = () => method(kernel);
        }
    }
}

namespace Ninject.Modules
{
}

namespace Ninject.Web.Common
{
    public class Bootstrapper
    {
        private static IKernel kernel;

        public IKernel Kernel
        {
            get { return kernel; }
        }

        public void Initialize(Func<IKernel> createKernelCallback)
        {
            kernel = createKernelCallback();
            DependencyResolver.SetResolver(kernel.Get, service => new object[0]);
        }

        public void ShutDown()
        {
            kernel.Dispose();
        }
    }

    public class OnePerRequestHttpModule : IHttpModule
    {
        /// <summary>
        /// Does nothing in this stub; Ninject's module hooks each request's end to release
        /// request-scoped objects.
        /// </summary>
        public void Init(HttpApplication context)
        {
        }

        public void Dispose()
        {
        }
    }

    public class NinjectHttpModule : OnePerRequestHttpModule
    {
    }

    public class HttpApplicationInitializationHttpModule : OnePerRequestHttpModule
    {
    }
}
