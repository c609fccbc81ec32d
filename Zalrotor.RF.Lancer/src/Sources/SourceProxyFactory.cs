/*
 * Builds a new subclass of SourceProxy at run time that declares IFastFrame and ICTSourceSettings
 * only when the given source settings implement them, so type tests against the proxy match the
 * source. Each call emits a new run-only dynamic assembly holding one type. That type's
 * two-argument constructor just calls SourceProxy(manager, system), and the factory then
 * instantiates it with the same arguments.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using System.Reflection.Emit;
using System.Reflection;
using System.Threading;


namespace Zalrotor.RF.Lancer.Sources
{
    public class SourceProxyFactory
    {
        /// <summary>
        /// Numbers the emitted module and type names and is read before the increment. For example,
        /// the first call yields SourceProxy_Derived0 in myAssembly0.dll, and the next call uses 1.
        /// </summary>
        private static int s_counter;
        public static SourceProxy
            CreateProxy(SourceProxyManager manager, IRSASystem system,
            ISourceSettings settings)
        {
            Boolean isFastFrame = (settings is IFastFrame);
            Boolean isCT = (settings is ICTSourceSettings);
            AssemblyName myAssemblyName = new AssemblyName();
            string myTypeName = "SourceProxy_Derived" + s_counter;
            myAssemblyName.Name = "myAssembly";

            AppDomain myDomain = Thread.GetDomain();

            // Create Dynamic type			
            AssemblyBuilder myAssemblyBuilder = myDomain.DefineDynamicAssembly(myAssemblyName,
                AssemblyBuilderAccess.Run);
            ModuleBuilder myModuleBuilder = myAssemblyBuilder.DefineDynamicModule("myAssembly" + s_counter + ".dll");
            s_counter++;

            TypeBuilder myTypeBuilder = myModuleBuilder.
                DefineType(myTypeName,
                TypeAttributes.Public);

            myTypeBuilder.SetParent(typeof(SourceProxy));

            // No methods are defined on the new type, so when CreateType runs, the runtime maps
            // these interfaces' members to the public members inherited from SourceProxy.
            if (isFastFrame)
            {
                myTypeBuilder.AddInterfaceImplementation(typeof(IFastFrame));
            }
            if (isCT)
            {
                myTypeBuilder.AddInterfaceImplementation(typeof(ICTSourceSettings));
            }

            // Add constructor with two argument
            Type baseType = typeof(SourceProxy);
            ConstructorInfo myConstructorInfo =
               baseType.GetConstructor(new Type[] { typeof(SourceProxyManager), typeof(IRSASystem) });
            ConstructorBuilder baseTestConstructor =
               myTypeBuilder.DefineConstructor(
                  MethodAttributes.Public,
                  CallingConventions.Standard,
                  new Type[] { typeof(SourceProxyManager), typeof(IRSASystem) });

            ILGenerator constructorIL = baseTestConstructor.GetILGenerator();
            if (baseTestConstructor != null)
            {
                // Loads this, manager and system and calls the base constructor, so all cell
                // creation happens in SourceProxy's constructor.
                constructorIL.Emit(OpCodes.Ldarg_0);
                constructorIL.Emit(OpCodes.Ldarg_1);
                constructorIL.Emit(OpCodes.Ldarg_2);
                constructorIL.Emit(OpCodes.Call, myConstructorInfo);
                constructorIL.Emit(OpCodes.Nop);
                constructorIL.Emit(OpCodes.Nop);
                constructorIL.Emit(OpCodes.Nop);
                constructorIL.Emit(OpCodes.Ret);
            }
            // Create the Type we just built and retrieve it.            
            Type myBase = myTypeBuilder.CreateType();
            // Create an instance of the derived type.
            SourceProxy source = null;

            if (myBase != null)
            {
                Type relType = myBase;
                // Activator picks the emitted constructor matching the manager and system
                // arguments; source stays null only if CreateType returned null.
                source = Activator.CreateInstance(relType, new object[] { manager, system }) as SourceProxy;
            }
            return source;
        }
    }
}
