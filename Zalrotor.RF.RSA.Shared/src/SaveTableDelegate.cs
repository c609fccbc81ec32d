namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Saves a table to the given file.
    /// </summary>
    public delegate void SaveTableDelegate(string fileName, ITableInformation tableInfo, Table table);
}
