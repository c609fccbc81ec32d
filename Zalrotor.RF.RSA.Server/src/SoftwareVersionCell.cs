/*
 * Cell that writes a fixed version string after the base cell data in every saved archive. Restore
 * reads nothing back, so a restore never changes it.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class SoftwareVersionCell: Cell
    {
        public SoftwareVersionCell(
            InstrumentStateDatabase db,
            string name)
            : base(db, name)
        {
            m_cellType = "SWVersion";
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(ValueElementName, "2.1.0091");
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // nothing to do here
        }
    }
}
