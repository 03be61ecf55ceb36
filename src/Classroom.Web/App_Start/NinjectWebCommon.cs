/*
 * Wires Ninject into the ASP.NET pipeline before the application starts, and fills the kernel that
 * supplies controller constructor arguments. The assembly attribute makes ASP.NET call Start
 * early. Start registers the two HTTP modules and hands CreateKernel to the bootstrapper, which
 * builds the kernel. Stop shuts the bootstrapper down.
 */
using System;
using System.Web;
using System.Web.UI;
using Classroom.Models;

using Microsoft.Web.Infrastructure.DynamicModuleHelper;

using Ninject;
using Ninject.Web.Common;

[assembly: PreApplicationStartMethod(typeof(Classroom.App_Start.NinjectWebCommon), "Start")]

namespace Classroom.App_Start
{
    public static class NinjectWebCommon 
    {
        private static readonly Bootstrapper bootstrapper = new Bootstrapper();

        public static void Start() 
        {
            DynamicModuleUtility.RegisterModule(typeof(OnePerRequestHttpModule));
            DynamicModuleUtility.RegisterModule(typeof(NinjectHttpModule));
            bootstrapper.Initialize(CreateKernel);
        }
        
        public static void Stop()
        {
            bootstrapper.ShutDown();
        }
        
        private static IKernel CreateKernel()
        {
            var kernel = new StandardKernel();
            try
            {
                // Gives consumers a factory for a kernel instead of the kernel itself, and binds
                // the module that runs HttpApplication initialization through Ninject.
                kernel.Bind<Func<IKernel>>().ToMethod(ctx => () => new Bootstrapper().Kernel);
                kernel.Bind<IHttpModule>().To<HttpApplicationInitializationHttpModule>();

                RegisterServices(kernel);
                return kernel;
            }
            catch
            {
                // A half-configured kernel is disposed instead of left behind, and the bare throw
                // keeps the original exception and its stack.
                kernel.Dispose();
                throw;
            }
        }

        private static void RegisterServices(IKernel kernel)
        {
            // Each interface maps to one repository class with Ninject's default transient scope,
            // so every resolution gets a new instance.
            kernel.Bind<ICLassRoomRepository>().To<ClassRoomRepository>();
            kernel.Bind<IClassRepository>().To<ClassRepository>();
            kernel.Bind<IStudentRepsoitory>().To<StudentRepository>();
            kernel.Bind<IStatusRepositry>().To<StatusRepository>();
            kernel.Bind<ICommentRepository>().To<CommentRepository>();
            kernel.Bind<ITeacher_AssignmentRepository>().To<Teacher_AssignmentRepository>();
        }        
    }
}
