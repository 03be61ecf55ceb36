// Stand-in for Ninject.Web.Common and Ninject.Web.Mvc: the bootstrapper that makes MVC build what it
// asks for (controllers among them) through the kernel, and the HTTP modules NinjectWebCommon
// registers.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Ninject.Web.Common
{
    public class Bootstrapper
    {
        static IKernel kernel;

        public IKernel Kernel => kernel;

        public void Initialize(Func<IKernel> createKernelCallback)
        {
            kernel = createKernelCallback();
            DependencyResolver.SetResolver(new KernelDependencyResolver(kernel));
        }

        public void ShutDown()
        {
            kernel?.Dispose();
            kernel = null;
        }

        class KernelDependencyResolver : IDependencyResolver
        {
            readonly IKernel kernel;

            public KernelDependencyResolver(IKernel kernel)
            {
                this.kernel = kernel;
            }

            public object GetService(Type serviceType) => kernel.TryGet(serviceType);

            public IEnumerable<object> GetServices(Type serviceType) => kernel.GetAll(serviceType);
        }
    }

    /// <summary>
    /// Initialises, for each application instance, the HTTP modules bound in the kernel.
    /// </summary>
    public class NinjectHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            foreach (IHttpModule module in new Bootstrapper().Kernel.GetAll(typeof(IHttpModule)))
                module.Init(context);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Hands each application instance to the kernel; this kernel has nothing to inject into it.
    /// </summary>
    public class HttpApplicationInitializationHttpModule : IHttpModule
    {
        readonly Func<IKernel> lazyKernel;

        public HttpApplicationInitializationHttpModule(Func<IKernel> lazyKernel)
        {
            this.lazyKernel = lazyKernel;
        }

        public void Init(HttpApplication context)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Ends what was made for one request when it ends; this kernel makes nothing per request.
    /// </summary>
    public class OnePerRequestHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
        }

        public void Dispose()
        {
        }
    }
}
