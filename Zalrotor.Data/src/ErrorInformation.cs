/*
 * Holds an error's integer identifier and message, unchanged after construction, which the data
 * sets header writes as an Error element with ID and Message children.
 */
namespace Zalrotor.Data {

  public class ErrorInformation {
    private int m_id;
    private string m_message;

    public ErrorInformation(int id, string message) {
      m_id = id;
      m_message = message;
    }

    public int Identifier {
      get { return m_id; }
    }

    public string Message {
      get { return m_message; }
    }

  }
}
