using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Defines global parameters for the platform abstraction.
    /// </summary>
    public class GlobalPICells : CompositeCell, IGlobalPIParameters
    {
        #region Member Data
		NumericCell m_gpibPrimaryAddress;

        #endregion
        #region Constructor
		/// <summary>
        /// Creates an instance of the GlobalParameters subsystem.
        /// </summary>
        /// <param name="db">A reference to the instrument database.</param>
        /// <param name="name">A name for this cell group.</param>
		public GlobalPICells(InstrumentStateDatabase db,
                            string name)
            : base(db, name)
        {
            CreateChildren();
        }

        #endregion Constructor

        public override void CreateChildren()
        {
            using (ITransaction t = ISDB.BeginTransaction())
            {
                base.CreateChildren();
                // Primary address starts at 1.
                m_gpibPrimaryAddress = new NumericCell(ISDB, "primaryAddr", 1, 1);
                // Not defaultable, not touchable and not sensitive, so a preset or user touch
                // never moves the bus address.
                m_gpibPrimaryAddress.Defaultable = false;
                m_gpibPrimaryAddress.Touchable = false;
                m_gpibPrimaryAddress.Sensitive = false;
                AddChild(m_gpibPrimaryAddress);
            }
        }

 
        /// <summary>
        /// Returns the primary GPIB address of this instrument.
        /// </summary>        
        public INumericParameter GPIBPrimaryAddress
        {
            get 
            {
                return m_gpibPrimaryAddress; 
            }
        }
    }
       
}
