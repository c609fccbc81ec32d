using System;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Contains methods for interacting with Enumerations that have Custom Attributes.
    /// </summary>
    public class AttributedEnabledOption
    {
        /// <summary>
        /// Gets additional information for an Enumeration that has certain EnabledOptionAttribute attributes decorating it.
        /// </summary>
        /// <param name="enumValue">The Enumeration that has the attribute</param>
        /// <param name="classification">the product classification.</param>
        /// <param name="description">The description of the Enumeration from the attribute, or null.</param>
        /// <param name="shortDescription">The short description of the Enumeration from the attribute, or null.</param>
        /// <param name="requiredOption">The identifier of the option that must be installed for this Enumeration to be used.</param>
        /// <param name="externallyVisible">The flag for external visibility of use of this Enumeration.</param>
        /// <param name="includeInAllOptionsEnabled">The flag indicating this Enumeration should be included when attempting to verify
        /// that all needed options are installed.</param>
        /// <returns>True if a useable, enabled, description and identifier were retrieved; false otherwise.</returns>
        public static bool GetInformation(object enumValue, ProductClassification classification,
                                            out string description, out string shortDescription,
                                            out int requiredOption, out bool externallyVisible,
                                            out bool includeInAllOptionsEnabled)
        {
            bool haveInfo = false;

            description = null;
            shortDescription = null;
            requiredOption = -1;
            externallyVisible = false;
            includeInAllOptionsEnabled = false;

            // A null value returns false with the default outputs: null texts, requiredOption -1
            // and false flags.
            if (enumValue == null)
                return haveInfo;

            Type enumType = enumValue.GetType();

            // If enumValue is not an enum, Enum.GetName throws. For a numeric value that has no
            // name it returns null, and GetField(null) throws too.
            string enumFieldName = Enum.GetName(enumType, enumValue);
            FieldInfo enumFieldInfo = enumType.GetField(enumFieldName);

            // The given classification picks which of the several attributes on the field applies.
            haveInfo = GetInfo(enumValue, enumFieldInfo, classification, out description, out shortDescription,
                                out requiredOption, out externallyVisible, out includeInAllOptionsEnabled);

            return haveInfo;
        }

        /// <summary>
        /// Gets the the additional info for an Enumeration given the FieldInfo of the Enumeration in question (that has various
        /// EnabledOptionAttribute attributes decorating it for a specified product classification).
        /// </summary>
        /// <param name="enumValue">The Enumeration that has the attributes.</param>
        /// <param name="fieldInfo">The FieldInfo of the Enumeration who's attribute values will be retrieved</param>
        /// <param name="classification">The product classification.</param>
        /// <param name="description">The description of the Enumeration from the attribute, or null.</param>
        /// <param name="shortDescription">The short description of the Enumeration from the attribute, or null.</param>
        /// <param name="requiredOption">The identifier of the option that must be installed for this Enumeration to be used.</param>
        /// <param name="externallyVisible">The flag for external visibility of use of this Enumeration.</param>
        /// <param name="includeInAllOptionsEnabled">The flag indicating this Enumeration should be included when attempting to verify
        /// that all needed options are installed.</param>
        /// <returns>True if a description was retrieved, false otherwise.</returns>
        private static bool GetInfo(object enumValue, FieldInfo fieldInfo, ProductClassification classification,
                                    out string description, out string shortDescription,
                                    out int requiredOption, out bool externallyVisible,
                                    out bool includeInAllOptionsEnabled)
        {
            bool haveInfo = false;

            description = null;
            shortDescription = null;
            requiredOption = -1;
            externallyVisible = false;
            includeInAllOptionsEnabled = false;

            // A value found for the fieldInfo input means the enumeration is defined in the current class.
            // This eliminates explicit values provided in the call instead of an named enumeration.
            if (fieldInfo != null)
            {
                // There can be many EnabledOptionAttribute attributes on an enumeration so we
                // need to get them all and then figure which one the caller cares about (which is
                // for the specified ProductClassification).

                EnabledOptionAttribute notApplicable = null;
                EnabledOptionAttribute applicableClass = null;
                EnabledOptionAttribute defaultForNoClass = null;

                // AllowMultiple lets one field carry several attributes, one per classification
                // rule.
                object[] attrs = fieldInfo.GetCustomAttributes(typeof(EnabledOptionAttribute), false);
                foreach (object attr in attrs)
                {
                    EnabledOptionAttribute enabledOption = attr as EnabledOptionAttribute;
                    if (enabledOption != null)
                    {
                        // Each attribute falls into exactly one group. NotApplicable wins over
                        // ApplicableClassification, and an attribute with neither set is the
                        // fallback.
                        if (enabledOption.NotApplicable != ProductClassification.Ignore)
                        {
                            // Only the first matching attribute of each kind is kept, and
                            // attribute order from reflection is not guaranteed.
                            if (enabledOption.NotApplicable == classification && notApplicable == null)
                            {
                                notApplicable = enabledOption;
                            }
                        }
                        else if (enabledOption.ApplicableClassification != ProductClassification.Ignore)
                        {
                            if (enabledOption.ApplicableClassification == classification && applicableClass == null)
                            {
                                applicableClass = enabledOption;
                            }
                        }
                        else if (defaultForNoClass == null)
                        {
                            defaultForNoClass = enabledOption;
                        }
                    }
                }

                // Start with the most restrictive EnabledOptionAttribute (due to classification).
                // If a notApplicable attribute was found it can force us to ignore any other attributes.
                // If an applicableClass attribute was found we'll use that instead of the defaultForNoClass attribute.
                EnabledOptionAttribute optionAttribute = null;
                // A matching not-applicable marker hides the field for this classification even
                // when other attributes would match, so false is returned.
                if (notApplicable != null)
                    optionAttribute = null;
                else if (applicableClass != null)
                    optionAttribute = applicableClass;
                else
                    optionAttribute = defaultForNoClass;

                // With no matching classification and no unclassified attribute, the outputs keep
                // their defaults and false is returned.
                if (optionAttribute != null)
                {
                    description = optionAttribute.Description;
                    shortDescription = optionAttribute.ShortDescription;
                    requiredOption = optionAttribute.RequiredOption;
                    externallyVisible = optionAttribute.ExternallyVisible;
                    includeInAllOptionsEnabled = optionAttribute.IncludeInAllOptionsEnabled;
                    haveInfo = true;
                }
            }

            return haveInfo;
        }
    }

    /// <summary>
    /// An attribute that describes specific features of an Enumeration as they pertain to Performance options for RSA.
    /// Because each attribute is optional when the describe a given Enumeration, all of the constructors represent
    /// just how many optional parameters to they provide values for.
    /// </summary>
    /// <remarks>
    /// This is for the RSA family of products that make use of Performance Options, but it could be readily adapted
    /// to other products that also use Standard and Expanded Bandwidths.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnabledOptionAttribute : System.Attribute
    {
        string description;
        string shortDescription;
        bool visible;
        int requiredOption;
        bool includeInAllOptionsEnabled;
        /// <summary>
        /// Ignore marks the classification as unset. Constructors without a classification argument
        /// leave both fields at Ignore, so the attribute acts as the default.
        /// </summary>
        ProductClassification applicableClassification = ProductClassification.Ignore;
        ProductClassification optionNotApplicable = ProductClassification.Ignore;

        /// <summary>
        /// Constructor for the EnabledOptionAttribute based on a lack of a RequiredOption.
        /// </summary>
        /// <param name="notApplicable">The classification of product for which this option attribute does not apply.</param>
        public EnabledOptionAttribute(ProductClassification notApplicable)
        {
            // This form carries no description and no option; it only excludes a classification.
            // includeInAllOptionsEnabled stays false and requiredOption stays 0 here, not -1.
            optionNotApplicable = notApplicable;
        }

        /// <summary>
        /// Constructor that does NOT require a Performance Option.
        /// </summary>
        /// <param name="description">A description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        /// <param name="includeInAllOptionsEnabled">Indicates whether the option should be included when the system
        /// is determining if all options are enabled for a given case.</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible,
            bool includeInAllOptionsEnabled)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            // -1 means no performance option is needed.
            this.requiredOption = -1;
            this.includeInAllOptionsEnabled = includeInAllOptionsEnabled;
        }

        /// <summary>
        /// Constructor that does NOT require a Performance Option for a certain classification of product.
        /// </summary>
        /// <param name="description">A description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        /// <param name="includeInAllOptionsEnabled">Indicates whether the option should be included when the system
        /// is determining if all options are enabled for a given case.</param>
        /// <param name="appliesToThisClassification">A product classification that this option is for (i.e. a RSA product family).</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible,
            bool includeInAllOptionsEnabled, ProductClassification appliesToThisClassification)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            this.requiredOption = -1;
            this.includeInAllOptionsEnabled = includeInAllOptionsEnabled;
            this.applicableClassification = appliesToThisClassification;
        }

        /// <summary>
        /// Constructor that requires a Performance Option.
        /// </summary>
        /// <param name="description">A description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        /// <param name="requiredOption">The identifier of the performance option required to use the Enumeration.</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible,
            int requiredOption)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            this.requiredOption = requiredOption;
            // Constructors that take no includeInAllOptionsEnabled argument set it to true.
            this.includeInAllOptionsEnabled = true;
        }

        /// <summary>
        /// Constructor that requires a Performance Option for a product classification.
        /// </summary>
        /// <param name="description">A description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        /// <param name="requiredOption">The identifier of the performance option required to use the Enumeration.</param>
        /// <param name="appliesToThisClassification">A product classification that this option is for (i.e. a RSA product family).</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible,
            int requiredOption, ProductClassification appliesToThisClassification)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            this.requiredOption = requiredOption;
            this.includeInAllOptionsEnabled = true;
            this.applicableClassification = appliesToThisClassification;
        }

        /// <summary>
        /// Constructor that uses a default RequiredOption value (not specified in the call).
        /// </summary>
        /// <param name="description">a description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            this.requiredOption = -1;
            this.includeInAllOptionsEnabled = true;
        }

        /// <summary>
        /// Constructor that uses a default RequiredOption value (not specified in the call).
        /// </summary>
        /// <param name="description">a description of the Enumeration.</param>
        /// <param name="shortDescription">A short description (2 characters) for the Enumeration</param>
        /// <param name="externallyVisible">Indicates whether the Enumeration is useable to a User or not.</param>
        /// <param name="appliesToThisClassification">A product classification that this option is for (i.e. a RSA product family).</param>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible,
            ProductClassification appliesToThisClassification)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            this.visible = externallyVisible;
            this.requiredOption = -1;
            this.includeInAllOptionsEnabled = true;
            this.applicableClassification = appliesToThisClassification;
        }

        /// <summary>
        /// The description of the Enumeration.
        /// </summary>
        public string Description
        {
            get 
            {
                return this.description;
            }
        }

        /// <summary>
        /// The short description (two characters) of the Enumeration.
        /// </summary>
        public string ShortDescription
        {
            get
            {
                return this.shortDescription;
            }
        }

        /// <summary>
        /// The flag for whether or not this option is Externally Visible.
        /// </summary>
        public bool ExternallyVisible
        {
            get
            {
                return this.visible;
            }
        }

        /// <summary>
        /// The required performance option for using this Enumeration.  A -1 indicates no performance option is required.
        /// </summary>
        public int RequiredOption
        {
            get
            {
                return this.requiredOption;
            }
        }

        /// <summary>
        /// Whether the option should be included when the system is determining if all options are enabled
        /// for a given case.
        /// </summary>
        public bool IncludeInAllOptionsEnabled
        {
            get
            {
                return this.includeInAllOptionsEnabled;
            }
        }

        /// <summary>
        /// The product classification that the option described by this EnabledOptionAttribute is related
        /// to (i.e. RSA2000).
        /// </summary>
        public ProductClassification ApplicableClassification
        {
            get
            {
                return this.applicableClassification;
            }
        }

        /// <summary>
        /// When this is not Ignore, the attribute only excludes that classification and its other
        /// values are never read.
        /// </summary>
        public ProductClassification NotApplicable
        {
            get
            {
                return this.optionNotApplicable;
            }
        }
    }
}
