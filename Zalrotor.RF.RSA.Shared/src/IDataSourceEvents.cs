/*
 * Single DataReady event, returned by IDataSource.Register and GetEventsObject.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IDataSourceEvents
    {
        event System.EventHandler DataReady;
    }
}
