/*
 * Holds a two-dimensional display bitmap of spectrum points, one row per amplitude level from top
 * to bottom and one column per frequency, and exposes it both as a bitmap result and as a trace
 * that markers can be placed on. The data arrives as either ushort counts or float densities, and
 * the density-mode flag chooses the element type, the readout scaling and the formatting. The
 * frequency and amplitude bounds stored by SetBitmapDetails drive every column/row-to-value
 * conversion. Marker peak searches build one-dimensional waveforms from the grid and hand them to
 * feature-search helpers. An autoscale change recomputes the colour range from the data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Defines some resultcell traits and members specific to DPx Bitmap results.
    /// </summary>
    public class DPxBitmapResultCell : TwoDMatrixResultCell, IDPSABitmapResult, IMarkerTrace
    {
        /// <summary>
        /// XML element names written by SaveParameters and matched by RestoreParameters. The
        /// density-factor name is only read, never written.
        /// </summary>
        private const string s_xStartElementName = "XStart";
        private const string s_xStopElementName = "XStop";
        private const string s_topElementName = "TopAmplitude";
        private const string s_bottomElementName = "BottomAmplitude";
        private const string s_densityModeElementName = "DensityMode";
        private const string s_densityFactorElementName = "DensityNormalizationFactor";

        /// <summary>
        /// Formatter for frequency marker X readouts; its prefix, rounding and digit count come
        /// from SetFrequencyDisplayAttributes.
        /// </summary>
        private FormattedDoubleNumber frequencyFormattedNumber = new FormattedDoubleNumber();
        /// <summary>
        /// Formatter for amplitude marker X readouts; configured by SetAmplitudeDisplayAttributes.
        /// </summary>
        private FormattedDoubleNumber amplitudeFormattedNumber = new FormattedDoubleNumber();
        /// <summary>
        /// Y readout formatters: the density one gives three decimal digits with an automatic
        /// metric prefix, and the legacy one gives whole numbers with no prefix. Initialize sets
        /// both up, and densityMode picks between them.
        /// </summary>
        private FormattedDoubleNumber formatterForDensityMode = new FormattedDoubleNumber();
        private FormattedDoubleNumber formatterForLegacyMode = new FormattedDoubleNumber();

        /// <summary>
        /// Bitmap parameters this cell reads. It may be null, and every use of it checks for that
        /// first.
        /// </summary>
        private IDPSABitmapParameters trace;
        private IMarkers markers;
        /// <summary>
        /// Frequency span of the first and last column, and amplitudes of the top and bottom row.
        /// Every row/column conversion below divides by (stop - start) or (top - bottom), so these
        /// must differ before markers are placed.
        /// </summary>
        private double startFrequency;
        private double stopFrequency;
        private double topAmplitude;
        private double bottomAmplitude;
        /// <summary>
        /// Power units reported with the incoming bitmap, used by GetDensityInRegion to choose the
        /// display units for amplitude lookups.
        /// </summary>
        private AnalysisPowerUnits powerUnits;
        /// <summary>
        /// True when the stored data is float density in the range 0..1, and false when it is
        /// ushort counts. It selects DataType, ReadoutUnits, the element accessor and the percent
        /// scaling.
        /// </summary>
        private bool densityMode;

        /// <summary>
        /// Units of amplitude marker X values, used for their formatting and conversion. It starts
        /// at dBm and is replaced by SetAmplitudeDisplayAttributes.
        /// </summary>
        private UnitsType amplitudeUnits = UnitsType.dBm;

        // allocation of ushort and float arrays from types for generic code optimization
        private readonly Type ushortType = typeof(ushort);
        /// <summary>
        /// Type objects returned by DataType, created once instead of on each query.
        /// </summary>
        private readonly Type floatType = typeof(float);

        /// <summary>
        /// The base constructor receives the same trace parameters; Initialize then stores trace
        /// and markers and sets up the formatters.
        /// </summary>
        public DPxBitmapResultCell(InstrumentStateDatabase db, string name, IDPSABitmapParameters trace, IMarkers markers)
            : base(db, name, trace)
        {
            Initialize(trace, markers);
        }
        #region IDPxSpectrum Members

        /// <summary>
        /// Stores a ushort-count bitmap under the cell lock. It does nothing when the cell is
        /// read-only.
        /// </summary>
        void IDPSABitmapResult.SetBitmapValue(
            ushort[] data,
            int rows,
            int cols,
            double start,
            double stop,
            double top,
            double dbPerDiv,
            AnalysisPowerUnits units)
        {
            using (IDisposable lck = GetLock())
            {
                // Note: if we properly handled the ResultCellIsNoLongerValid event, this call shouldn't be necessary.
                if (ReadOnly)
                {
                    return;
                }

                // The density flag is set before sizing and filling, so DataType already reports
                // ushort while SetDimensions and SetValue run.
                SetDensityMode(false); // We're receiving data in ushort form, so set densityMode to false

                SetDimensions(rows, cols);
                // The bounds are stored before the data, so the frequency and amplitude mapping
                // matches the grid being stored.
                SetBitmapDetails(start, stop, top, dbPerDiv, units);
                SetValue(data);
            }
        }

        /// <summary>
        /// Float-density counterpart of the ushort overload, with the same lock, read-only check
        /// and step order. The four source and destination column arguments are passed unchanged to
        /// the base SetValue.
        /// </summary>
        void IDPSABitmapResult.SetBitmapValue(
            float[] data,
            int rows,
            int cols,
            int sourceColumnCount,
            int sourceValidColumnsCount,
            int sourceFirstValidColumn,
            int destinationFirstColumn,
            double start,
            double stop,
            double top,
            double dbPerDiv,
            AnalysisPowerUnits units)
        {
            using (IDisposable lck = GetLock())
            {
                // Note: if we properly handled the ResultCellIsNoLongerValid event, this call shouldn't be necessary.
                if (ReadOnly)
                {
                    return;
                }

                SetDensityMode(true); // We're receiving data in float form, so set densityMode to true

                SetDimensions(rows, cols);
                SetBitmapDetails(start, stop, top, dbPerDiv, units);
                SetValue(data, sourceColumnCount, sourceValidColumnsCount, sourceFirstValidColumn, destinationFirstColumn);
            }
        }

        /// <summary>
        /// Snaps a frequency to the nearest column centre. Out-of-range frequencies clamp to the
        /// first or last column, because GetQuantizedFrequencyForColumn limits the index.
        /// </summary>
        double IDPSABitmapResult.QuantizeFrequency(double frequency)
        {
            int col = GetColumnForFrequency(frequency);
            return GetQuantizedFrequencyForColumn(col);
        }

        /// <summary>
        /// Snaps an amplitude to the nearest row level, clamped to the top or bottom row.
        /// </summary>
        double IDPSABitmapResult.QuantizeAmplitude(double amplitude)
        {
            int row = GetRowForAmplitude(amplitude);
            return GetQuantizedAmplitudeForRow(row);
        }

        /// <summary>
        /// Sums the stored values over the frequency/amplitude box around a point and returns that
        /// sum times 100 divided by the number of columns in the box. It returns 0 when the box
        /// misses the grid.
        /// </summary>
        double IDPSABitmapResult.GetDensityInRegion(double frequency, double frequencyTolerance, double amplitude, double amplitudeTolerance)
        {
            double density = 0;

            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                // A tolerance of zero gives a single column, because colLow equals colHigh.
                int colLow = GetColumnForFrequency(frequency - frequencyTolerance);
                int colHigh = GetColumnForFrequency(frequency + frequencyTolerance);

                // convert amplitudes to current display units
                UnitsType currentUnits = PowerUnitsFormatHelper.LookupDisplayUnits(powerUnits);

                // The higher amplitude maps to the lower row index because row 0 is the top of the
                // graph. Both bounds are converted from dBm into the current display units before
                // row lookup.
                decimal amplitudeHighTolerance = (decimal)(amplitude + amplitudeTolerance);
                decimal amplitudeLowTolerance = (decimal)(amplitude - amplitudeTolerance);

                int rowLow = GetRowForAmplitude((double)AmplitudeConverter.convert(amplitudeHighTolerance, UnitsType.dBm, currentUnits));
                int rowHigh = GetRowForAmplitude((double)AmplitudeConverter.convert(amplitudeLowTolerance, UnitsType.dBm, currentUnits));

                // At this point, we can convert to float since, the values are less likely to go beyond the system precision.
                // We want decimal to ensure that even after conversion we have the same values as tolerance is generally 
                // in a very low value (5 / 1000 or /conversion factor x). We any value above the system precission will be impacted.

                int rows;
                // The grid rectangle and the requested box share the row/column coordinate space.
                // The box width and height are the index differences, so a zero-tolerance point
                // has an empty box.
                int cols;
                GetDimensions(out rows, out cols);

                Rectangle dimensions = new Rectangle(0, 0, cols, rows);
                Rectangle desired = new Rectangle(colLow, rowLow, colHigh - colLow, rowHigh - rowLow);

                if (desired.IntersectsWith(dimensions))
                {
                    // Columns are clamped to the last column, since count divides by them; rows
                    // to the grid size itself, so ValidAddress below still screens each cell.
                    colLow = LimitIndex(colLow, 0, cols - 1);
                    colHigh = LimitIndex(colHigh, 0, cols - 1);
                    rowLow = LimitIndex(rowLow, 0, rows);
                    rowHigh = LimitIndex(rowHigh, 0, rows);

                    // Example: columns 10..12 give count 3. If the cells in those columns sum to
                    // 0.3, the result is 0.3 * 100 / 3 = 10. The divisor is the column count only,
                    // not rows times columns.
                    int count = colHigh - colLow + 1;

                    for (int col = colLow; col <= colHigh; col++)
                    {
                        for (int row = rowLow; row <= rowHigh; row++)
                        {
                            // This check drops the row index equal to rows that the clamp above
                            // can still produce.
                            if (ValidAddress(row, col))
                            {
                                // The result is normalized for TOI. The result is coming in % form.
                                // Add the result to the density and deal with the '% range' later.
                                density += GetFloatElement(row, col);

                            }
                        }
                    }
                    // Take the average.
                    density *= 100.0 / (double)count;
                }


            }

            return density;
        }

        /// <summary>
        /// Formats a density for display using the density-mode formatter, whichever mode the data
        /// is in, and appends the current Y units after the formatter's suffix.
        /// </summary>
        string IDPSABitmapResult.FormatDensity(double density)
        {
            string[] label = new string[2];

            label = formatterForDensityMode.GetNumberString(density);
            label[1] = label[1] + AttributedEnum.ToString(((IMarkerTrace)this).YUnits);

            return label[0] + " " + label[1];
        }

        /// <summary>
        /// Read-only views of the bounds last set by SetBitmapDetails or restored from an archive.
        /// </summary>
        double IDPSABitmapResult.StartFrequency
        {
            get
            {
                return startFrequency;
            }
        }

        double IDPSABitmapResult.StopFrequency
        {
            get
            {
                return stopFrequency;
            }
        }

        double IDPSABitmapResult.TopOfGraph
        {
            get
            {
                return topAmplitude;
            }
        }

        double IDPSABitmapResult.BottomOfGraph
        {
            get
            {
                return bottomAmplitude;
            }
        }

        AnalysisPowerUnits IDPSABitmapResult.StoredBitmapPowerUnits
        {
            get
            {
                return powerUnits;
            }
        }

        bool IDPSABitmapResult.DensityMode 
        { 
            get
            {
                return densityMode;
            }
        }
        #endregion

        #region IMarkerTrace Members

        /// <summary>
        /// Reports Trace5 when no bitmap parameters were supplied.
        /// </summary>
        TraceSelection IMarkerTrace.Trace
        {
            get
            {
                if (trace == null)
                {
                    return TraceSelection.Trace5;
                }
                return trace.Trace;
            }
        }

        /// <summary>
        /// Reads both flags inside one implicit transaction. With no trace parameters the cell
        /// counts as enabled.
        /// </summary>
        bool IMarkerTrace.TraceEnabled
        {
            get
            {
                bool retVal;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    retVal = ((trace != null) ? trace.Enable.Value && trace.Valid.Value : true);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Percent in density mode and None for counts, taken from ReadoutUnits.
        /// </summary>
        UnitsType IMarkerTrace.YUnits
        {
            get
            {
                return ReadoutUnits;
            }
        }

        /// <summary>
        /// Used when creating a new marker and autoplacing it.
        /// The first one to support the domain will be chosen
        /// for the starting marker position.
        /// </summary>
        IMarkerTraceXUnits[] IMarkerTrace.XUnits
        {
            get
            {
                // Frequency comes first, so it is preferred for the starting marker position.
                IMarkerTraceXUnits[] units = new IMarkerTraceXUnits[2];
                units[0] = new MarkerTraceXUnits(MarkerX.Frequency);
                units[1] = new MarkerTraceXUnits(MarkerX.Amplitude);
                return units;
            }
        }

        /// <summary>
        /// Indexes the flat data array directly, with no row/column split, and returns the raw
        /// value. Density values stay as 0..1 fractions here, unlike GetValue, which scales them to
        /// percent. It returns a default WaveformValue when no data is stored.
        /// </summary>
        WaveformValue IMarkerTrace.this[long index]
        {
            get
            {
                WaveformValue val = new WaveformValue();

                if (this.densityMode)
                {
                    float[] data;
                    GetReadOnlyReferenceToValue(out data);

                    if (data != null)
                    {
                        float sample = data[index];
                        val.yMaximum = val.yMinimum = sample;
                    }
                }
                else
                {
                    ushort[] data;
                    GetReadOnlyReferenceToValue(out data);

                    if (data != null)
                    {
                        ushort sample = data[index];
                        val.yMaximum = val.yMinimum = sample;
                    }
                }

                return val;
            }
        }

        IXDomainDescription[] IMarkerTrace.SupportedDomains
        {
            get
            {
                IXDomainDescription[] units = new IXDomainDescription[2];
                units[0] = MarkerX.Frequency;
                units[1] = MarkerX.Amplitude;
                return units;
            }
        }

        /// <summary>
        /// Unpacks a traceIndex built by GetValue into a row and a column, and reports the
        /// amplitude of that row or the frequency of that column, depending on the domain of val.
        /// Unmatched domains and invalid results leave val.Valid false.
        /// </summary>
        void IMarkerTrace.GetXValue(int markerNumber, long traceIndex, IMarkerXValue val)
        {
            val.Valid = false;
            if (this.Status == ResultStatus.Invalid)
            {
                return;
            }

            // The upper 32 bits hold the row and the lower 32 bits the column. For example,
            // 0x0000000300000005 gives row 3 and column 5.
            int row = (int)((traceIndex & unchecked((long)0xffffffff00000000)) >> 32);
            int column = (int)(traceIndex & 0xffffffff);
            if (val.Info.DomainID == MarkerX.Amplitude.DomainID)
            {
                val.XValue = GetAmplitudeForRow(row);
                val.Valid = true;
            }
            else if (val.Info.DomainID == MarkerX.Frequency.DomainID)
            {
                val.XValue = GetFrequencyForColumn(column);
                val.Valid = true;
            }
        }

        /// <summary>
        /// xValues must contain both an amplitude and a frequency entry, because both are
        /// dereferenced without a null check. The packed index is returned even when the cell lies
        /// outside the grid; the value then stays Invalid.
        /// </summary>
        void IMarkerTrace.GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex)
        {
            val = WaveformValue.Invalid;

            IMarkerXValue ampMarker;
            IMarkerXValue freqMarker;
            GetMarkerXValues(xValues, out ampMarker, out freqMarker);

            // The row and column are not clamped here, so a marker beyond the bounds gives an
            // index outside the grid that ValidAddress then rejects.
            int row = this.GetRowForAmplitude(ampMarker.XValue);
            int col = this.GetColumnForFrequency(freqMarker.XValue);

            // Assume if we could find a row, then we got a good value. 
            traceIndex = ((long)(uint)row << 32) | (uint)col;

            if (this.ValidAddress(row, col))
            {
                // Smoothing of 1 reads the single cell. In density mode the value is scaled to
                // percent.
                val.yMaximum = val.yMinimum = GetDPxBitmapReadoutValue(row, col, 1);
            }
        }

        /// <summary>
        /// Reports no local peak and leaves newXValues untouched.
        /// </summary>
        bool IMarkerTrace.LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double searchWidth, IMarkerXValue[] newXValues)
        {
            return false;
        }

        /// <summary>
        /// Finds the frequency of the peak of the per-column highest-signal waveform, then picks
        /// the amplitude of the strongest density at that frequency. The amplitude is only written
        /// if FindHighestSignal finds a peak there; the returned flag reflects only the frequency
        /// search.
        /// </summary>
        bool IMarkerTrace.PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            // Find the maximum waveform so we can operate on that.
            IWaveform w = CreateMaxWaveform();
            // The generic searcher applies the marker settings to a waveform in amplitude units,
            // so the per-column amplitudes are searched like a spectrum trace.
            BasicFeatureSearch feature = new BasicFeatureSearch(markers);

            double freq;
            bool found = feature.PeakSearch(w, out freq);

            if (found)
            {
                // Handle X Values
                foreach (IMarkerXValue xdesc in newXValues)
                {
                    if (xdesc.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        xdesc.XValue = freq;
                        xdesc.Valid = true;
                    }
                }

                FindHighestSignal(freq, newXValues);
            }
            return found;
        }

        /// <summary>
        /// Left and Right move along the amplitude axis at the current frequency using a density
        /// histogram. Every other mode moves along frequency using the highest-signal waveform,
        /// then re-picks the amplitude.
        /// </summary>
        bool IMarkerTrace.NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            // currentXValues must hold both domains for either branch.
            if ((mode == MarkerNextPeakMode.Left) || (mode == MarkerNextPeakMode.Right))
            {
                // Extract the frequency and amplitude
                IMarkerXValue currentAmp;
                IMarkerXValue currentFreq;
                GetMarkerXValues(currentXValues, out currentAmp, out currentFreq);

                // Get a histogram
                double freq = currentFreq.XValue;
                // The histogram's X values are row amplitudes, so peaks found on it are
                // amplitudes.
                IWaveform histogram = CreateHistogram(freq);

                // Find the peak density for the histogram
                double currentAmpValue = currentAmp.XValue;
                DPxFeatureSearch feature = new DPxFeatureSearch(markers, this.densityMode);
                double newValue;
                MarkerNextPeakMode newMode;
                // Right maps to Smaller and Left to Larger, so Right steps to a lower amplitude
                // peak and Left to a higher one.
                if (mode == MarkerNextPeakMode.Right)
                {
                    newMode = MarkerNextPeakMode.Smaller;
                }
                else
                {
                    // There is only a left and a right in the ui
                    newMode = MarkerNextPeakMode.Larger;
                }
                // The search starts from the current amplitude. The DPx searcher applies the
                // percent thresholds scaled for the data mode.
                bool found = feature.NextPeak(newMode, histogram, currentAmpValue, out newValue);
                if (found)
                {
                    // Handle X Values
                    foreach (IMarkerXValue xdesc in newXValues)
                    {
                        if (xdesc.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            // The frequency is left unchanged and only the amplitude moves.
                            xdesc.XValue = currentFreq.XValue;
                            xdesc.Valid = true;
                        }
                        else if (xdesc.Info.DomainID == MarkerX.Amplitude.DomainID)
                        {
                            xdesc.XValue = newValue;
                            xdesc.Valid = true;
                        }
                    }
                }

                return found;
            }
            else
            {
                // Find the maximum waveform so we can operate on that.
                IWaveform w = CreateMaxWaveform();

                // Extract the frequency from the incoming markers, and use
                // that to go to a new bin of the maximum signal waveform.
                IMarkerXValue amplitude;
                IMarkerXValue frequency;
                // Only the frequency of the current marker feeds the search; its amplitude is
                // replaced afterwards.
                GetMarkerXValues(currentXValues, out amplitude, out frequency);
                double freq = frequency.XValue;

                // Perform the next peak search on that max signal waveform.
                BasicFeatureSearch feature = new BasicFeatureSearch(markers);
                double newValue;
                // newValue is a frequency here, because the max waveform's X values are column
                // frequencies.
                bool found = feature.NextPeak(mode, w, freq, out newValue);

                if (found)
                {
                    // Handle X Values
                    foreach (IMarkerXValue xdesc in newXValues)
                    {
                        // The amplitude entry is filled by FindHighestSignal below, and only when
                        // it finds a peak.
                        if (xdesc.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            xdesc.XValue = newValue;
                            xdesc.Valid = true;
                        }
                    }

                    // Over the frequency determined by the maximum signal waveform, 
                    // Find the highest bin (ideally)
                    FindHighestSignal(newValue, newXValues);
                }
                return found;
            }
        }

        /// <summary>
        /// Snaps both proposed values to the grid. A valid value that needed snapping is marked
        /// invalid and replaced, and quantized is set. Values already on the grid keep their Valid
        /// flag. It always returns true.
        /// </summary>
        bool IMarkerTrace.SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized)
        {
            IMarkerXValue amplitude;
            IMarkerXValue frequency;
            GetMarkerXValues(proposedNewValues, out amplitude, out frequency);
            quantized = false;

            // Quantize frequency and check for correctness
            int col = this.GetColumnForFrequency(frequency.XValue);
            // Example: with start 1000, stop 2000 and 11 columns, the proposed 1049 maps to column
            // 5 and the value 1500. That differs, so the frequency entry becomes invalid with the
            // value 1500.
            double actualFrequency = this.GetQuantizedFrequencyForColumn(col);
            if (frequency.Valid && (frequency.XValue != actualFrequency))
            {
                frequency.Valid = false;
                frequency.XValue = actualFrequency;
                quantized = true;
            }

            // Quantize amplitude and check for correctness
            int row = this.GetRowForAmplitude(amplitude.XValue);
            double actualAmplitude = this.GetQuantizedAmplitudeForRow(row);
            // A proposal that was already invalid keeps its original value and is not counted as
            // quantized.
            if (amplitude.Valid && (amplitude.XValue != actualAmplitude))
            {
                amplitude.Valid = false;
                amplitude.XValue = actualAmplitude;
                quantized = true;
            }

            // Both proposals must be non-null; copying them dereferences each one.
            SetMarkerXValues(newXValues, amplitude, frequency);
            return true;
        }

        /// <summary>
        /// The long step is cast to int before it reaches AdjustXValue.
        /// </summary>
        IMarkerXValue[] IMarkerTrace.IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return AdjustXValue(markerNumber, (int)incrementAmount, domain, currentXValues);
        }

        /// <summary>
        /// Negates before the cast, so a decrement of 1 becomes a delta of -1.
        /// </summary>
        IMarkerXValue[] IMarkerTrace.DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return AdjustXValue(markerNumber, (int)-decrementAmount, domain, currentXValues);
        }

        /// <summary>
        /// For MarkerY and MarkerDeltaY, formats a Y value with the mode's formatter and appends
        /// the Y units to the suffix element. All other attributes yield two empty strings.
        /// </summary>
        string[] IMarkerTrace.ToStrings(int markerNumber, double val, MarkerAttribute attribute)
        {
            string[] retVal = null;
            switch (attribute)
            {
                case MarkerAttribute.MarkerY:
                case MarkerAttribute.MarkerDeltaY:
                    {
                        // Chosen per call, so a change of data mode takes effect on the next
                        // readout.
                        FormattedDoubleNumber formatter = (densityMode ? formatterForDensityMode : formatterForLegacyMode);
                        retVal = formatter.GetNumberString(val);
                        retVal[1] = retVal[1] + AttributedEnum.ToString(((IMarkerTrace)this).YUnits);
                    }
                    break;
            }

            if (retVal == null)
            {
                retVal = new string[2];
                retVal[0] = retVal[1] = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// For MarkerX only, formats an amplitude in amplitudeUnits or a frequency in Hz. Other
        /// attributes or domains return null, unlike the double overload, which returns empty
        /// strings.
        /// </summary>
        string[] IMarkerTrace.ToStrings(int markerNumber, IMarkerXValue val, MarkerAttribute attribute)
        {
            using(ITransaction trans = ISDB.BeginImplicitTransaction())
            { 

                string[] retVal = null;
                switch (attribute)
                {
                    case MarkerAttribute.MarkerX:
                        if (val.Info.DomainID == MarkerX.Amplitude.DomainID)
                        {
                            retVal = amplitudeFormattedNumber.GetNumberString(val.XValue);
                            retVal[1] = retVal[1] + AttributedEnum.ToString(this.amplitudeUnits);
                        }
                        else if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            retVal = frequencyFormattedNumber.GetNumberString(val.XValue);
                            retVal[1] = retVal[1] + AttributedEnum.ToString(UnitsType.Hz);
                        }
                        break;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Converts only valid amplitude values from the cell's amplitude units to toUnits, via
        /// decimal. Frequencies and invalid values are returned unchanged.
        /// </summary>
        double IMarkerTrace.ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits)
        {
            double convertedValue = x.XValue;

            if (x.Valid)
            {
                if (x.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    convertedValue = (double)AmplitudeConverter.convert((decimal)x.XValue, 
                                                                this.amplitudeUnits,
                                                                toUnits);
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Inverse of ConvertXFromTrace: converts valid amplitudes from fromUnits into the cell's
        /// amplitude units.
        /// </summary>
        double IMarkerTrace.ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits)
        {
            double convertedValue = x.XValue;

            if (x.Valid)
            {
                if (x.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    convertedValue = (double)AmplitudeConverter.convert((decimal)x.XValue,
                                                                fromUnits,
                                                                this.amplitudeUnits);
                }
            }

            return convertedValue;
        }

        double IMarkerTrace.ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits)
        {
            return 0;
        }

        /// <summary>
        /// Marker subscriptions are forwarded to the base class's ValueChangedEvent2.
        /// </summary>
        event EventHandler IMarkerTrace.ValueChanged
        {
            add { ValueChangedEvent2 += value; }
            remove { ValueChangedEvent2 -= value; }
        }

        /// <summary>
        /// Raised by SetAmplitudeDisplayAttributes when the amplitude base units change.
        /// </summary>
        public event EventHandler XUnitsChanged2;

        public event EventHandler TraceEnabledChanged;
        #endregion

        #region Results Members
        /// <summary>
        /// Writes the five bounds and the mode as XML text. powerUnits and amplitudeUnits are not
        /// written.
        /// </summary>
        protected override void SaveParameters(CellArchive archive, SaveSubset saveWhat)
        {
            archive.Writer.WriteElementString(s_xStartElementName, XmlConvert.ToString(startFrequency));
            archive.Writer.WriteElementString(s_xStopElementName, XmlConvert.ToString(stopFrequency));
            archive.Writer.WriteElementString(s_topElementName, XmlConvert.ToString(topAmplitude));
            archive.Writer.WriteElementString(s_bottomElementName, XmlConvert.ToString(bottomAmplitude));
            archive.Writer.WriteElementString(s_densityModeElementName, XmlConvert.ToString(densityMode));
        }

        /// <summary>
        /// Reads child elements in any order until the derived section ends. Elements that are
        /// missing leave the current field values in place.
        /// </summary>
        protected override void RestoreParameters(CellArchive archive, SaveSubset restoreWhat)
        {
            bool newDensityMode = false;

            // Unknown element names match no branch and do not advance the reader, so the loop
            // relies on EndOfDerivedParameterRecall to handle them.
            while (!EndOfDerivedParameterRecall(archive))
            {
                if (archive.Reader.Name == s_xStartElementName)
                {
                    startFrequency = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_xStartElementName));
                }
                else if (archive.Reader.Name == s_xStopElementName)
                {
                    stopFrequency = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_xStopElementName));
                }
                else if (archive.Reader.Name == s_topElementName)
                {
                    topAmplitude = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_topElementName));
                }
                else if (archive.Reader.Name == s_bottomElementName)
                {
                    bottomAmplitude = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_bottomElementName));
                }
                else if (archive.Reader.Name == s_densityModeElementName)
                {
                    newDensityMode = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_densityModeElementName));
                }
                else if (archive.Reader.Name == s_densityFactorElementName)
                {
                    // Not used
                    XmlConvert.ToUInt32(archive.Reader.ReadElementString(s_densityFactorElementName));
                }
            }

            // Applied after the loop through SetDensityMode, so the markers' DPx density flag is
            // updated along with the field. It defaults to false when the element is missing.
            SetDensityMode(newDensityMode);
        }

        /// <summary>
        /// Element type of the stored array, switched by densityMode: float for densities and
        /// ushort for counts.
        /// </summary>
        protected override Type DataType
        {
            get
            {
                return densityMode ? floatType : ushortType;
            }
        }


        /// <summary>
        /// Derived parameters are reloaded only when the restore subset includes any persistent
        /// bit.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            if ((restoreWhat & SaveSubset.AllPersistent) != 0)
            {
                UpdateRestoreParameters(archive, restoreWhat);
            }
        }

        #endregion

        #region SACellAsParameter Members

        /// <summary>
        /// When the trace's ColorAutoscale changed, the colour range is set from the data: ColorMin
        /// becomes 0 and ColorMax becomes the largest value, as a percent of 65535 rounded up to
        /// one significant digit.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (trace != null)
            {
                // ColorAutoscale was registered as a dependency in Initialize. Other parameter
                // changes skip the rescale.
                if (ISDB.ParameterChangeReasonIncludes(trace.ColorAutoscale, ChangeReason.ValueChanged))
                {
                    using (IDisposable lck = GetLock())
                    {
                        int rows;
                        int cols;
                        GetDimensions(out rows, out cols);
                        // An empty grid or a missing array leaves the colour range unchanged.
                        int count = rows * cols;
                        if (count == 0)
                        {
                            return;
                        }

                        ushort[] srcData;
                        if (densityMode)
                        {
                            float[] val;
                            GetReadOnlyReferenceToValue(out val);
                            if (val == null)
                            {
                                return;
                            }
                            ushort[] temp = new ushort[val.Length];
                            // The float densities are mapped from the range 0..1 into a ushort
                            // copy, so the single maximum scan below serves both modes.
                            DPxBitmapProcessing.MapDensityDataToColorRange(val, 0, 1, temp, count);
                            srcData = temp;
                        }
                        else
                        {
                            GetReadOnlyReferenceToValue(out srcData);
                            if (srcData == null)
                            {
                                return;
                            }
                        }

                        // Zero values can never raise max, so skipping them does not change the
                        // result.
                        ushort max = 0;
                        for (int index = 0; index < count; index++)
                        {
                            ushort val = srcData[index];
                            if (val > 0)
                            {
                                if (max < val)
                                {
                                    max = val;
                                }
                            }
                        }

                        // Example: a max of 32768 gives 0.50001, which rounds up to 0.6, so
                        // ColorMax is 60.
                        double value = (max / 65535.0);
                        value = RoundToSingleSignificantDigit(value, true);
                        trace.ColorMax.Value = value * 100;
                        trace.ColorMin.Value = 0;
                    }
                }
            }
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// A null attributes argument leaves the frequency formatter as it is.
        /// </summary>
        internal void SetFrequencyDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                frequencyFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                frequencyFormattedNumber.RoundingMode = attributes.RoundingMode;
                frequencyFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
            }
        }

        /// <summary>
        /// Also adopts the attributes' base units for amplitude X values.
        /// </summary>
        internal void SetAmplitudeDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                amplitudeFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                amplitudeFormattedNumber.RoundingMode = attributes.RoundingMode;
                amplitudeFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;

                // XUnitsChanged2 is raised only on a real change of units and only when it has
                // subscribers.
                bool unitsChanged = (amplitudeUnits != attributes.BaseUnits);
                amplitudeUnits = attributes.BaseUnits;
                if (unitsChanged && XUnitsChanged2 != null)
                {
                    XUnitsChanged2(this, EventArgs.Empty);
                }
            }
        }

        #region Private Support Functions

        /// <summary>
        /// Stores the collaborators and fixes the two Y formatters. trace and markers may be null
        /// here, but the marker searches and histograms later dereference markers.
        /// </summary>
        private void Initialize(IDPSABitmapParameters trace, IMarkers markers)
        {
            this.trace = trace;
            this.markers = markers;
            if (trace != null)
            {
                // Registers ColorAutoscale as a dependency; Update checks it for a value change.
                MakeDependentOn(trace.ColorAutoscale);
            }

            // 13=Auto, 1=Round
            formatterForDensityMode.UnitsPrefix = MetricPrefix.Auto;
            // Three decimal digits suit density percentages.
            formatterForDensityMode.RoundingMode = RoundMode.Decimal;
            formatterForDensityMode.NumberDigits = 3;
            
            // 0=Unit, 1=Round
            formatterForLegacyMode.UnitsPrefix = MetricPrefix.None;
            // Zero digits, because count readouts are whole numbers.
            formatterForLegacyMode.RoundingMode = RoundMode.Decimal;
            formatterForLegacyMode.NumberDigits = 0;
        }

        /// <summary>
        /// This function searches the histogram for a peak density and returns the new peak density frequency.
        /// </summary>
        /// <param name="searchFrequency">The frequency that defines the histogram</param>
        /// <param name="newXValues">Return a set of x values including the new search frequency and peak amplitude</param>
        private bool FindHighestSignal(double searchFrequency, IMarkerXValue[] newXValues)
        {
            // Get a histogram
            IWaveform histogram = CreateHistogram(searchFrequency);

            // Find the peak density for the histogram
            DPxFeatureSearch feature = new DPxFeatureSearch(markers, this.densityMode);
            // The search starts at the top of the graph and moves toward smaller amplitudes, so it
            // finds the first density peak below topAmplitude at that frequency. Callers ignore
            // the returned flag.
            double searchAmplitude;
            bool found = feature.NextPeak(MarkerNextPeakMode.Smaller, histogram, topAmplitude, out searchAmplitude);
            if (found)
            {
                // Set amplitude in new search values
                foreach (IMarkerXValue xdesc in newXValues)
                {
                    if (xdesc.Info.DomainID == MarkerX.Amplitude.DomainID)
                    {
                        xdesc.XValue = searchAmplitude;
                        xdesc.Valid = true;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Builds a waveform down one column: point index equals the row, X is the row's amplitude
        /// and Y is the smoothed value. Row 0 therefore holds the top amplitude. markers must be
        /// set, because the smoothing width comes from it.
        /// </summary>
        private IWaveform CreateHistogram(double searchFrequency)
        {
            int col = this.GetColumnForFrequency(searchFrequency);
            // The smoothing setting is rounded to a whole window width. See
            // GetDPxBitmapSmoothedValue for how it becomes a neighbourhood.
            int smoothing = (int)Math.Round(markers.DPxSmoothing.Value);
            int rows;
            int cols;
            GetDimensions(out rows, out cols);

            // Filling from the last row up to row 0 writes the same points as ascending order,
            // since each point goes to its own row index.
            ExplicitXWaveform waveform = new ExplicitXWaveform(rows, false);
            waveform.SetYUnits(this.ReadoutUnits);
            for (int row = rows - 1; row >= 0; row--)
            {
                float amp = (float)this.GetQuantizedAmplitudeForRow(row);
                float sample = GetDPxBitmapSmoothedValue(row, col, smoothing);
                waveform.SetPoint(row, new WaveformPoint(amp, sample, sample));
            }
            return waveform;
        }

        /// <summary>
        /// For each column, scans from the top row down and takes the amplitude of the first cell
        /// above the threshold. Columns with no such cell get bottomAmplitude. The result is a
        /// waveform of frequency against the highest signal level.
        /// </summary>
        private IWaveform CreateMaxWaveform()
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);

            ExplicitXWaveform waveform = new ExplicitXWaveform(cols, false);
            waveform.SetYUnits(this.amplitudeUnits);

            // The threshold is a percent. Density data is a fraction from 0 to 1, so it is divided
            // by 100 there; counts are compared to the raw setting.
            double thresh = markers.DPxThreshold.Value;
            if (densityMode) thresh /= 100;
            for (int col = 0; col < cols; col++)
            {
                double freq = this.GetQuantizedFrequencyForColumn(col);
                float amp = (float)bottomAmplitude;
                for (int row = 0; row < rows; row++)
                {
                    // Reading the element raw, without smoothing, keeps the scan to one cell per
                    // row.
                    double sample = ((densityMode == true) ? GetFloatElement(row, col) : GetUShortElement(row, col));
                    if (sample > thresh)
                    {
                        amp = (float)GetQuantizedAmplitudeForRow(row);
                        break;
                    }
                }
                waveform.SetPoint(col, new WaveformPoint(freq, amp, amp));
            }
            return waveform;
        }

        /// <summary>
        /// Finds the frequency and amplitude entries by domain, and the last match wins. A domain
        /// that is absent comes back as null.
        /// </summary>
        private void GetMarkerXValues(IMarkerXValue[] xValues, out IMarkerXValue markerAmplitude, out IMarkerXValue markerFrequency)
        {
            markerAmplitude = null;
            markerFrequency = null;
            foreach (IMarkerXValue xval in xValues)
            {
                if (xval.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    markerFrequency = xval;
                }
                else if (xval.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    markerAmplitude = xval;
                }
            }
        }

        /// <summary>
        /// Copies the values and validity of the two sources into the matching entries of xValues;
        /// both sources must be non-null.
        /// </summary>
        private void SetMarkerXValues(IMarkerXValue[] xValues, IMarkerXValue markerAmplitude, IMarkerXValue markerFrequency)
        {
            this.SetMarkerXValues(xValues,
                                  markerAmplitude.XValue,
                                  markerAmplitude.Valid,
                                  markerFrequency.XValue,
                                  markerFrequency.Valid);
        }

        /// <summary>
        /// Entries of any other domain are left untouched.
        /// </summary>
        private void SetMarkerXValues(IMarkerXValue[] xValues, double amplitude, bool amplitudeValid, double frequency, bool frequencyValid)
        {
            foreach (IMarkerXValue xVal in xValues)
            {
                if (xVal.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    xVal.XValue = frequency;
                    xVal.Valid = frequencyValid;
                }
                else if (xVal.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    xVal.XValue = amplitude;
                    xVal.Valid = amplitudeValid;
                }
            }
        }

        /// <summary>
        /// Moves only the entries in the given domain by delta grid steps and returns those new
        /// values, clamped to the grid. When no entry matches, the input array is returned as it
        /// is.
        /// </summary>
        private IMarkerXValue[] AdjustXValue(int markerNumber, int delta, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            List<IMarkerXValue> resultList = new List<IMarkerXValue>();

            // Adjust values
            for (int xIndex = 0; xIndex < currentXValues.Length; xIndex++)
            {
                IMarkerXValue xVal = currentXValues[xIndex];
                if (xVal.Info.DomainID == domain.DomainID)
                {
                    if (xVal.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        // A positive delta moves to a higher column, which means a higher
                        // frequency.
                        int col = this.GetColumnForFrequency(xVal.XValue) + delta;
                        double frequency = this.GetQuantizedFrequencyForColumn(col);
                        resultList.Add(new MarkerXValue(xVal.Info, frequency));
                    }
                    else if (xVal.Info.DomainID == MarkerX.Amplitude.DomainID)
                    {
                        // Rows count down from the top, so the delta is subtracted: a positive
                        // delta raises the amplitude. The new entries carry no explicit Valid
                        // setting.
                        int row = this.GetRowForAmplitude(xVal.XValue) - delta;
                        double amplitude = this.GetQuantizedAmplitudeForRow(row);
                        resultList.Add(new MarkerXValue(xVal.Info, amplitude));
                    }
                }
            }

            // Present adjusted values
            if (resultList.Count > 0)
            {
                return resultList.ToArray();
            }

            return currentXValues;
        }

        /// <summary>
        /// Nearest column for a frequency, unclamped, so values outside start..stop give negative
        /// or too-large indices. Example: 801 columns over 1.0 to 1.1 GHz put 1.05 GHz at column
        /// round(800 * 0.5) = 400.
        /// </summary>
        private int GetColumnForFrequency(double frequency)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            return (int)Math.Round(((cols - 1) * (frequency - startFrequency)) / (stopFrequency - startFrequency));
        }

        private int GetRowForAmplitude(double amplitude)
        {
            // Note: this might be a bottom-up bitmap
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            // Example: 201 rows, top 0 and bottom -100 put -25 at round(200 * (1 - 0.75)) = 50.
            // Higher amplitudes give smaller rows, and the result is not clamped.
            return (int)Math.Round((rows - 1) * (1 - ((amplitude - bottomAmplitude) / (topAmplitude - bottomAmplitude))));
        }

        /// <summary>
        /// Clamps the column to 0..cols-1 before converting, so any input returns a frequency
        /// within the span.
        /// </summary>
        private double GetQuantizedFrequencyForColumn(int col)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            if (col < 0) col = 0;
            if (col >= cols) col = cols - 1;
            return GetFrequencyForColumn(col);
        }

        /// <summary>
        /// Clamps the row to 0..rows-1 before converting, so any input returns an amplitude between
        /// the bottom and top.
        /// </summary>
        private double GetQuantizedAmplitudeForRow(int row)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            if (row < 0) row = 0;
            if (row >= rows) row = rows - 1;
            return GetAmplitudeForRow(row);
        }

        /// <summary>
        /// Inverse of GetColumnForFrequency without rounding or clamping: column 0 is
        /// startFrequency and column cols-1 is stopFrequency. A single-column grid divides by zero.
        /// </summary>
        private double GetFrequencyForColumn(int col)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            return startFrequency + ((col * (stopFrequency - startFrequency)) / ((cols - 1) * 1.0));
        }

        private double GetAmplitudeForRow(int row)
        {
            // Note: this might be a bottom-up bitmap
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            // Row 0 gives topAmplitude and row rows-1 gives bottomAmplitude. Example: with 201
            // rows, top 0 and bottom -100, row 50 gives -25.
            return bottomAmplitude + ((topAmplitude - bottomAmplitude) * (1 - (row * 1.0 / (rows - 1))));

        }

        /// <summary>
        /// Scales densities to percent for marker readouts; counts pass through as they are.
        /// </summary>
        private float GetDPxBitmapReadoutValue(int row, int col, int smoothing)
        {
            float value = GetDPxBitmapSmoothedValue(row, col, smoothing);
            if (densityMode)
            {
                value *= 100;   // 0 - 1  =>  0 - 100% density
            }
            return value;
        }

        /// <summary>
        /// Averages the valid cells of a square window centred on (row, col). Cells off the grid
        /// are left out of both the sum and the count.
        /// </summary>
        private float GetDPxBitmapSmoothedValue(int row, int col, int smoothing)
        {
            // Smoothing of 1 or 2 gives a delta of 0, which is the single cell; 3 gives a 3x3
            // window; 5 gives 5x5. If no cell of the window is on the grid, count stays 0 and the
            // double division yields NaN.
            int delta = (smoothing - 1) / 2;
            double sum = 0;
            int count = 0;
            int rowStop = row + delta;
            int colStop = col + delta;
            for (int rowIndex = row - delta; rowIndex <= rowStop; rowIndex++)
            {
                for (int colIndex = col - delta; colIndex <= colStop; colIndex++)
                {
                    if (ValidAddress(rowIndex, colIndex))
                    {
                        sum += ((densityMode == false) ? GetUShortElement(rowIndex, colIndex) : GetFloatElement(rowIndex, colIndex));
                        count++;
                    }
                }
            }
            return (float)(sum / count);
        }

        /// <summary>
        /// Keeps the markers' DPx density flag in step with the cell's mode when markers exist.
        /// </summary>
        private void SetDensityMode(bool enabled)
        {
            densityMode = enabled;
            if (markers != null)
                markers.DPxDensityMode.Value = densityMode;
        }

        /// <summary>
        /// Records the bounds of an incoming bitmap; amplitudeUnits is only read, never changed,
        /// here.
        /// </summary>
        private void SetBitmapDetails(double start, double stop, double top, double dbPerDiv, AnalysisPowerUnits units)
        {
            this.powerUnits = units;
            bool isLogaramithic = UnitsTypeHelper.IsLogaramithic(amplitudeUnits);
            this.startFrequency = start;
            this.stopFrequency = stop;
            this.topAmplitude = top;
            // The graph spans ten divisions below the top. For example, top 0 at 10 dB per
            // division puts the bottom at -100.
            this.bottomAmplitude = top - (dbPerDiv * 10);
        }

        /// <summary>
        /// Round to a single significant fig.
        /// </summary>
        double RoundToSingleSignificantDigit(double x, bool roundup)
        {
            // let ceiling = 10 ^ ceiling (-1 * log10(x))
            int exp = (int)Math.Ceiling(Math.Log10(x) * -1);
            // The exponent moves the first significant digit just left of the decimal point.
            // Example: 0.0234 gives exp = ceil(1.63) = 2, scaled 2.34, rounded up to 3, and
            // returned as 0.03.
            double ceiling = Math.Pow(10, exp);
            double newX = x * ceiling;
            if (roundup)
            {
                newX = Math.Ceiling(newX);
            }
            else
            {
                newX = Math.Floor(newX);
            }
            // return newX / ceiling
            return newX / ceiling;
        }
        #endregion
        #endregion

        /// <summary>
        /// Clamps index into the inclusive range min..max.
        /// </summary>
        private int LimitIndex(int index, int min, int max)
        {
            if (index < min) index = min;
            if (index > max) index = max;
            return index;
        }

        /// <summary>
        /// Density values read out as percent; counts have no unit.
        /// </summary>
        private UnitsType ReadoutUnits
        {
            get
            {
                return densityMode ? UnitsType.Percent : UnitsType.None;
            }
        }

        #region DPxFeatureSearch Helper Class
        /// <summary>
        /// Feature search over DPx histograms that looks only for positive peaks and takes its
        /// threshold and excursion from the DPx marker settings.
        /// </summary>
        private class DPxFeatureSearch : BasicFeatureSearch
        {
            IMarkers markers;
            bool densityMode;

            public DPxFeatureSearch(IMarkers markers, bool densityMode) : base(markers)
            {
                this.markers = markers;
                this.densityMode = densityMode;
            }

            /// <summary>
            /// Only positive peaks are searched.
            /// </summary>
            protected override bool FindNegativePeaks
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// The marker setting is a percent. Density histograms hold fractions from 0 to 1, so
            /// it is divided by 100 there; count histograms use it as it is.
            /// </summary>
            protected override double Threshold
            {
                get
                {
                    double val = markers.DPxThreshold.Value;
                    if (densityMode)
                    {
                        val /= 100.0;
                    }
                    return val;
                }
            }

            /// <summary>
            /// Scaled the same way as Threshold, so that the minimum rise of a peak matches the
            /// data's scale.
            /// </summary>
            protected override double Excursion
            {
                get
                {
                    double val = markers.DPxExcursion.Value;
                    if (densityMode)
                    {
                        val /= 100.0;
                    }
                    return val;
                }
            }
        }
        #endregion

        /// <summary>
        /// Exposes the base cell name to markers.
        /// </summary>
        string IMarkerTrace.Name
        {
            get { return base.Name; }
        }
    }
}
