using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using System.Diagnostics;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Holds the per-type use flag and filename; one instance is created for each GPModulationType
    /// value.
    /// </summary>
    public class UserSymbolMapParametersCell : CompositeCell, IUserSymbolMapParameter
    {
        public UserSymbolMapParametersCell(InstrumentStateDatabase ISDB, string name, IAnalysis analysis)
            : base(ISDB, name)
        {
            CreateChildren();
        }

        /// <summary>
        /// Standard for ISDBCompositeItems to create any child cells during construction. 
        /// </summary>
        /// <remarks>NOTE: This independent method allows someone to override
        /// child creation without having to reimplement the entire constructor.
        /// </remarks>
        public override void CreateChildren()
        {
            base.CreateChildren();

            #region UserInputSymbolMap
            // Each Modulation type has one UserSymbolMap
            UserSymbolMapUse = new BooleanCell(ISDB, "userSymbolMapUse", false, false);
            UserSymbolMapUse.SetDisplayAttributes("User Symbol Map Use");
            // Need to save the value to get Trace output to match the automation process requirements 
            UserSymbolMapUse.SaveSubsetMembership |= SaveSubset.SavedSetup; 
            this.AddChild(UserSymbolMapUse);

            // Every instance names its child "file"; the parent cell's name makes each one
            // distinct.
            m_userSymbolMapFilename = new StringCell(ISDB, "file", string.Empty, string.Empty); // every mod type instrcell has the same prop value displayname (the same in ISDB but different prop value in symbol)
            // DNS
            m_userSymbolMapFilename.SaveSubsetMembershipDontInherit |= SaveSubset.SavedSetup;
            this.AddChild(m_userSymbolMapFilename);
            #endregion UserInputSymbolMap
        }

        #region UserSymbolMapNewInterface UserSymbolMapNewInterface PI I/F
        // Pass ISDB cells through the symbol map interface
        IStringParameter IUserSymbolMapParameter.UserSymbolMapFilename
        {
            get
            {
                return UserSymbolMapFilename;
            }
        }
        IBooleanParameter IUserSymbolMapParameter.UserSymbolMapUse
        {
            get {
                return UserSymbolMapUse;
            }
        }
        // end of PI I/F
        #endregion UserSymbolMapNewInterface PI I/F

        public StringCell UserSymbolMapFilename
        {
            get
            {
                return m_userSymbolMapFilename;
            }
        }

        public BooleanCell UserSymbolMapUse;
        private StringCell m_userSymbolMapFilename;
    }
}
