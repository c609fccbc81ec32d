using System;
using System.Drawing;
using System.IO;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementBase
    {
        /// <summary>The icon embedded under resourceName in the assembly of type (null when it is not there).</summary>
        public static Icon GetIcon(Type type, string resourceName)
        {
            using (Stream s = type.Assembly.GetManifestResourceStream(resourceName))
            {
                return s == null ? null : new Icon(s);
            }
        }
    }
}
