/*
 * Disposable subscription whose Subscribe call takes a flag named initialize.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IDelayedSubscription : IDisposable
    {
        void Subscribe(bool initialize);
    }
}
