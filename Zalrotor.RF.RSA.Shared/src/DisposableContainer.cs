using System;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Holds objects a control or plot owns and disposes them together, in the order they were added.
    /// </summary>
    public class DisposableContainer : IDisposable
    {
        private List<IDisposable> m_items = new List<IDisposable>();

        public void Add(IDisposable item)
        {
            m_items.Add(item);
        }

        public void Dispose()
        {
            foreach (IDisposable item in m_items)
            {
                item.Dispose();
            }
            m_items.Clear();
        }
    }
}
