namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.Globalization;
    using System.Xml;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// One spectrogram line: a spectrum of <see cref="Length"/> points over XStart..XStart+XRange,
    /// the time it covers (Timestamp, TimeLength) and the record sets it came from.
    /// </summary>
    public class SpectrogramLine
    {
        /// <summary>Points in every line.</summary>
        public const int Length = 801;

        /// <summary>Two times closer than this (seconds) are taken as the same line time.</summary>
        public static readonly decimal MinimumTimeDifference = 1e-12m;

        private float[] m_spectrum = new float[Length];
        private UnitsType m_units = UnitsType.dBm;

        public bool Valid { get; set; }
        public TimeStamp Timestamp { get; set; }
        public double TimeLength { get; set; }
        public int RecordSetId { get; set; }
        public int FirstRecordSetId { get; set; }
        public int LastRecordSetId { get; set; }
        public bool FirstInRecord { get; set; }
        public bool MultipleRecords { get; set; }
        public double ResolutionBandwidth { get; set; }
        public double XStart { get; set; }
        public double XRange { get; set; }

        /// <summary>
        /// Gets the middle of the time the line covers.
        /// </summary>
        public TimeStamp MidLineTimestamp
        {
            get { return TimeStamp.Add(Timestamp, (decimal)(TimeLength / 2)); }
        }

        /// <summary>
        /// Gets or sets the units of the stored values; setting converts them.
        /// </summary>
        public UnitsType Units
        {
            get { return m_units; }
            set
            {
                if (value != m_units)
                {
                    for (int i = 0; i < Length; i++)
                    {
                        m_spectrum[i] = (float)AmplitudeConverter.convert(m_spectrum[i], m_units, value);
                    }
                    m_units = value;
                }
            }
        }

        /// <summary>Gets the number of points of the line.</summary>
        public int Count
        {
            get { return Length; }
        }

        public float this[int index]
        {
            get { return m_spectrum[index]; }
        }

        public void SetPoint(int index, float value)
        {
            m_spectrum[index] = value;
        }

        /// <summary>
        /// Gets the frequency of a point.
        /// </summary>
        public double XValue(int pointIndex)
        {
            return XStart + pointIndex * XRange / (Length - 1);
        }

        /// <summary>
        /// Gets the point nearest a frequency, or -1 when it lies outside the line.
        /// </summary>
        public int PointIndex(double x)
        {
            if (XRange <= 0 || x < XStart || x > XStart + XRange)
            {
                return -1;
            }
            return (int)Math.Round((x - XStart) * (Length - 1) / XRange);
        }

        /// <summary>
        /// Gets the frequency of the point nearest x; returns false when x lies outside the line.
        /// </summary>
        public bool GetNearestXValue(double x, out double nearest)
        {
            int index = PointIndex(x);
            nearest = index < 0 ? x : XValue(index);
            return index >= 0;
        }

        /// <summary>
        /// Moves a frequency by a number of points, staying on the line.
        /// </summary>
        public double IncrementXValue(double x, double points)
        {
            int index = PointIndex(x);
            index = index < 0 ? (x < XStart ? 0 : Length - 1) : index;
            return XValue(Math.Max(0, Math.Min(Length - 1, (int)Math.Round(index + points))));
        }

        /// <summary>
        /// Copies the line into a waveform over its frequency range.
        /// </summary>
        public void GetWaveform(ImplicitXWaveform waveform)
        {
            waveform.SetYUnits(m_units);
            waveform.SetCount(Length);
            waveform.SetXScaling(XStart, XStart + XRange);
            for (int i = 0; i < Length; i++)
            {
                WaveformPoint p = waveform[i];
                p.yMaximum = p.yMinimum = m_spectrum[i];
                waveform.SetPoint(i, p);
            }
        }

        /// <summary>
        /// Copies everything but the spectrum from another line.
        /// </summary>
        /// <summary>
        /// Copies everything but the spectrum from another line, then the spectrum given (if any).
        /// </summary>
        public void SetValues(SpectrogramLine line, FloatArray spectrum)
        {
            SetValues(line);
            if (spectrum != null)
            {
                SetSpectrum(spectrum);
            }
        }

        public void SetValues(SpectrogramLine line)
        {
            float[] spectrum = (float[])m_spectrum.Clone();
            UnitsType units = m_units;
            CopyFrom(line, line.m_units);
            m_spectrum = spectrum;
            m_units = units;
        }

        public void SetTimestamp(TimeStamp timestamp, decimal offset)
        {
            Timestamp = new TimeStamp(timestamp, offset);
        }

        public void SetSpectrum(FloatArray spectrum)
        {
            int n = Math.Min(Length, spectrum.Count);
            for (int i = 0; i < n; i++)
            {
                m_spectrum[i] = spectrum[i];
            }
        }

        public void GetSpectrum(FloatArray spectrum, UnitsType units)
        {
            spectrum.Count = Length;
            for (int i = 0; i < Length; i++)
            {
                spectrum[i] = units == m_units ? m_spectrum[i] : (float)AmplitudeConverter.convert(m_spectrum[i], m_units, units);
            }
        }

        public void CopyFrom(SpectrogramLine line)
        {
            CopyFrom(line, line.m_units);
        }

        public void CopyFrom(SpectrogramLine line, UnitsType units)
        {
            Array.Copy(line.m_spectrum, m_spectrum, Length);
            m_units = line.m_units;
            Valid = line.Valid;
            Timestamp = line.Timestamp;
            TimeLength = line.TimeLength;
            RecordSetId = line.RecordSetId;
            FirstRecordSetId = line.FirstRecordSetId;
            LastRecordSetId = line.LastRecordSetId;
            FirstInRecord = line.FirstInRecord;
            MultipleRecords = line.MultipleRecords;
            ResolutionBandwidth = line.ResolutionBandwidth;
            XStart = line.XStart;
            XRange = line.XRange;
            Units = units;
        }

        public SpectrogramLine Clone()
        {
            SpectrogramLine line = new SpectrogramLine();
            line.CopyFrom(this);
            return line;
        }

        public bool ContainsTime(TimeStamp time)
        {
            bool precedes = false;
            return ContainsTime(time, ref precedes);
        }

        /// <summary>
        /// Tells whether the line covers the time; precedes is set when the line starts before it.
        /// </summary>
        public bool ContainsTime(TimeStamp time, ref bool precedes)
        {
            decimal fromStart = TimeStamp.Difference(time, Timestamp);
            precedes = fromStart >= 0;
            return fromStart >= 0 && fromStart < (decimal)TimeLength + MinimumTimeDifference;
        }

        /// <summary>
        /// Keeps, point by point, the larger of this line and the other (converted to this line's units).
        /// </summary>
        public void MaxHoldCombine(SpectrogramLine line)
        {
            for (int i = 0; i < Length; i++)
            {
                m_spectrum[i] = Math.Max(m_spectrum[i], line.ValueIn(i, m_units));
            }
        }

        public void MinHoldCombine(SpectrogramLine line)
        {
            for (int i = 0; i < Length; i++)
            {
                m_spectrum[i] = Math.Min(m_spectrum[i], line.ValueIn(i, m_units));
            }
        }

        /// <summary>
        /// Folds the other line into a running power average of count lines already held.
        /// </summary>
        public void AverageCombine(SpectrogramLine line, int count)
        {
            for (int i = 0; i < Length; i++)
            {
                double mine = AmplitudeConverter.convert(m_spectrum[i], m_units, UnitsType.W);
                double other = AmplitudeConverter.convert(line.m_spectrum[i], line.m_units, UnitsType.W);
                m_spectrum[i] = (float)AmplitudeConverter.convert((mine * count + other) / (count + 1), UnitsType.W, m_units);
            }
        }

        private float ValueIn(int index, UnitsType units)
        {
            return units == m_units ? m_spectrum[index] : (float)AmplitudeConverter.convert(m_spectrum[index], m_units, units);
        }

        public void Save(XmlWriter writer)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            writer.WriteElementString("Valid", XmlConvert.ToString(Valid));
            writer.WriteElementString("Time", XmlConvert.ToString(Timestamp.Time, XmlDateTimeSerializationMode.RoundtripKind));
            writer.WriteElementString("Offset", XmlConvert.ToString(Timestamp.Seconds - new TimeStamp(Timestamp.Time, 0).Seconds));
            writer.WriteElementString("TimeLength", XmlConvert.ToString(TimeLength));
            writer.WriteElementString("RecordSetId", XmlConvert.ToString(RecordSetId));
            writer.WriteElementString("FirstRecordSetId", XmlConvert.ToString(FirstRecordSetId));
            writer.WriteElementString("LastRecordSetId", XmlConvert.ToString(LastRecordSetId));
            writer.WriteElementString("FirstInRecord", XmlConvert.ToString(FirstInRecord));
            writer.WriteElementString("MultipleRecords", XmlConvert.ToString(MultipleRecords));
            writer.WriteElementString("RBW", XmlConvert.ToString(ResolutionBandwidth));
            writer.WriteElementString("XStart", XmlConvert.ToString(XStart));
            writer.WriteElementString("XRange", XmlConvert.ToString(XRange));
            writer.WriteElementString("Units", m_units.ToString());
            string[] values = new string[Length];
            for (int i = 0; i < Length; i++)
            {
                values[i] = m_spectrum[i].ToString("R", c);
            }
            writer.WriteElementString("Spectrum", string.Join(" ", values));
        }

        public void Restore(XmlReader reader)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            Valid = XmlConvert.ToBoolean(reader.ReadElementString("Valid"));
            DateTime time = XmlConvert.ToDateTime(reader.ReadElementString("Time"), XmlDateTimeSerializationMode.RoundtripKind);
            Timestamp = new TimeStamp(time, XmlConvert.ToDecimal(reader.ReadElementString("Offset")));
            TimeLength = XmlConvert.ToDouble(reader.ReadElementString("TimeLength"));
            RecordSetId = XmlConvert.ToInt32(reader.ReadElementString("RecordSetId"));
            FirstRecordSetId = XmlConvert.ToInt32(reader.ReadElementString("FirstRecordSetId"));
            LastRecordSetId = XmlConvert.ToInt32(reader.ReadElementString("LastRecordSetId"));
            FirstInRecord = XmlConvert.ToBoolean(reader.ReadElementString("FirstInRecord"));
            MultipleRecords = XmlConvert.ToBoolean(reader.ReadElementString("MultipleRecords"));
            ResolutionBandwidth = XmlConvert.ToDouble(reader.ReadElementString("RBW"));
            XStart = XmlConvert.ToDouble(reader.ReadElementString("XStart"));
            XRange = XmlConvert.ToDouble(reader.ReadElementString("XRange"));
            m_units = (UnitsType)Enum.Parse(typeof(UnitsType), reader.ReadElementString("Units"));
            string[] values = reader.ReadElementString("Spectrum").Split(' ');
            for (int i = 0; i < Length && i < values.Length; i++)
            {
                m_spectrum[i] = float.Parse(values[i], c);
            }
        }
    }
}
