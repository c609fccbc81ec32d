/*
 * Stores each measurement's data as a named Measurement element under a Measurements root in the
 * shared buffer. Saving merges data. The old buffer is copied, the buffer is emptied, and a new
 * root is written. In that root, each stored element matching a given measurement's identifier is
 * replaced by fresh output, stored elements matching none are copied unchanged, and measurements
 * with no stored element are appended. Restoring walks the stored elements, restores the matching
 * measurements and defaults the rest; an empty buffer defaults all of them. The single-instance
 * methods pass a one-element array, so data stored for other measurements is kept.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class MeasurementsPluginTempArchive : ComponentPluginTempArchive
    {
        private const string s_rootElement = "Measurements";
        private const string s_measurementElement = "Measurement";
        private const string s_measurementElementNameAttribute = "name";

        public static string MeasurementsElementName
        {
            get { return s_rootElement; }
        }

        public override string ComponentsElement
        {
            get { return s_rootElement; }
        }

        public override string ComponentElement
        {
            get { return s_measurementElement; }
        }

        public override string ComponentElementNameAttribute
        {
            get { return s_measurementElementNameAttribute; }
        }

        public void SaveMeasurements(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            // The copy must be taken before GetMainStream(false) empties the buffer, because the
            // old content is read while the new content is written.
            Stream streamCopy = GetMainStreamCopy();
            Stream stream = GetMainStream(false);
            m_writer = GetWriter(stream);
            // The finally block ends the root, flushes and clears m_writer even if saving a
            // measurement throws.
            WriteStartRootElement();
            try
            {
                if (streamCopy == null)
                {
                    SaveMeasurementsWithoutInputStream(measurements, saveWhat);
                }
                else
                {
                    XmlTextReader reader = new XmlTextReader(streamCopy);
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    m_reader = reader;
                    // Positions the reader on the root start tag, whose depth becomes
                    // m_readerRootDepth.
                    m_reader.MoveToContent();

                    SaveMeasurementsUsingInputStream(measurements, saveWhat);
                }
            }
            finally
            {
                WriteEndRootElement();
                m_writer.Flush();
                Close(stream);
                Close(streamCopy);
                m_writer = null;
            }
        }

        public void SaveMeasurementInstance(IMeasurementInternal measurement, SaveSubset saveWhat)
        {
            IMeasurementInternal[] measurements = new IMeasurementInternal[1];
            measurements[0] = measurement;
            SaveMeasurements(measurements, saveWhat);
        }

        public void RestoreMeasurements(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            Stream stream = GetMainStream(true);
            // Nothing stored, either never saved or cleared by DefaultMeasurements or a null
            // Restore, so every measurement gets defaults.
            if (stream.Length == 0)
            {
                RestoreMeasurementsWithoutInputStream(measurements, restoreWhat);
            }
            else
            {
                XmlTextReader reader = new XmlTextReader(stream);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                m_reader = reader;

                RestoreMeasurementsUsingInputStream(measurements, restoreWhat);
            }
            Close(stream);
        }

        public void RestoreMeasurementInstance(IMeasurementInternal measurement, SaveSubset restoreWhat)
        {
            IMeasurementInternal[] measurements = new IMeasurementInternal[1];
            measurements[0] = measurement;
            RestoreMeasurements(measurements, restoreWhat);
        }

        public void DefaultMeasurements(IMeasurementInternal[] measurements, SaveSubset defaultWhat)
        {
            // Empties the buffer so later restores find no data, then defaults each measurement.
            Close(GetMainStream(false));
            RestoreMeasurementsWithoutInputStream(measurements, defaultWhat);
        }

        private void SaveMeasurementsUsingInputStream(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            string measurementName;
            ArrayList measurementsToBeSaved = new ArrayList(measurements);
            m_readerRootDepth = m_reader.Depth;
            while (ReadStartComponent(out measurementName))
            {
                // Matches by identifier; the first measurement in the array with that identifier
                // wins.
                IMeasurementInternal measurement = GetMeasurementSameType(measurements, measurementName);
                if (measurement != null && !measurementsToBeSaved.Contains(measurement))
                {
                    // A further stored element of a type already written is dropped.
                    m_reader.Skip();
                }
                else if (measurement != null)
                {
                    // Steps past the stored start tag; SaveMeasurement then writes the
                    // measurement's current state in its place, and the stored children are not
                    // copied here.
                    m_reader.Read();
                    m_reader.MoveToContent();
                    measurementsToBeSaved.Remove(measurement);
                    SaveMeasurement(measurement, saveWhat);
                }
                else
                {
                    // WriteNode copies the whole element with its children and leaves the reader
                    // after it, so data for measurements absent from the array survives the save.
                    m_writer.WriteNode(m_reader, false);
                }
            }
            // Measurements that had no stored element are appended after the stored ones, in array
            // order.
            foreach (IMeasurementInternal measurement in measurementsToBeSaved)
            {
                SaveMeasurement(measurement, saveWhat);
            }
        }

        private void SaveMeasurementsWithoutInputStream(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            foreach (IMeasurementInternal measurement in measurements)
            {
                SaveMeasurement(measurement, saveWhat);
            }
        }

        private void SaveMeasurement(IMeasurementInternal measurement, SaveSubset saveWhat)
        {
            WriteStartComponent(measurement.Type.MeasurementIdentifier);
            // The try/finally closes the element and runs the depth check even if the
            // measurement's Save throws.
            try
            {
                measurement.Save(m_writer, saveWhat);
            }
            finally
            {
                WriteEndComponent();
            }
        }

        /// <summary>
        /// Linear search by identifier; returns null when nothing matches.
        /// </summary>
        private IMeasurementInternal GetMeasurementSameType(IMeasurementInternal[] measurements, string name)
        {
            IMeasurementInternal measurement = null;
            foreach (IMeasurementInternal each in measurements)
            {
                if (each.Type.MeasurementIdentifier == name)
                {
                    measurement = each;
                    break;
                }
            }
            return measurement;
        }

        private void RestoreMeasurementsUsingInputStream(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            string measurementName;
            ArrayList measurementsToBeRestored = new ArrayList(measurements);
            // The reader has not been advanced yet, so this is the depth before the first read,
            // which equals the root element's depth of 0.
            m_readerRootDepth = m_reader.Depth;
            while (ReadStartComponent(out measurementName))
            {
                // Moves into the stored element's content, so Restore starts at its first child
                // node.
                m_reader.Read();
                m_reader.MoveToContent();
                IMeasurementInternal measurement = GetMeasurementSameType(measurements, measurementName);
                if (measurement != null)
                {
                    measurementsToBeRestored.Remove(measurement);
                    RestoreMeasurement(measurement, restoreWhat);
                }
            }
            // Measurements with no stored element are set to defaults instead.
            foreach (IMeasurementInternal measurement in measurementsToBeRestored)
            {
                DefaultMeasurement(measurement, restoreWhat);
            }
        }

        private void RestoreMeasurementsWithoutInputStream(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            foreach (IMeasurementInternal measurement in measurements)
            {
                DefaultMeasurement(measurement, restoreWhat);
            }
        }

        private void RestoreMeasurement(IMeasurementInternal measurement, SaveSubset restoreWhat)
        {
            if (measurement != null)
            {
                // AllPersistent is always added, so persistent data is restored whatever subset
                // the caller asks for.
                measurement.Restore(m_reader, restoreWhat | SaveSubset.AllPersistent);
            }
        }

        private void DefaultMeasurement(IMeasurementInternal measurement, SaveSubset defaultWhat)
        {
            if (measurement != null)
            {
                measurement.Default(defaultWhat);
            }
        }
    }
}
