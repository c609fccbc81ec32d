namespace Zalrotor.Data {
  /// <summary>
  /// Represents an key/value pair of strings.
  /// </summary>
  public class StringTuple {
    /// <summary>
    /// Key is the element name written to the file and the dictionary key; Value is the raw text.
    /// </summary>
    private string m_key;
    private string m_value;
    private Units m_units;

    /// <summary>
    /// Creates a new instance of the <see cref="StringTuple" />.
    /// </summary>
    /// <param name="key">The key for this tuple.</param>
    /// <param name="val">The value for this tuple.</param>
    /// <param name="units">The units associated with this tuple.</param>
    public StringTuple(string key, string val, Units units) {
      m_key = key;
      m_value = val;
      m_units = units;
    }

    /// <summary>
    /// Gets the key for this tuple.
    /// </summary>
    public string Key {
      get { return m_key; }
    }

    /// <summary>
    /// Gets the value for this tuple.
    /// </summary>
    public string Value {
      get { return m_value; }
    }

    /// <summary>
    /// Gets/sets the units for this tuple.
    /// </summary>
    public Units ValueUnits {
      get { return m_units; }
      // Units can be changed after construction; Key and Value cannot.
      set { m_units = value; }
    }
  }
}
