using System;
using Zalrotor.RF.RSA.Shared;
using System.Globalization;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Parses input from numeric keypad parameter entry and converts it to the base value
    /// The units state (i.e. volts) is a property of the class.  This class has no knowledge
    /// of the actual physical values being changed.  However, it has data structures which can
    /// support the concept of units and multipliers (kHz, mV, etc.).  It is up to the specific
    /// physical device being manipulated to say what values are supported and what range of values
    /// is supported.
    /// </summary>
    public class ParameterParser
    {
        private double val;
        private string lastValidMultiplier;
        private UnitsItem[] unitsItems;
        private string enteredUnits;

        /// <summary>
        /// Parses the text into a value
        /// </summary>
        /// <param name="text">Raw text representation</param>
        /// <returns>double value</returns>
        /// <exception cref="System.FormatException">Thrown when string contains non numeric
        /// baracters</exception>
        public double ParseValue(string text)
        {
            if (unitsItems == null)
            {
                throw new FormatException();
            }

            // Spaces are removed so "10 kHz" parses like "10kHz".
            string refText = text.Replace(" ", "");

            int iend = refText.Length;
            double multiplier = 0.0;
            // With at most one unit there are no multipliers to pick, so any trailing text counts
            // as accepted and the number is taken as is.
            if (unitsItems.Length <= 1)
                multiplier = 1.0;  // When Units == Null, we want to only parse the number
           
            char decPoint = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            for (int i = 0; i < refText.Length; i++)
            {
                // Attempt to detect the "no longer a number" point
                char c = refText[i];
                // Only digits, the culture's decimal separator and '-' belong to the number; the
                // first other character starts the suffix.
                if (!(char.IsNumber(c) || c == decPoint || c == '-'))
                {   // we found the end of the number.  parse it.

                    iend = i;

                    // See if we got a valid multiplier...
                    if (unitsItems.Length > 1)
                    {
                         multiplier = FindMultiplier(refText.Substring(i));
                    }
                    // A zero multiplier means the suffix matched no unit, so the whole entry is
                    // rejected rather than parsed as a bare number.
                    if (multiplier != 0.0)
                    {
                        // Remembered so that later entries typed without a suffix reuse the same
                        // multiplier.
                        LastValidMultiplier = refText.Substring(i);
                        break;
                    }
                    else
                    {
                        throw new FormatException();
                    }
                }
            }

            // either there was no number, or number and no suffix
            if (iend == 0)
            {
                enteredUnits = null;
                throw new FormatException();
            }

            // Set default if none found
            if (multiplier == 0.0)
            {
                // No suffix was typed, so the last accepted suffix is reused; if none was ever
                // accepted this call fails on null.
                multiplier = FindMultiplier(lastValidMultiplier);
            }

            // Process numeric portion here
            if (refText != null)
            {
                try
                {
                    string processedString = refText.Substring(0, iend);
                    // The numeric part is parsed with the current culture, so "1.5" needs '.' as
                    // the decimal separator; e.g. "1.5k" with a kHz multiplier of 1000 gives 1500.
                    Value = double.Parse(processedString) * multiplier;
                }
                catch
                {
                    enteredUnits = null;
                    throw new FormatException();
                }
            }
            return Value;
        }

        /// <summary>
        /// Set/Get method for the LastValidMultiplier
        /// </summary>
        public string LastValidMultiplier
        {
            get { return lastValidMultiplier; }
            set { lastValidMultiplier = value; }
        }

        /// <summary>
        /// toggles the sign of the value.  This is useful in a frequency offset mode
        /// when the user is entering things like a center frequency, and the frequency is
        /// defines as an offset above or below a base frequency
        /// </summary>
        public void ToggleSign()
        {
            // Negates the stored value only; it is not reparsed.
            Value = Value * -1.0;
        }

        /// <summary>
        /// Sets/Gets the Value
        /// </summary>
        public double Value
        {
            set { val = value; }
            get { return val; }
        }

        /// <summary>
        /// Applies the units based on the type passed in
        /// </summary>
        /// <param name="unitsType">type of unit</param>
        public void SetUnits(UnitsType unitsType)
        {
            UnitsCollection units = UnitsCollection.CreateUnitsCollection(unitsType);
            // Must be called before parsing, since ParseValue throws while no units are set.
            unitsItems = units.GetUnitsItems();
        }

        /// <summary>
        /// Gets the suggested text based on the passed in text
        /// </summary>
        /// <param name="text">user entered text</param>
        /// <returns>the suggested text based on the units type</returns>
        public string GetSuggestedText(string text)
        {
            string suggested = null;  // Assume that nothing is suggested
            enteredUnits = null;

            string refText = text.Replace(" ", "");

            // Find the units entered into the field (if they are there).
            char decPoint = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            for (int i = 0; i < refText.Length; i++)
            {
                char c = refText[i];
                if (!(char.IsNumber(c) || c == decPoint || c == '-'))
                {	// we found the end of the number.  
                    // Lets see if we recognize these units.
                    enteredUnits = refText.Substring(i);
                    break;  // give up (no matter what) on returning 'text'
                }
            }

            //  OK, if there were enteredUnits, see if we can resolve them into something meaningful....
            if (enteredUnits != null)
            {
                // Throws if units were never set, unlike ParseValue which reports a
                // FormatException.
                for (int i = 0; i < unitsItems.Length; i++)
                {
                    string suffix = unitsItems[i].suffix;
                    // A partly typed suffix matches if it is a case-insensitive prefix of a unit
                    // suffix; the first unit in array order wins.
                    if ((enteredUnits.Length <= suffix.Length) &&
                       (enteredUnits.ToUpper() ==
                        suffix.Substring(0, enteredUnits.Length).ToUpper()))
                    {
                        // Only the untyped remainder is returned, e.g. "k" against "kHz" suggests
                        // "Hz".
                        suggested = unitsItems[i].suffix.Substring(enteredUnits.Length);
                        break;
                    }
                }
            }
            return suggested;
        }

        /// <summary>
        /// Sets/gets the UnitsItems
        /// </summary>
        public UnitsItem[] UnitsItems
        {
            get { return unitsItems; }
            set { unitsItems = value; }
        }

        /// <summary>
        /// Given the first part of a string, try to find the multiplier and return it.
        /// NOTE:  It finds a prefix only if the string matches from the start and ends when
        /// it runs out of prefix or the caller's string
        /// </summary>
        private double FindMultiplier(string text)
        {
            double currentMultiplier = 0.0;

            // Throws on an empty string, so callers must pass at least one suffix character.
            char c = text[0];
            for (int i = 0; i < unitsItems.Length; i++)
            {
                // Units are matched by first letter; the last matching unit decides the result, so
                // units sharing a first letter shadow earlier ones.
                if (char.ToUpper(c) == char.ToUpper(unitsItems[i].suffix[0]))
                {
                    currentMultiplier = unitsItems[i].multiplier;
                    // Found the correct multiplier, now make sure it matches to the end of the "text"
                    // or the end of the suffix.
                    if (text.Length > unitsItems[i].suffix.Length)
                    {
                        return 0.0;	// too long of a multiplier string
                    }
                    else
                    {
                        // Go through a bit of the slower checking here.
                        // Note:  we check for case by case typos now.  We may relax that requirement if we find the
                        // user interface doesn not handle it.
                        for (int j = 1; j < text.Length; j++)
                        {
                            // Case is ignored, so "m" and "M" match the same unit.
                            if (char.ToUpper(text[j]) != char.ToUpper(unitsItems[i].suffix[j]))
                            {
                                return 0.0;	// one character in the multiplier string doesnt match => no found multiplier
                            }
                        }
                    }
                }
            }
            return currentMultiplier;
        }
    }
}
