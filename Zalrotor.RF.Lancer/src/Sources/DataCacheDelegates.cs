/*
 * Callback type that IDataCache.Initialize takes, for removing record sets by ID.
 */
namespace Zalrotor.RF.Lancer.Sources
{
   public delegate void RemoveRecordSetsDelegate(int[] recordSetIDs);
}
