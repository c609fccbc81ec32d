/*
 * Exposes a 64-bit unique id and a key string through getters only; a new instance starts with id
 * 0 and a null key.
 */
using System;

using Zalrotor.RF.RSA.Options;


namespace Zalrotor.RF.RSA.Options
{
    public partial class OptionKey
    {
        public OptionKey() 
        {
            m_uniqueId = 0;
            m_optionKey = null;
        }        
        private UInt64 m_uniqueId;
        public UInt64 UniqueId { get { return m_uniqueId; } }

        private String m_optionKey;
        public String Key { get { return m_optionKey; } }
    }
}
