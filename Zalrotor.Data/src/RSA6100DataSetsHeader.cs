using System;

namespace Zalrotor.Data
{
    /// <summary>
    /// Represent a RP digitized data set as Int32s interleaved.
    /// </summary>
    public class RSA6100DataSetsHeader : DataSetsHeader
    {
        private static String[] s_requiredElements;
        private static String[] s_csvHeader;

        /// <summary>
        /// public constructor
        /// </summary>
        public RSA6100DataSetsHeader()
        {
        }

        protected override void CheckValidSetup()
        {
            base.CheckValidSetup();

            CheckRequiredElements();
        }

        public override String[] CSVProductSpecificHeaderElements
        {
            get { return s_csvHeader; }
        }

        /// <summary>
        /// Verify that the required elements are in the product specific
        /// list.
        /// </summary>
        private void CheckRequiredElements()
        {
            // Check the required elements
            foreach (String key in s_requiredElements)
            {
                String value;
                Units units;
                this.GetProductSpecificElement(key, out value, out units);
                // A missing required key shows up as a null value and fails validation.
                if (value == null)
                {
                    throw new InvalidOperationException("Missing required product specific element: " + key);
                }
            }

            // Check to make sure that there isn't anything else in the product specifics
            // big mistake is using an enumeration type in a user value, and then accidentally changing it.
            // dont' do that.
            foreach (StringTuple stringTuple in this.ProductSpecificElements)
            {
                Boolean foundIt = false;
                foreach (String requiredElement in s_requiredElements)
                {
                    if (requiredElement == stringTuple.Key)
                    {
                        foundIt = true;
                    }
                }
                if (foundIt == false)
                {
                    throw new InvalidOperationException("Extra product specific element found: " + stringTuple.Key);
                }
            }

        }
        #region Product specific Key Names

        static RSA6100DataSetsHeader()
        {
            s_requiredElements = new String[]
				{
                    "Source",
                    "SerialNumber",
                    "FirmwareVersion",
					"OptionKey",
					"Frequency",
					"AcquisitionBandwidth",
					"MaxBoardSpan",
					"MaxBoardSamplingFrequency",
					"MaxSpan",
					"HighResolutionMode",
					"PreAcquisitionLength",
					"PostAcquisitionLength",
					"RFAttenuation",
					"DitherOn",
					"Preamp",
					"ReferenceLevel",
					"TriggerOutputOffset",
					"Status"
				};

            s_csvHeader = new String[2];
            // The CSV header shows Frequency and AcquisitionBandwidth, picked by their positions 4
            // and 5. Reordering the required list changes which keys appear.
            s_csvHeader[0] = s_requiredElements[4];
            s_csvHeader[1] = s_requiredElements[5];
			
        }
        #endregion
    }
}
