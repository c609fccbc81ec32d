namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Dependency Policy for when to notify dependents of of a change to a collection.
    /// </summary>
    public enum CollectionNotifyPolicy
    {
        /// <summary>
        /// Only notify when an item is added or removed.
        /// </summary>
        AddDeleteNotify = 0,

        /// <summary>
        /// Notify when an item is added or removed, as well as when an object
        /// indicates that an item within the collection has changed.
        /// </summary>
        AllNotify
    }
}
