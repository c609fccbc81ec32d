using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class PiNativeWrapper
    {
        /// <summary>
        /// Registers the basic command grammar of this assembly, then the grammars of every *PI.dll in
        /// the plug-in folder (RSA\Plugins under the program's folder).
        /// </summary>
        public static void LoadGrammars()
        {
            PiGrammar.Load(typeof(PiNativeWrapper).Assembly);
            LoadGrammarsHelper(PluginManager.DefaultPluginPath);
        }
    }
}
