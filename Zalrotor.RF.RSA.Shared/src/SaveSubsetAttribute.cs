using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Marks a class of cells with the save subset they belong to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SaveSubsetAttribute : Attribute
    {
        public readonly SaveSubset Subset;

        public SaveSubsetAttribute(SaveSubset subset)
        {
            Subset = subset;
        }
    }
}
