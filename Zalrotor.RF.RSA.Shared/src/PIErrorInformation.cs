using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// PIErrorInformation provides information about an error reported
    /// by the plug-in.
    /// </summary>
    [Serializable()]
    public class PIErrorInformation
    {
        #region private members
        private string m_description = string.Empty;
        /// <summary>
        /// Serializable, so remoting copies the error by value; a change to a copy is not seen by
        /// the sender.
        /// </summary>
        private PIStatusRegister m_register;
        private int m_registerBit;
        private int m_errorNumber;
        /// <summary>
        /// Stays null until set; only this and the description can change after construction.
        /// </summary>
        private string m_secondaryDescription;
        private bool m_eventQueue = true;
        private bool m_sensitive;
        private int m_eventQErrNum;
        #endregion

        /// <summary>
        /// Constructor that takes in the error number and any
        /// optional secondary information
        /// </summary>
        /// <param name="errorNumber">The unique error number</param>
        /// <param name="errorAttributes">Any additional error information, including secondary information.</param>
        public PIErrorInformation(int errorNumber, PIErrorAttribute errorAttributes)
        {
            // save off this error from the current set
            m_register = errorAttributes.StatusRegister;
            // errorAttributes must not be null. Every field except the secondary description comes
            // from it.
            m_registerBit = errorAttributes.StatusRegisterBit;
            m_errorNumber = errorNumber;
            m_description = errorAttributes.Description;
            m_eventQueue = errorAttributes.EventQueue;
            m_sensitive = errorAttributes.Sensitive;
            m_eventQErrNum = errorAttributes.EventQueueErrorNumber;
        }

        /// <summary>
        /// Gets the Status Register.
        /// </summary>
        /// <value>The Status Register</value>
        public PIStatusRegister StatusRegister
        {
            get
            {
                return (m_register);
            }
        }

        /// <summary>
        /// The Status Register Bit. If there is no associated bit, the return
        /// value is 0.
        /// </summary>
        /// <value>Bit number associated with an error</value>
        public int StatusRegisterBit
        {
            get
            {
                // A register value of 0 means no register, and then the bit reads as 0 whatever
                // was stored. For example, register 0 with bit 5 returns 0.
                return ((m_register != (PIStatusRegister)0) ? m_registerBit : 0);
            }
        }

        /// <summary>
        /// An associated error number.
        /// </summary>
        /// <value>Error number associated with an error</value>
        public int ErrorNumber
        {
            get
            {
                return (m_errorNumber);
            }
        }

        /// <summary>
        /// Description for associated error.
        /// </summary>
        /// <value>Description of an Error</value>
        public string Description
        {
            get
            {
                return (m_description);
            }
        }

        /// <summary>
        /// Gets or sets the SecondaryDescription.
        /// </summary>
        /// <value>Secondary Description of an Error</value>
        public string SecondaryDescription
        {
            get
            {
                return (m_secondaryDescription);
            }
            set
            {
                m_secondaryDescription = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an EventQueue.
        /// </summary>
        /// <value><c>true</c> if EventQueue; otherwise, <c>false</c>.</value>
        public bool EventQueue
        {
            get
            {
                return (m_eventQueue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether Sensitive.
        /// </summary>
        /// <value><c>true</c> if Sensitive; otherwise, <c>false</c>.</value>
        public bool Sensitive
        {
            get
            {
                return (m_sensitive);
            }
        }

        /// <summary>
        /// Gets the EventQueueErrorNumber.
        /// </summary>
        /// <value>The EventQueue error number.</value>
        public int EventQueueErrorNumber
        {
            get
            {
                return m_eventQErrNum;
            }
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="description">The description.</param>
        protected void setDescription(string description)
        {
            // Protected so derived classes can replace the description copied from the attributes.
            m_description = description;
        }
    }
}
