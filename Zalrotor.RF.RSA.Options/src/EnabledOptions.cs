using System;
using System.Collections;

using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// Options that are enabled by the user
    /// </summary>
    public partial class EnabledOptions : RemotableObject, IEnabledOptions
    {   
        #region Members
        /// <summary>
        /// Borrowed from an OptionMaskWrapper by SetSWOptionMask and never destroyed here; the
        /// wrapper must outlive this object and not be disposed first.
        /// </summary>
        protected unsafe OptionMask* m_swmask;

        /// <summary>
        /// Owned by this object and destroyed on Dispose.
        /// </summary>
        protected unsafe OptionMask* m_hwmask;

        protected ulong m_id;

        protected string m_key;

        protected System.Type m_swType;
        protected System.Type m_hwType;

        protected bool m_appEnabled;
        #endregion

        protected EnabledOptions() { }

        #region Destructor

        unsafe
        private void destructor()
        {
            // Only the hardware mask is freed, because the software mask belongs to its
            // OptionMaskWrapper.
            if (this.m_hwmask != null)
                OptionMask.destroy(this.m_hwmask);
        }
        #endregion

        /// <summary>
        /// Returns whether the option is enabled.  This is typically only useful with
        /// local batch engine command, since the status of the software options
        /// is not known by the server.
        /// </summary>
        unsafe
        public virtual bool SoftwareOptionEnabled(int optionNumber)
        {
            // A null mask reads as every option off rather than throwing.
            if (m_swmask != null)
                return OptionMask.Get(m_swmask, optionNumber);
            else
                return false;
        }

        /// <summary>
        /// Determines whether the specified option is enabled
        /// </summary>
        /// <param name="optionNumber">Number of the option</param>
        /// <returns>True if the specified option is enabled, false otherwise</returns>
        unsafe
        public virtual bool HardwareOptionEnabled(int optionNumber)
        {
            if (m_hwmask != null)
                return OptionMask.Get(m_hwmask, optionNumber);
            else
                return false;
        }

        /// <summary>
        /// 64-bit number that countes uniquely identifies this device tied to the option key
        /// </summary>
        public virtual ulong UniqueId
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Tracks whether the application sucessfully set at least one hardware option
        /// </summary>
        public virtual bool ApplicationEnabled
        {
            get { return m_appEnabled; }
            set { m_appEnabled = value; }
        }
        /// <summary>
        /// Getter and setter for the Option Key String
        /// </summary>
        public virtual string OptionKeyString
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// Returns the description for all enabled options
        /// </summary>
        public virtual string[] EnabledOptionsStrings
        {
            get { return GetEnabledOptionsStrings(false); }
        }

        /// <summary>
        /// Returns the short description for all enabled options
        /// </summary>
        public virtual string[] EnabledOptionsShortStrings
        {
            get { return GetEnabledOptionsStrings(true); }
        }

        unsafe
        public void ChangeHW(bool on, int optionNumber)
        {
            // With no hardware mask the change is silently ignored.
            if (m_hwmask != null)
                OptionMask.Set(m_hwmask, optionNumber, on);
        }

        /// <summary>
        /// Sets the software option enabling information
        /// </summary>
        /// <param name="mask">software option enabling mask</param>
        unsafe
        public virtual void SetSWOptionMask(OptionMaskWrapper mask)
        {
            // Copies the raw pointer rather than the wrapper, so disposing the wrapper leaves
            // m_swmask pointing at freed memory. A null wrapper keeps the previous mask.
            if (mask != null)
                m_swmask = mask.Mask;
        }

        #region protected member functions
        /// <summary>
        /// Returns the description of all enabled options
        /// </summary>
        /// <returns>Full description of all enabled options</returns>
        unsafe
        protected string[] GetEnabledOptionsStrings(bool shortDescr)
        {
            ArrayList list = null;
            list = new ArrayList(); // Account for possible null mask
            // Software descriptions come first, then hardware, each in enum value order; a null
            // mask or type adds nothing.
            GetOptionsStrings(list, m_swType, m_swmask, shortDescr);
            GetOptionsStrings(list, m_hwType, m_hwmask, shortDescr);

            // Passing typeof(string) makes ToArray return a string[], so the cast always succeeds;
            // with no enabled options the result is an empty array, never null.
            string[] swOptions = list.ToArray(string.Empty.GetType()) as string[];
            return swOptions;
        }

        /// <summary>
        /// Adds the descriptions of all enabled hardware options to the list
        /// </summary>
        unsafe
        protected void GetEnabledHWOptionsStrings(ArrayList list, bool shortDescr)
        {
            this.GetOptionsStrings(list, m_hwType, m_hwmask, shortDescr);
        }

        /// <summary>
        /// Gets the description of an option
        /// </summary>
        unsafe
        private void GetOptionsStrings(ArrayList list, System.Type type, OptionMask* mask, bool shortDescriptions)
        {
            Array arrayOfEnumValues = null;

            object valueEnum = null;

            int requiredOption;
            bool visible;
            bool includeInAllOptionsEnabled;
            ProductClassification classfication;

            string description = null;
            string shortDescription = null;

            // Checked before Enum.GetValues, so a null type is allowed when its mask is also null.
            if (mask == null) 
                return;

            arrayOfEnumValues = Enum.GetValues(type);
            for (int i = 0; i < arrayOfEnumValues.Length; ++i)
            {
                valueEnum = arrayOfEnumValues.GetValue(i);

                // Convert enum to int of whatever type
                int enumInt = Convert.ToInt32(valueEnum);

                if (OptionMask.Get(mask, enumInt))
                {
                    // Read for every enabled option, so the classification can affect which
                    // description or visibility is returned.
                    classfication = ApplicationInformation.Info.OptionsClassification;
                    AttributedEnabledOption.GetInformation(
                        valueEnum,
                        classfication,
                        out description,
                        out shortDescription,
                        out requiredOption,
                        out visible,
                        out includeInAllOptionsEnabled
                    );

                    // Options with no description or marked invisible are left out of both the
                    // full and the short lists. A short description is added even when null, as
                    // long as the full description exists.
                    if (description != null && visible)
                    {
                        if (shortDescriptions == false)
                        {
                            list.Add(description);
                        }
                        else
                        {
                            list.Add(shortDescription);
                        }
                    }
                }
            }
        }

        #endregion

        #region Standard Dispose() Implementation
        protected virtual void Dispose(bool b)
        {
            //  If this is a call to Dispose,
            //  release unmanaged resources for this instance ...
            if (b == true)
            {
                // Execute user written code
                try
                {
                    destructor();
                }
                finally
                {
                    //  Don't forget to call base version.  base 
                    //  version continues collection of all wrapper objects.
                    base.Dispose();
                }
            }
        }

        /// <summary>
        /// Sealed so subclasses extend cleanup through Dispose(bool), which frees the hardware mask
        /// and then always calls the base Dispose even if that fails.
        /// </summary>
        public override sealed void Dispose()
        {
            // Call dispose overload function
            this.Dispose(true);
            //  Get rid of ourself
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
