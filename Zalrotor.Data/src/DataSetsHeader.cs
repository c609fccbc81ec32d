using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Zalrotor.Data {
  /// <summary>
  /// The class used to store the header for the data sets file stored by RSA
  /// </summary>
  public class DataSetsHeader  {
    private static string s_dataSetsElementName = "DataSets";
    private static string s_versionAttributeName = "version";

    private static string s_xsiNamespaceAttributeName = "xmlns:xsi";
    private static string s_xsiNamespaceAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";
    private static string s_xmlnsAttributeName = "xmlns";
    private static string s_xmlns = "http://www.instrument.example";
    private static string s_schemaLocationAttributeName = "xsi:schemaLocation";

    private static string s_unitsAttributeName = "units";

    private static string s_dataDescriptionElementName = "DataDescription";
    private static string s_samplingFrequencyElementName = "SamplingFrequency";
    private static string s_numberSamplesElementName = "NumberSamples";
    private static string s_samplesTypeElementName = "SamplesType";
    private static string s_numberFormatElementName = "NumberFormat";
    private static string s_endianElementName = "Endian";
    private static string s_scalingElementName = "Scaling";
    private static string s_timestampElementName = "DateTime";

    private static string s_dataSetElementName = "DataSet";
    private static string s_triggerPositionElementName = "TriggerPosition";
    private static string s_timeStampOffsetElementName = "TimestampOffset";
    private static string s_fastFrameIdElementName = "FastFrameID";
    private static string s_fastFrameDataSetIdElementName = "IDInFastFrame";
    private static string s_numDataSetsInFastFrameElementName = "TotalInFastFrame";

    private static string s_errorsElementName = "Errors";
    private static string s_errorElementName = "Error";
    private static string s_errorIdElementName = "ID";
    private static string s_errorMessageElementName = "Message";

    private static string s_productSpecificElementName = "ProductSpecific";
    private static string s_productSpecificAttributeName = "name";

    /// <summary>
    /// -1 means the frequency was never set; CheckValidSetup rejects any value of 0 or below.
    /// </summary>
    private double m_samplingFrequency = -1;
    private int m_numSamples = -1;
    private DataSamplesType m_samplesType = 0;
    private DataNumberFormat m_numberFormat = 0;
    private DataNumberEndian m_endian = DataNumberEndian.Little;
    private double m_scaling = 1;
    /// <summary>
    /// This defaults to the moment of construction, not to the time of the write.
    /// </summary>
    private DateTime m_timestamp = DateTime.Now;

    private ArrayList m_dataSets = null;

    private ListDictionary m_productSpecific = null;

    private string m_productId = string.Empty;
    private string m_version = string.Empty;


    /// <summary>
    /// Creates a new instance of <see cref="DataSetsHeader" />.
    /// </summary>
    public DataSetsHeader() {
    }

    #region Properties

    /// <summary>
    /// Gets/sets the version of the schema for the data sets file.
    /// </summary>
    public string Version {
      get { return m_version; }
      set { m_version = value; }
    }

    /// <summary>
    /// Gets/sets the sampling frequency.
    /// </summary>
    /// <remarks>This attribute is required and not undefined must be set.</remarks>
    public double SamplingFrequency {
      get { return m_samplingFrequency; }
      set { m_samplingFrequency = value; }
    }

    /// <summary>
    /// Gets/sets the number of samples for each <see cref="DataSetHeader" />.
    /// </summary>
    public int NumberSamples {
      get { return m_numSamples; }
      set { m_numSamples = value; }
    }

    /// <summary>
    /// Gets/sets the sample type.
    /// </summary>
    /// <remarks>This attribute is required and not undefined must be set.</remarks>
    public DataSamplesType SampleType {
      get { return m_samplesType; }
      set { m_samplesType = value; }
    }

    /// <summary>
    /// Gets/sets the number format.
    /// </summary>
    /// <remarks>This attribute is required and not undefined must be set.</remarks>
    public DataNumberFormat NumberFormat {
      get { return m_numberFormat; }
      set { m_numberFormat = value; }
    }

    /// <summary>
    /// Gets/sets the endianess of the file.
    /// </summary>
    public DataNumberEndian Endian {
      get { return m_endian; }
      set { m_endian = value; }
    }

    /// <summary>
    /// Gets/sets the data scaling.
    /// </summary>
    public double Scaling {
      get { return m_scaling; }
      set { m_scaling = value; }
    }

    /// <summary>
    /// Gets/sets timestamp describing when the file was created.
    /// </summary>
    public DateTime Timestamp {
      get { return m_timestamp; }
      set { m_timestamp = value; }
    }

    /// <summary>
    /// Gets the <see cref="DataSetHeader" />s in the file.
    /// </summary>
    public DataSetHeader[] DataSets {
      // This returns a copy, so changing the array does not add or remove data sets; use
      // AddDataSet. An empty array is returned when there are none, never null.
      get {
        int count = 0;
        if (m_dataSets != null) {
          count = m_dataSets.Count;
        }
        DataSetHeader[] sets = new DataSetHeader[count];
        if (count > 0) {
          m_dataSets.CopyTo(sets);
        }
        return sets;
      }
    }

    /// <summary>
    /// Gets/sets the product specific identifier.
    /// </summary>
    public string ProductSpecificIdentifer {
      get { return m_productId; }
      set { m_productId = value; }
    }


    /// <summary>
    /// Gets the product specific elements are name/value pairs.
    /// </summary>
    /// <remarks>This allows for product specific data to be read and write from and
    /// to the Data Sets file.</remarks>
    public StringTuple[] ProductSpecificElements {
      get {
        int count = 0;
        if (m_productSpecific != null) {
          count = m_productSpecific.Count;
        }
        StringTuple[] sets = new StringTuple[count];
        if (count > 0) {
          int idx = 0;
          foreach (DictionaryEntry de in m_productSpecific) {
            // The entries come back in insertion order, which is also the order they are written.
            sets[idx] = de.Value as StringTuple;
            idx++;
          }
        }
        return sets;
      }
    }

    /// <summary>
    /// This returns null here; derived headers override it to supply their own element names.
    /// </summary>
    public virtual string[] CSVProductSpecificHeaderElements { get { return null; } }
    #endregion

    #region Product Specific Element Access methods for reading
    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out bool elementValue, out Units units) {
      bool retValue = false;
      elementValue = false;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          // Each typed getter returns false both when the name is missing and when the text fails
          // to convert, and in both cases elementValue keeps its default. Units is set whenever
          // the name is found.
          elementValue = XmlConvert.ToBoolean(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out byte elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToByte(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out char elementValue, out Units units) {
      bool retValue = false;
      elementValue = ' ';
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToChar(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out DateTime elementValue, out Units units) {
      bool retValue = false;
      // On failure the default is the current time, not a fixed value, so check the return value
      // before using elementValue.
      elementValue = DateTime.Now;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToDateTime(elementVal, XmlDateTimeSerializationMode.Local);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out decimal elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToDecimal(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out double elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToDouble(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out short elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToInt16(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out int elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToInt32(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out long elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToInt64(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out float elementValue, out Units units) {
      bool retValue = false;
      elementValue = 0;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToSingle(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out TimeSpan elementValue, out Units units) {
      bool retValue = false;
      elementValue = TimeSpan.Zero;
      string elementVal = InternalGetProductSpecificElement(elementName, out units);
      if (elementVal != null) {
        try {
          elementValue = XmlConvert.ToTimeSpan(elementVal);
          retValue = true;
        }
        catch { }
      }
      return retValue;
    }

    /// <summary>
    /// Determines if the product specific element is in this <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">The name of the element requested.</param>
    /// <param name="elementValue">the value of the element.</param>
    /// <param name="units">the units for the value returned.</param>
    /// <returns><c>true</c> if the element is in the header.</returns>
    public bool GetProductSpecificElement(string elementName, out string elementValue, out Units units) {
      bool retValue = false;
      elementValue = InternalGetProductSpecificElement(elementName, out units);
      if (elementValue != null) {
        retValue = true;
      }
      return retValue;
    }
    #endregion

    #region Product Specific Element Access methods for writing

    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, bool elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, byte elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, char elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, DateTime elementValue, Units units) {
      // The Local mode matches the DateTime getter, so a written value reads back as the same
      // local time.
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue, XmlDateTimeSerializationMode.Local), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, decimal elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, double elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, short elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, int elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, long elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, float elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, TimeSpan elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
    }


    /// <summary>
    /// Adds the specified product specific elements to the <see cref="DataSetsHeader" />.
    /// </summary>
    /// <param name="elementName">Name of the element to add.</param>
    /// <param name="elementValue">The element value to add.</param>
    /// <param name="units">The units for the element value.</param>
    public void AddProductSpecificElement(string elementName, string elementValue, Units units) {
      InternalAddProductSpecificElement(elementName, elementValue, units);
    }
    #endregion


    /// <summary>
    /// Adds the DataSet to the file.
    /// </summary>
    /// <param name="dataSet">The data set to add.</param>
    /// <seealso cref="DataSetHeader"></seealso>
    public void AddDataSet(DataSetHeader dataSet) {
      if (m_dataSets == null) {
        m_dataSets = new ArrayList();
      }
      m_dataSets.Add(dataSet);
    }

    /// <summary>
    /// Write the data sets header to the specified <see cref="Stream" />
    /// </summary>
    /// <param name="strm">The stream to write the header to.</param>
    /// <param name="schemaUrn">The schemas to use to validate the header.</param>
    internal virtual void Write(Stream strm, params string[] schemaUrn) {
      CheckValidSetup();
      // ASCII encoding, so any non-ASCII character in a message or value is written as '?'. The
      // writer is flushed but not closed, which leaves the stream open for the caller, who may
      // write more to it.
      XmlTextWriter xmlWriter = new XmlTextWriter(strm, System.Text.Encoding.ASCII);
      xmlWriter.Formatting = Formatting.Indented;
      WriteHeader(xmlWriter, schemaUrn);
      xmlWriter.Flush();
    }

    /// <summary>
    /// Reads the data sets header to the specified <see cref="Stream" />
    /// </summary>
    /// <param name="strm">The stream to read the header from.</param>
    /// <param name="schemaUrn">The schemas to use to validate the header.</param>
    internal virtual void Read(Stream strm, params string[] schemaUrn) {
      XmlReader xmlReader = CreateReader(strm, schemaUrn);
      ReadHeader(xmlReader);
    }

    internal static string RootElementName {
      get { return s_dataSetsElementName; }
    }

    /// <summary>
    /// Checks to ensure that everything that is required is in this 
    /// <see cref="DataSetsHeader" />.
    /// </summary>
    protected virtual void CheckValidSetup() {
      // Zero is the unset value for both enums, and -1 for the sampling frequency, so this catches
      // a header whose required fields were never assigned before writing.
      if ((m_samplingFrequency <= 0) || (m_samplesType == 0) || (m_numberFormat == 0)) {
        throw new InvalidOperationException("Required properties have not been fully setup");
      }
    }

    #region Writing methods
    private void WriteHeader(XmlTextWriter writer, string[] schemaUrn) {
      WriteStartElement(writer, schemaUrn);
      WriteDataDescription(writer);
      WriteDataSets(writer);
      WriteProductSpecific(writer);
      WriteEndElement(writer);
    }

    private void WriteStartElement(XmlTextWriter writer, string[] schemaUrn) {
      writer.WriteStartElement(s_dataSetsElementName);
      // The check runs after the root start tag is already open, so a failed write leaves a
      // partial element on the stream.
      if (m_version == string.Empty) {
        throw new InvalidOperationException("Version property has not been set");
      }
      writer.WriteAttributeString(s_versionAttributeName, m_version);
      writer.WriteAttributeString(s_xmlnsAttributeName, s_xmlns);

      if (schemaUrn != null) {
        writer.WriteAttributeString(s_xsiNamespaceAttributeName, s_xsiNamespaceAttributeValue);
        string urn = string.Empty;
        string encodedUrn;
        // Each schema adds the namespace followed by its location, and the pairs are joined with
        // a single space between them. With two schemas the second namespace follows the first
        // location after one space.
        foreach (string entry in schemaUrn) {
          encodedUrn = EncodeUrn(entry);
          urn = urn + (urn.Length > 0 ? " " : "") + s_xmlns + " " + encodedUrn;
        }
        writer.WriteAttributeString(s_schemaLocationAttributeName, urn);
      }
    }

    private void WriteEndElement(XmlTextWriter writer) {
      writer.WriteEndElement();
    }

    private void WriteDataDescription(XmlTextWriter writer) {
      writer.WriteStartElement(s_dataDescriptionElementName);
      WriteValueWithUnits(writer, s_samplingFrequencyElementName,
          XmlConvert.ToString(m_samplingFrequency), Units.Hz);
      // NumberSamples is written even when it is still -1, since CheckValidSetup does not test it.
      writer.WriteElementString(s_numberSamplesElementName, XmlConvert.ToString(m_numSamples));
      writer.WriteElementString(s_samplesTypeElementName, m_samplesType.ToString());
      writer.WriteElementString(s_numberFormatElementName, m_numberFormat.ToString());
      writer.WriteElementString(s_endianElementName, m_endian.ToString());
      writer.WriteElementString(s_scalingElementName, XmlConvert.ToString(m_scaling));
      writer.WriteElementString(s_timestampElementName,
          XmlConvert.ToString(m_timestamp, XmlDateTimeSerializationMode.Local));
      writer.WriteEndElement();
    }

    private void WriteDataSets(XmlTextWriter writer) {
      if ((m_dataSets != null) && (m_dataSets.Count > 0)) {
        foreach (DataSetHeader dataSet in m_dataSets) {
          WriteDataSet(writer, dataSet);
        }
      }
    }

    private void WriteDataSet(XmlTextWriter writer, DataSetHeader dataSet) {
      writer.WriteStartElement(s_dataSetElementName);
      WriteValueWithUnits(writer, s_triggerPositionElementName,
          XmlConvert.ToString(dataSet.TriggerPosition), Units.Seconds);
      WriteValueWithUnits(writer, s_timeStampOffsetElementName,
          XmlConvert.ToString(dataSet.TimestampOffset), Units.Seconds);
      WriteValueWithUnits(writer, s_fastFrameIdElementName,
          XmlConvert.ToString(dataSet.FastFrameID), Units.None);
      WriteValueWithUnits(writer, s_fastFrameDataSetIdElementName,
          XmlConvert.ToString(dataSet.FastFrameDataSetID), Units.None);
      WriteValueWithUnits(writer, s_numDataSetsInFastFrameElementName,
          XmlConvert.ToString(dataSet.NumberDataSetsInFastFrame), Units.None);
      WriteErrors(writer, dataSet);
      writer.WriteEndElement();
    }

    private void WriteErrors(XmlTextWriter writer, DataSetHeader dataSet) {
      writer.WriteStartElement(s_errorsElementName);
      if ((dataSet.Errors != null) && (dataSet.Errors.Length > 0)) {
        foreach (ErrorInformation error in dataSet.Errors) {
          WriteError(writer, error);
        }
      }
      writer.WriteEndElement();
    }

    private void WriteError(XmlTextWriter writer, ErrorInformation error) {
      writer.WriteStartElement(s_errorElementName);
      writer.WriteElementString(s_errorIdElementName, XmlConvert.ToString(error.Identifier));
      writer.WriteElementString(s_errorMessageElementName, error.Message);
      writer.WriteEndElement();
    }

    private void WriteProductSpecific(XmlTextWriter writer) {
      writer.WriteStartElement(s_productSpecificElementName);
      writer.WriteAttributeString(s_productSpecificAttributeName, m_productId);
      if ((m_productSpecific != null) && (m_productSpecific.Count > 0)) {
        foreach (DictionaryEntry de in m_productSpecific) {
          WriteProductSpecificElement(writer, de.Value as StringTuple);
        }
      }
      writer.WriteEndElement();
    }

    private void WriteProductSpecificElement(XmlTextWriter writer, StringTuple element) {
      WriteValueWithUnits(writer, element.Key, element.Value, element.ValueUnits);
    }

    private void WriteValueWithUnits(XmlTextWriter writer, string valueName,
        string valueVal, Units units) {
      writer.WriteStartElement(valueName);
      // Invalid and None produce no units attribute, so reading such an element back yields None.
      if ((units != Units.Invalid) && (units != Units.None)) {
        writer.WriteAttributeString(s_unitsAttributeName, units.ToString());
      }
      writer.WriteString(valueVal);
      writer.WriteEndElement();
    }

    private void InternalAddProductSpecificElement(string elementName, string elementValue, Units units) {
      if (m_productSpecific == null) {
        m_productSpecific = new ListDictionary();
      }
      // ListDictionary.Add throws on a duplicate name, so each product-specific name can be added
      // only once; iteration keeps insertion order, and the file is written in that order.
      m_productSpecific.Add(elementName, new StringTuple(elementName, elementValue, units));
    }

    #endregion

    #region Reading methods
    private string EncodeUrn(string urn) {
      // Only spaces are escaped, so a path such as "my schema.xsd" becomes "my%20schema.xsd";
      // other characters pass through unchanged.
      return urn.Replace(" ", "%20");
    }

    private XmlReader CreateReader(Stream strm, string[] schemaUrn) {
      if (schemaUrn != null) {
        // The schemas are loaded first so that validation can fail early with "no schemas found"
        // before any of the header is read.
        XmlSchemaCollection xscs = LoadSchemas(strm, schemaUrn);
        return CreateValidatingReader(strm, xscs);
      }
      else {
        XmlTextReader normalTextReader = new XmlTextReader(strm);
        // With a null resolver, external DTDs and entities in the header are never fetched.
        normalTextReader.XmlResolver = null;
        normalTextReader.WhitespaceHandling = WhitespaceHandling.None;
        return normalTextReader;
      }
    }


    private XmlSchemaCollection LoadSchemas(Stream strm, string[] schemaUrn) {
      XmlSchemaCollection xscs = new XmlSchemaCollection();
      if (schemaUrn != null) {
        foreach (string entry in schemaUrn) {
          AddSchemaFromFile(xscs, entry);
        }
      }
      if (xscs.Count == 0) {
        throw new InvalidOperationException("no schemas found");
      }
      return xscs;
    }

    private void AddSchemaFromFile(XmlSchemaCollection xsc, string schemaUrn) {
      // A schema file that is missing or invalid is skipped without any error; only the case of
      // every schema failing shows up, as the count check in LoadSchemas.
      try {
        using (XmlTextReader schemaReader = new XmlTextReader(schemaUrn)) {
          xsc.Add(null, schemaReader);
        }
      }
      catch (Exception) {
      }
    }

    private XmlValidatingReader CreateValidatingReader(
          Stream strm, XmlSchemaCollection xsc) {
      XmlTextReader tr = new XmlTextReader(strm);
      tr.XmlResolver = null;
      // Whitespace nodes are dropped here so that the Name and NodeType checks in the read loops
      // land on elements. The non-validating reader drops whitespace in the same way.
      tr.WhitespaceHandling = WhitespaceHandling.None;
      XmlValidatingReader xvr = new XmlValidatingReader(tr);
      xvr.XmlResolver = null;

      if ((xsc != null) && (xsc.Count > 0)) {
        xvr.Schemas.Add(xsc);
      }
      // Auto validates against whatever the document declares, using the schemas added above.
      xvr.ValidationType = ValidationType.Auto;
      return xvr;
    }

    private void ReadHeader(XmlReader reader) {
      // The first node is moved to so the root's version attribute can be read before the root
      // start tag is consumed.
      reader.Read();
      ReadVersion(reader);
      // Elements are read strictly in the order they were written: description, data sets, product
      // specific. A reordered file throws an XmlException.
      reader.ReadStartElement(s_dataSetsElementName);
      ReadDataDescription(reader);
      ReadDataSets(reader);
      ReadProductSpecific(reader);
      reader.ReadEndElement();
    }

    private void ReadVersion(XmlReader reader) {
      // When the attribute is absent, the reader stays on the element and m_version becomes the
      // element's value, which is empty, rather than null.
      reader.MoveToAttribute(s_versionAttributeName);
      m_version = reader.Value;
      reader.MoveToElement();
    }

    private void ReadDataDescription(XmlReader reader) {
      reader.ReadStartElement(s_dataDescriptionElementName);
      m_samplingFrequency = XmlConvert.ToDouble(reader.ReadElementString(s_samplingFrequencyElementName));
      m_numSamples = XmlConvert.ToInt32(reader.ReadElementString(s_numberSamplesElementName));
      string tmpStrHolder = reader.ReadElementString(s_samplesTypeElementName);
      // Enum.Parse needs the exact names written by ToString in WriteDataDescription; an unknown
      // name throws ArgumentException.
      m_samplesType = (DataSamplesType)Enum.Parse(typeof(DataSamplesType), tmpStrHolder);
      tmpStrHolder = reader.ReadElementString(s_numberFormatElementName);
      m_numberFormat = (DataNumberFormat)Enum.Parse(typeof(DataNumberFormat), tmpStrHolder);
      tmpStrHolder = reader.ReadElementString(s_endianElementName);
      m_endian = (DataNumberEndian)Enum.Parse(typeof(DataNumberEndian), tmpStrHolder);
      m_scaling = XmlConvert.ToDouble(reader.ReadElementString(s_scalingElementName));
      // The Local mode matches the mode used on write, so a timestamp survives a round trip as
      // local time.
      m_timestamp = XmlConvert.ToDateTime(reader.ReadElementString(s_timestampElementName),
                XmlDateTimeSerializationMode.Local);
      reader.ReadEndElement();
    }

    private void ReadDataSets(XmlReader reader) {
      // The loop stops at the first element that is not a DataSet, so data sets must come one
      // after another before ProductSpecific.
      while (AtElement(reader, s_dataSetElementName)) {
        ReadDataSet(reader);
      }
    }

    private void ReadDataSet(XmlReader reader) {
      reader.ReadStartElement(s_dataSetElementName);
      decimal triggerPosition = XmlConvert.ToDecimal(
          reader.ReadElementString(s_triggerPositionElementName));
      decimal timestampOffset = XmlConvert.ToDecimal(
          reader.ReadElementString(s_timeStampOffsetElementName));
      // When the fast-frame elements are absent, the IDs default to -1 and the count to 0. The
      // writer always emits all three, so this branch is only for files that omit them.
      int fastFrameId = -1,
          fastFrameDataSetId = -1,
          numDataSetsInFastFrame = 0;

      // Only the presence of FastFrameID is tested; once it is there, the other two elements must
      // follow in order or ReadElementString throws.
      if (reader.Name == s_fastFrameIdElementName) {
        fastFrameId = XmlConvert.ToInt32(reader.ReadElementString(s_fastFrameIdElementName));
        fastFrameDataSetId = XmlConvert.ToInt32(
            reader.ReadElementString(s_fastFrameDataSetIdElementName));
        numDataSetsInFastFrame = XmlConvert.ToInt32(
            reader.ReadElementString(s_numDataSetsInFastFrameElementName));
      }

      DataSetHeader dataSetHdr = new DataSetHeader(triggerPosition, timestampOffset,
          fastFrameId, fastFrameDataSetId, numDataSetsInFastFrame);
      ReadErrors(reader, dataSetHdr);
      AddDataSet(dataSetHdr);

      reader.ReadEndElement();
    }

    private void ReadErrors(XmlReader reader, DataSetHeader dataHdr) {
      // An empty <Errors/> has no end tag for ReadEndElement, so it is stepped over with a single
      // Read instead.
      if (!reader.IsEmptyElement) {
        reader.ReadStartElement(s_errorsElementName);
        while (AtElement(reader, s_errorElementName)) {
          ReadError(reader, dataHdr);
        }
        reader.ReadEndElement();
      }
      else {
        reader.Read();
      }
    }

    private void ReadError(XmlReader reader, DataSetHeader dataHdr) {
      reader.ReadStartElement(s_errorElementName);
      int id = XmlConvert.ToInt32(reader.ReadElementString(s_errorIdElementName));
      string msg = reader.ReadElementString(s_errorMessageElementName);
      dataHdr.AddError(id, msg);
      reader.ReadEndElement();
    }

    private void ReadProductSpecific(XmlReader reader) {
      m_productId = ReadAttribute(reader, s_productSpecificAttributeName);
      // The name attribute must be read before ReadStartElement moves past the element's
      // attributes; an empty element is skipped with a single Read, as it is in ReadErrors.
      if (!reader.IsEmptyElement) {
        reader.ReadStartElement(s_productSpecificElementName);
        // The loop stops only at the closing ProductSpecific tag, so every child element is taken
        // as a name/value pair, whatever its name.
        while ((reader.NodeType != XmlNodeType.EndElement) ||
            (reader.Name != s_productSpecificElementName)) {
          string elementName;
          string elementValue;
          Units units;
          ReadProductSpecificElement(reader, out elementName, out elementValue, out units);
          // The elements go through the public string overload into a ListDictionary, so a file
          // that repeats an element name throws ArgumentException.
          AddProductSpecificElement(elementName, elementValue, units);
        }
        reader.ReadEndElement();
      }
      else {
        reader.Read();
      }
    }

    private void ReadProductSpecificElement(XmlReader reader, out string elementName,
        out string elementValue, out Units units) {
      elementName = reader.Name;
      string tempStr = ReadAttribute(reader, s_unitsAttributeName);
      if (tempStr != null) {
        // A units attribute that is not a Units name throws; a missing attribute gives None, and
        // None is also what the writer omits, so the round trip matches.
        units = (Units)Enum.Parse(typeof(Units), tempStr);
      }
      else {
        units = Units.None;
      }
      elementValue = reader.ReadElementString();
    }

    private string ReadAttribute(XmlReader reader, string attributeName) {
      string val = null;
      if (reader.MoveToAttribute(attributeName)) {
        val = reader.Value;
      }
      // MoveToElement returns the reader to the element whether or not the attribute was found, so
      // the caller can go on reading the element.
      reader.MoveToElement();
      return val;
    }

    private bool AtElement(XmlReader reader, string elementName) {
      // A closing tag has the same name as its start tag, so the EndElement test keeps the loops
      // from treating </DataSet> or </Error> as a new entry.
      return ((reader.Name == elementName) && (reader.NodeType != XmlNodeType.EndElement));
    }

    private string InternalGetProductSpecificElement(string elementName, out Units units) {
      string retValue = null;
      // Invalid marks "not found"; an element that was stored without units reports None instead.
      units = Units.Invalid;
      if ((m_productSpecific != null) && (m_productSpecific.Contains(elementName))) {
        StringTuple st = m_productSpecific[elementName] as StringTuple;
        retValue = st.Value;
        units = st.ValueUnits;
      }
      return retValue;
    }
    #endregion
  }
}
