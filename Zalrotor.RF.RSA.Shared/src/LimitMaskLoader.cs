namespace Zalrotor.RF.RSA.Shared
{
	public class LimitMaskLoader
	{
        public static void Load(ILimitMask mask, string fileName, ITableInformation tableInfo, TableLoader.Format format, out Table table)
        {
            // table is null on every failure path, so callers test it instead of catching.
            table = null;

            Table origTable;
            UnitsType xUnits;
            UnitsType yUnits;
            UnitsType secondaryXUnits;

            TableLoader.Load_SupportAlternateUnits(fileName, tableInfo, format, out origTable, out xUnits, out yUnits, out secondaryXUnits);

            if (origTable == null)
            {
                // Error 124 is fired when the file yields no table.
                new Error(124).Fire(null);
                return;
            }

            //we need to do any conversion any of this Table's Segments need before we copy this table so that it's absolute flag will carry over.
            ISegment[] convertedSegments = new ISegment[origTable.Segments.Length];
            for (int i = 0; i < convertedSegments.Length; i++)
            {
                convertedSegments[i] = mask.ConvertSegment(origTable.Segments[i], xUnits, yUnits);
            }

            table = new Table(convertedSegments, origTable.Absolute);

            // Check for allowable number of points in new mask
            if (TableLoader.CheckAgainstPointLimits(tableInfo, table, false))
            {
                // When the point-limit check returns true, the converted table is dropped and
                // callers see the same null as a failed load.
                table = null;
            }
        }
    }
}
