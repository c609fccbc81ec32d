namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;
    using System.Xml;

    #endregion

    /// <summary>
    /// Cell that holds the user filter IQ values.
    /// </summary>
    public class UserFilterIQArrayCell : ArrayCell<UserFilterIQ>, IUserFilterIQArrayParameter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserFilterIQArrayCell class.  This is the constructor 
        /// used to crate a cell which will hold a value.
        /// </summary>
        /// <param name="db">InstrumentStateDatabase that this cell belongs to</param>
        /// <param name="name">The name of this instance.</param>
        /// <param name="initialValue">The initial value this instance contains.</param>
        /// <param name="defaultValue">The default value of this cell.</param>
        /// <param name="priority">The priority used to notify parameters that depend on the
        /// value of this cell.</param>
        public UserFilterIQArrayCell(
            InstrumentStateDatabase db,
            string name,
            RSAArray<UserFilterIQ> initialValue,
            RSAArray<UserFilterIQ> defaultValue,
            NotifyPriority priority)
            : base(db, name, initialValue, defaultValue, priority)
        {
        }

        /// <summary>
        /// Initializes a new instance of the UserFilterIQArrayCell class.  
        /// This is the constructor
        /// used to crate a cell which will hold a value.
        /// Priority is set to Pre.
        /// </summary>
        /// <param name="db">InstrumentStateDatabase that this cell belongs to</param>
        /// <param name="name">The name of this instance.</param>
        /// <param name="initialValue">The initial value this instance contains.</param>
        /// <param name="defaultValue">The default value of this cell.</param>
        public UserFilterIQArrayCell(
            InstrumentStateDatabase db,
            string name,
            RSAArray<UserFilterIQ> initialValue,
            RSAArray<UserFilterIQ> defaultValue)
            : base(db, name, initialValue, defaultValue)
        {
        }

        #endregion Constructors

        /// <summary>
        /// IUserFilterIQ save function.
        /// </summary>
        /// <param name="writer">XMLWriter to save to.</param>
        /// <param name="name">Element Name.</param>
        /// <param name="element">IUserFilterIQ element to save.</param>
        protected override void SaveElement(XmlWriter writer, string name, UserFilterIQ element)
        {
            UserFilterIQ.Save(writer, name, element);
        }

        /// <summary>
        /// Restore function for UserFilterIQ.
        /// </summary>
        /// <param name="reader">XMLReader to read from.</param>
        /// <param name="name">Element Name.</param>
        /// <param name="element">UserFilterItem to restore values to.</param>
        protected override void RestoreElement(XmlReader reader, string name, out UserFilterIQ element)
        {
            UserFilterIQ.Restore(reader, name, out element);
        }

        /// <summary>
        /// Gets the type of this cell.
        /// </summary>
        protected override string ArrayCellTypeName
        {
            get { return "UserFilterIQArrayParam"; }
        }

        #region Interface

        public void GetIQLists(out List<double> IList, out List<double> QList)
        {
            // The read runs inside a transaction so that Count and the elements come from one
            // consistent state.
            using (ITransaction transaction = ISDB.BeginImplicitTransaction())
            {
                // Lists are presized to Count; an empty table gives two empty lists.
                IList = new List<double>(Count);
                QList = new List<double>(Count);
                for (int i = 0; i < Count; ++i)
                {
                    IList.Add(m_value[i].I);
                    QList.Add(m_value[i].Q);
                }
            }
        }

        /// <summary>
        /// Both lists must be non-null and the same length; mismatched input throws and leaves the
        /// value unchanged.
        /// </summary>
        public void SetValFromIQLists(List<double> IList, List<double> QList)
        {
            if (IList == null)
            {
                throw new Exception("IList is null");
            }
            if (QList == null)
            {
                throw new Exception("QList is null");
            }
            if (IList.Count != QList.Count)
            {
                throw new Exception("Lengths of IList and QList are not equal");
            }

            // The new array replaces the whole value in one SetValue call inside the transaction;
            // empty lists store an empty array.
            using (ITransaction transaction = ISDB.BeginImplicitTransaction())
            {
                UserFilterIQ[] array = new UserFilterIQ[IList.Count];
                for (int i = 0; i < IList.Count; ++i)
                {
                    array[i] = new UserFilterIQ(IList[i], QList[i]);
                }
                SetValue(array);
            }
        }

        #endregion Interface
    }
}
