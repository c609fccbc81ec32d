namespace Zalrotor.RF.RSA
{
    using System;

    internal class ApplicationVersionInfo
    {
        /// <summary>
        /// Assembly Version
        /// </summary>
        public const String Version = "2.1.0091";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVersionInfo"/> class
        /// </summary>
        public ApplicationVersionInfo()
        {
        }
    }
}
