/*
 * Serializable record for one measurement view: measurement identifier, view number, display name,
 * icon, category and default flag. Every constructor passes its arguments to the private SetInfo,
 * so the fields are written in one place. Overloads that take no category store an empty string,
 * and those that take no flag store false. All properties are get-only, so nothing in this class
 * changes the fields after construction.
 */
using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The serializable implementation of IMeasurementViewInformation.
    /// </summary>
    [Serializable]
    public class MeasurementViewInformation : IMeasurementViewInformation
    {
        /// <summary>
        /// Measurement identifier; several views can share it and are told apart by viewId.
        /// </summary>
        private string id;

        private int viewId;

        private string name;
        
        private Icon icon;

        private string category;

        /// <summary>
        /// Default-view flag, true only when a caller passes true or copies it from another info.
        /// </summary>
        private bool def;

        /// <summary>
        /// Full ctor.
        /// </summary>
        /// <param name="measurementIdentifier">The uniaue measurement identifier value.</param>
        /// <param name="viewIdentifier">The unique type identifier within the measurement.</param>
        /// <param name="displayName">The measurement type display name.</param>
        /// <param name="icon">The measurement type icon.</param>
        /// <param name="category">The measurement category.</param>
        public MeasurementViewInformation(
            string measurementIdentifier,
            int viewIdentifier,
            string displayName,
            Icon icon,
            string category)
        {
            // Category is given but the default flag is not, so it is stored as false.
            SetInfo(
                measurementIdentifier,
                viewIdentifier,
                displayName,
                icon,
                category,
                false);
        }

        /// <summary>
        /// Full ctor.
        /// </summary>
        /// <param name="measurementIdentifier">The uniaue measurement identifier value.</param>
        /// <param name="viewIdentifier">The unique type identifier within the measurement.</param>
        /// <param name="displayName">The measurement type display name.</param>
        /// <param name="icon">The measurement type icon.</param>
        /// <param name="category">The measurement category.</param>
        /// <param name="def">The default measurement indicator.</param>
        public MeasurementViewInformation(
            string measurementIdentifier,
            int viewIdentifier,
            string displayName,
            Icon icon,
            string category,
            bool def)
        {
            SetInfo(
                measurementIdentifier,
                viewIdentifier,
                displayName,
                icon,
                category,
                def);
        }

        /// <summary>
        /// Stores an empty category and a false default flag, the same field values as the
        /// four-argument overload.
        /// </summary>
        public MeasurementViewInformation(
            string measurementIdentifier,
            int viewIdentifier,
            string displayName,
            Icon icon,
            bool unused)
        {
            SetInfo(
                measurementIdentifier,
                viewIdentifier,
                displayName,
                icon,
                string.Empty,
                false);
        }

        public MeasurementViewInformation(
            string measurementIdentifier,
            int viewIdentifier,
            string displayName,
            Icon icon)
        {
            // Example: ("id", 2, "Name", icon) gives Category "" and Default false.
            SetInfo(
                measurementIdentifier,
                viewIdentifier,
                displayName,
                icon,
                string.Empty,
                false);
        }

        /// <summary>
        /// Copies the six property values of another implementation; a null info throws
        /// NullReferenceException on the first property read.
        /// </summary>
        public MeasurementViewInformation(IMeasurementViewInformation info)
        {
            SetInfo(
                info.MeasurementIdentifier,
                info.ViewIdentifier,
                info.DisplayName,
                info.DisplayIcon,
                info.Category,
                info.Default);
        }

        /// <summary>
        /// Empty string when the object was built through an overload without a category.
        /// </summary>
        public string Category
        {
            get { return category; }
        }

        public string MeasurementIdentifier
        {
            get { return id; }
        }

        public int ViewIdentifier
        {
            get { return viewId; }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public Icon DisplayIcon
        {
            get { return icon; }
        }

        public bool Default
        {
            // False unless true was passed to the six-argument constructor or copied from another
            // info.
            get { return def; }
        }

        /// <summary>
        /// The only writer of the fields; keeping every constructor routed here means a new field
        /// needs setting in one place.
        /// </summary>
        private void SetInfo(
            string measId,
            int viewId,
            string name,
            Icon icon,
            string category,
            bool def)
        {
            // The parameters share names with the fields, so the this. qualifier is what makes
            // each assignment reach the field instead of the parameter.
            this.id = measId;
            this.viewId = viewId;
            this.name = name;
            this.icon = icon;
            this.def = def;
            this.category = category;
        }
    }
}
