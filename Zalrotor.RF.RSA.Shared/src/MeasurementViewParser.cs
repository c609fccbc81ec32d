using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
    /// Public interface to parse measurement view identifier string.
	/// </summary>
	public class MeasurementViewParser
	{
        #region construction/de-construction
		/// <summary>
		/// Prevent instantiation as this is a utility class.
		/// </summary>
		private MeasurementViewParser()
		{
		}
        #endregion

		#region public methods
        /// <summary>
        /// Gets the portion of the string that corresponds to the measurement name,
        /// without the view identifier.
        /// </summary>
        /// <param name="measurementViewIdentifier">Measurement view identifier</param>
        /// <returns>Measurement name</returns>
        public static string MeasurementIdentifier(string measurementViewIdentifier)
        {
            if (measurementViewIdentifier != null)
            {
                // Splits at the first "|" only, so a view part may itself contain "|" and the
                // measurement name never does.
                string[] parts = measurementViewIdentifier.Split(separator.ToCharArray(), 2);
                if (parts != null && parts.Length >= 1)
                {
                    // Maps the placeholder written for a null measurement back to an empty name;
                    // "<null>|3" gives "".
                    if (parts[0] == nullMeasurement)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return parts[0];
                    }
                }
                else
                {
                    return measurementViewIdentifier;
                }
            }

            // A null argument also gives an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Gets the view identifier portion of the concatonated measurement and
        /// view identifier returned by MeasurementsManager.AddMeasurement etc.
        /// </summary>
        /// <param name="measurementViewIdentifier">Measurement view identifier</param>
        /// <returns>View identifier portion</returns>
        public static int ViewIdentifier(string measurementViewIdentifier)
        {
            if (measurementViewIdentifier != null)
            {
                string[] parts = measurementViewIdentifier.Split(separator.ToCharArray(), 2);
                // With no separator there is no view part and the result is 0.
                if (parts != null && parts.Length >= 2)
                {
                    try
                    {
                        // "Scan|7" gives 7; text that is not an integer also gives 0, so 0 cannot
                        // tell a missing view from view 0.
                        return Convert.ToInt32(parts[parts.Length-1]);
                    } 
                    catch	//conversion issue
                    {
                        // do nothing
                    }
                }
            }
 
            return 0;
        }

		/// <summary>
		///  Creates a measurement view identifier from a measurement identifier and
		///  a view identifier.
		/// </summary>
		/// <param name="measurementIdentifier">The measurement identifier</param>
		/// <param name="viewIdentifier">The view identifier</param>
		/// <returns>The measurement view identifier</returns>
		public static string MeasurementViewIdentifier(string measurementIdentifier, int viewIdentifier)
		{
            if (measurementIdentifier != null)
            { 
                // A measurement name that contains "|" will not split back into the same name and
                // view.
                return measurementIdentifier + separator + viewIdentifier.ToString(); 
            }

            // A null name is written as "<null>|n", for example "<null>|3" for view 3, so the
            // string never starts with the separator.
            return nullMeasurement + separator + viewIdentifier.ToString(); 
		}
		#endregion    

        #region data
		/// <summary>
		/// For joining the measurement name and the view number together.
		/// </summary>
		const string separator = "|";

		/// <summary>
		/// In case m_measurementIdentifier is not set the format of the measurementViewIdentifier
		/// string becomes |view number wich we don't want so we need a place holder in its place.
		/// Chose a name that would be unlikely to clash with and actual measurement name.
		/// </summary>
		const string nullMeasurement = "<null>";
        #endregion
    }
}
