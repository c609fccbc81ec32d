/*
 * Holds the ACPR channels as an array and raises separate events when a channel is added, removed,
 * or changed.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRChannelParametersCollection: IParameter, IDisposed2, IDefaultable
    {
        IACPRChannelParameters[] ChannelParameters { get; }
        
        event EventHandler ChildAdded;
        event EventHandler ChildRemoved;
        event EventHandler ChildChanged;
        }
}
