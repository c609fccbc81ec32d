/*
 * Makes the server's option checks honour an all-options license, which is software option 0 in
 * the mask. When it is set, the reported software options come from a table built from each
 * option's attribute information, not from the mask bits. Initialize builds that table at
 * construction and again whenever a new software mask is set, after reading the product
 * classification. In that mode, SoftwareOptionEnabled and both string lists use the table, and
 * ValidateOptions reports nothing. Otherwise every call defers to the base class. Validation pairs
 * each option with the option it requires on the other side, software needing hardware and
 * hardware needing software, and collects a message for each unmet requirement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Server;
namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Extends Enabled Options in order to handle the all options license in the server.
    /// </summary>
    
    public class EnabledOptionsEx : EnabledOptions, IAllOptions
    {
        /// <summary>
        /// Set from option 0 in Initialize; it selects between the table and the base class in
        /// every public member.
        /// </summary>
        private bool m_allOptionsEnabled;
        /// <summary>
        /// Software options granted by the all-options license, keyed by option number. It is
        /// rebuilt only when the flag is set and read only while the flag is true.
        /// </summary>
        private Dictionary<int, AllOptionsEnabledOption> m_SWOptions;
        /// <summary>
        /// Passed to the attribute lookup, so descriptions and inclusion follow the current product
        /// classification.
        /// </summary>
        private ProductClassification m_productClassification;
        /// <summary>
        /// Snapshot of one option's attribute information as it was when the table was built.
        /// </summary>
        private class AllOptionsEnabledOption
        {
            public int OptionNumber;
            public string Description;
            public string ShortDescription;
            public bool ExternallyVisible;
            public AllOptionsEnabledOption(int optionNumber, string description, string shortDescription, bool externallyVisible)
            {
                OptionNumber = optionNumber;
                Description = description;
                ShortDescription = shortDescription;
                ExternallyVisible = externallyVisible;
            }
        }
        /// <summary>
        /// Enabled Options type constructor
        /// </summary>
        /// <param name="swOptionsEnum">Software Option enumeration</param>
        /// <param name="hwOptionsEnum">Hardware Option enumeration</param>
        public EnabledOptionsEx(Type swOptionsEnum, Type hwOptionsEnum) : base(swOptionsEnum, hwOptionsEnum)
        {
            // Runs after the base constructor, so the table reflects the initial mask.
            Initialize();
        }
        /// <summary>
        /// Informs client that All Options is enabled if true
        /// </summary>
        /// <returns>Returns true if all options are enabled, false otherwise</returns>
        public bool Enabled
        {
            get
            {
                return m_allOptionsEnabled;
            }
        }
        /// <summary>
        /// Creates and returns a string reporting that options are enabled or not
        /// </summary>
        /// <returns>Returns a string reporting that options are enabled or not</returns>
        public string Message
        {
            get
            {
                // Constant text, whatever the value of Enabled.
                return "Restricted License";
            }
        }
        /// <summary>
        /// Validates a list of enabled options
        /// </summary>
        /// <param name="problemsFound">returns a list of problems found</param>
        /// <returns>Returns true if no problems found</returns>
        public bool ValidateOptions(out List<string> problemsFound)
        {
            bool result = true;
            problemsFound = new List<string>();

            // Under the all-options license no checks run, so the result is true and the list is
            // empty.
            if (!m_allOptionsEnabled)
            {
                result = ValidateOptions(true, problemsFound, m_swType, m_hwType);
                // The second pass checks hardware against software. The &= operator still
                // evaluates its right side, so both passes run and all problems are collected, and
                // the result is false if either pass fails.
                result &= ValidateOptions(false, problemsFound, m_hwType, m_swType);
            }
            return result;
    }
        /// <summary>
        /// Determines if the software portion for a specific option is enabled/disabled
        /// </summary>
        /// <param name="optionNumber">Specified option</param>
        /// <returns>True if option is enabled, false for disabled</returns>
        public override bool SoftwareOptionEnabled(int optionNumber)
        {
            bool enabled = false;
            if (m_allOptionsEnabled)
            {
                // Enabled exactly when the option is in the table, whatever its mask bit; an
                // option excluded by its attributes reads as disabled.
                enabled = m_SWOptions.ContainsKey(optionNumber);
            }
            else
            {
                enabled = base.SoftwareOptionEnabled(optionNumber);
            }
            return enabled;
        }
        /// <summary>
        /// Get the enabled option string descriptions, if haven't done so, initialize them.
        /// </summary>
        public override string[] EnabledOptionsStrings
        {
            get
            {
                string[] strings = null;

                if (m_allOptionsEnabled)
                {
                    strings = GetMyEnabledOptionsStrings(false);
                }
                else
                {
                    strings = base.GetEnabledOptionsStrings(false);
                }
                return strings;
            }
        }
        /// <summary>
        /// Get the short descriptions of all enabled options, if haven't done so, initialize them.
        /// </summary>
        public override string[] EnabledOptionsShortStrings
        {
            get
            {
                string[] strings = null;

                if (m_allOptionsEnabled)
                {
                    strings = GetMyEnabledOptionsStrings(true);
                }
                else
                {
                    strings = base.GetEnabledOptionsStrings(true);
                }
                return strings;
            }
        }
        /// <summary>
        /// A new mask may change option 0, so the flag and table are recomputed.
        /// </summary>
        public override void SetSWOptionMask(OptionMaskWrapper mask)
        {
            base.SetSWOptionMask(mask);
            Initialize();
        }
        private void Initialize()
        {
            m_productClassification = ApplicationInformation.Info.OptionsClassification;
            // The base method is used because the override would consult the table rather than the
            // mask.
            m_allOptionsEnabled = base.SoftwareOptionEnabled(0); // All Options is Option 0.
            if (m_allOptionsEnabled)
            {
                DetermineEnabledOptions(m_swType, m_hwType);
            }
        }
        private void DetermineEnabledOptions(Type swOptionsEnum, Type hwOptionsEnum)
        {
            m_SWOptions = new Dictionary<int, AllOptionsEnabledOption>();
            // Only software options get a table; hardware options and their strings still come
            // from the base class.
            DetermineEnabledOptions(swOptionsEnum, true, m_SWOptions);
        }
        private void DetermineEnabledOptions(Type optionsEnum, bool software, Dictionary<int, AllOptionsEnabledOption> options)
        {
            Array optionNumbers = Enum.GetValues(optionsEnum);
            bool requiredEnabled;
            string description;
            string shortDescription;
            int requiredOptionNumber;
            bool includeInAllOptionsEnabled;
            bool visable;
            foreach (object number in optionNumbers)
            {
                // get the option info
                // don't want generic static enabled status for option
                OptionEnabled(number, software, out requiredEnabled, out requiredOptionNumber, out description, out shortDescription, out visable, out includeInAllOptionsEnabled);
                if (includeInAllOptionsEnabled)
                {
                    // A software option is kept when its required hardware option is present or it
                    // requires none (negative number). For example, an option that requires
                    // hardware 3, which is absent, is left out even under the all-options license.
                    if (!software || requiredEnabled || (requiredOptionNumber < 0))
                    {
                        int optionInt = (int)number;
                        // Dictionary.Add throws on a duplicate key, so two enum members sharing a
                        // value would fail here.
                        options.Add(optionInt, new AllOptionsEnabledOption(optionInt, description, shortDescription, visable));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the option's own mask state on the given side and fills the outputs from its
        /// attributes. The required option is checked on the opposite side: software options need
        /// hardware, and hardware options need software.
        /// </summary>
        private bool OptionEnabled(object optionNumber, bool software, out bool requiredOptionEnabled, out int requiredOptionNumber, out string description, out string shortDescription, out bool visible, out bool includeInAllOptionsEnabled)
        {
            requiredOptionEnabled = false;
            requiredOptionNumber = -1;
            description = null;
            shortDescription = null;
            visible = false;
            includeInAllOptionsEnabled = false;
            bool enabled = false;

            if (software)
            {
                enabled = base.SoftwareOptionEnabled((int)optionNumber);
            }
            else
            {
                enabled = base.HardwareOptionEnabled((int)optionNumber);
            }

            AttributedEnabledOption.GetInformation(optionNumber, m_productClassification, out description, out shortDescription, out requiredOptionNumber, out visible, out includeInAllOptionsEnabled);

            // A negative required number means no requirement, so requiredOptionEnabled stays
            // false and is not used.
            if (requiredOptionNumber >= 0)
            {
                if (software)
                {
                    requiredOptionEnabled = base.HardwareOptionEnabled(requiredOptionNumber);
                }
                else
                {
                    requiredOptionEnabled = base.SoftwareOptionEnabled(requiredOptionNumber);
                }
            }
            return enabled;
        }
        /// <summary>
        /// Adds a message for each enum value that is set in the mask and requires an option that
        /// is not enabled on the other side; requiredOptionsEnum turns the required number into
        /// that side's enum value for the description lookup.
        /// </summary>
        private bool ValidateOptions(bool software, List<string> problemsFound, Type optionsEnum, Type requiredOptionsEnum)
        {
            bool allOptionsEnabledOK = true;
            Array optionNumbers = Enum.GetValues(optionsEnum);
            bool enabled;
            bool requiredEnabled;
            string description;
            string shortDescription;
            string requiredDescription;
            int requiredOptionNumber;
            bool requiredVisible;
            bool includeInAllOptionsEnabled;
            bool requiredIncludeInAllOptionsEnabled;
            object requiredOptionNumberEnum;
            foreach (object number in optionNumbers)
            {
                // get the option info
                enabled = OptionEnabled(number, software, out requiredEnabled, out requiredOptionNumber, out description, out shortDescription, out requiredVisible, out includeInAllOptionsEnabled);
                // if this option is enabled and requires another to be enabled and the required isn't
                // record what happened
                if (enabled && (requiredOptionNumber >= 0) && !requiredEnabled)
                {
                    allOptionsEnabledOK = false;
                    requiredOptionNumberEnum = Enum.ToObject(requiredOptionsEnum, requiredOptionNumber);
                    // Reads the required option's attributes only for its description; the other
                    // outputs overwrite variables no longer needed in this pass.
                    AttributedEnabledOption.GetInformation(requiredOptionNumberEnum, m_productClassification, out requiredDescription, out shortDescription, out requiredOptionNumber, out requiredVisible, out requiredIncludeInAllOptionsEnabled);
                    if (software)
                    {
                        // For example, software "A" requiring absent hardware "B" gives "A"
                        // software option requires "B" hardware to be installed, with quotes and a
                        // trailing newline.
                        problemsFound.Add("\"" + description + "\"" + " software option requires " + "\"" + requiredDescription + "\"" + " hardware to be installed\n");
                    }
                    else
                    {
                        problemsFound.Add("\"" + description + "\"" + " hardware detected but " + "\"" + requiredDescription + "\"" + " software option not enabled\n");
                    }
                }
            }
            return allOptionsEnabledOK;
        }
        private string[] GetMyEnabledOptionsStrings(bool shortDescription)
        {
            // Software descriptions from the table come first, in dictionary enumeration order,
            // followed by the base hardware strings added to the same list.
            ArrayList strings = new ArrayList();
            InternalGetOptionsStrings(strings, m_SWOptions, shortDescription);

            // get the HW Options strings too
            base.GetEnabledHWOptionsStrings(strings, shortDescription);
            
            return strings.ToArray(typeof(string)) as string[];
        }
        private void InternalGetOptionsStrings(ArrayList strings, Dictionary<int, AllOptionsEnabledOption> options, bool shortDescription)
        {
            string desc;
            foreach (KeyValuePair<int, AllOptionsEnabledOption> option in options)
            {
                // only include stuff we want visibility for
                if (option.Value.ExternallyVisible)
                {
                    desc = (shortDescription) ? option.Value.ShortDescription : option.Value.Description;
                    // Null or empty descriptions are dropped, so a visible option without text
                    // does not appear.
                    if (desc != null && desc != string.Empty)
                        strings.Add(desc);
                }
            }
        }
    }
}
