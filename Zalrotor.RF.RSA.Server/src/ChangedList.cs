	using System;
	using System.Collections;
	using System.IO;
	using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// ChangedList is a mutable list used internally by ConstraintSolver to accumulate changed Cells
	/// into a single list.  Cell list entries can only be added.  This class is used for assimilating
	/// the Change Reporting process. Since it is mutable there is an issue about its scope of existence.
	/// The change reporting process involves two passes, one for updates and a second for
	/// constraints.
	/// </summary>
	public class ChangedList : IEnumerable
	{

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangedList"></see> class.
		/// </summary>
		/// <param name="db">Database object reference</param>
		public ChangedList(InstrumentStateDatabase db)
		{
			m_isdb = db;
			m_changeList = new ChangeInfos();
		}

		#endregion

		#region member functions

		/// <summary>
		/// Adds the specified cell, userdata and reason to the changed list
		/// </summary>
		/// <param name="cell">The cell element</param>
		/// <param name="userData">The data associated with the cell event</param>
		/// <param name="reason">The reason the event was associated</param>
		public void Add(Cell cell, Object userData, ChangeReason reason)
		{
			// Each cell appears at most once; repeated adds merge into the existing entry.
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell == cell)
				{
					if (userData != null)
					{
						if (info.UserData != null)
						{
							// The cell itself decides how two user data values combine.
							info.UserData = cell.CombineUserData(info.UserData, userData);
						}
						else
						{
							info.UserData = userData;
						}
					}

					// ChangeReason appends are bitwise ORs
					if (info.ChangeReason != reason)
					{
						// Reasons accumulate by OR, so a cell keeps every reason reported during
						// the cycle.
						info.ChangeReason |= reason;
					}
					return;
				}
			}
			// New entries start with an undefined set value.
			m_changeList.Add(cell, userData, reason, SetVal.NotSet);
		} // Add

		
		/// <summary>
		/// Checks whether this ChangeInfo List contains a Cell with a name
		/// that matches the input name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns> Referecne to found changed cell, null if not found</returns>
		public Cell Contains(String name)
		{
			Cell retVal = null;
			foreach (ChangeInfo info in m_changeList)
			{
				// Matches on the short name only; with duplicate names the first entry wins.
				if (info.ChangedCell.Name == name)
				{
					retVal = info.ChangedCell; break;
				}
			}
			return retVal;
		} // Contains


		/// <summary>
		/// Checks whether this ChangeInfo List contains a Cell with a pathname 
		/// that matches the input name.
		/// </summary>
		/// <param name="pathName"></param>
		/// <returns> Referecne to found changed cell, null if not found</returns>
		public Cell ContainsFull(String pathName)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				// Full path comparison, for when short names are not unique.
				if (info.ChangedCell.PathName() == pathName)
				{
					return info.ChangedCell;
				}
			}
			return null;
		} // Contains

		
		/// <summary>
		/// Checks whether this ChangeInfo List contains a Cell
		/// </summary>
		/// <param name="cell">Cell to check for</param>
		/// <returns> Referecne to found changed cell, null if not found</returns>
		public Cell ContainsCell(Cell cell)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell == cell)
				{
					return cell;
				}
			}
			return null;
		} // Contains

		
		/// <summary>
		/// Remove the cell (and its associated event info) from the changed list
		/// </summary>
		/// <param name="cell">The cell to remove.</param>
		public void Remove(Cell cell)
		{


			for (int i = 0; i < m_changeList.Count; i++)
			{
				ChangeInfo info = m_changeList[i];
				if (info.ChangedCell == cell)
				{
					// Only the first matching entry is removed; Add keeps at most one per cell.
					m_changeList.Remove(i);
					return;
				}
			}
		} // Remove

		
		/// <summary>
		/// Removes all changes from the list
		/// </summary>
		public void RemoveAll()
		{
			m_changeList.RemoveAll();
		} // RemoveAll

		
		/// <summary>
		/// Gets the change reason from the list with specified name.
		/// </summary>
		/// <param name="name">The name of the cell to get the change reason for.</param>
		/// <returns>
		/// Change reason for the specified named cell.
		/// </returns>
		public ChangeReason GetChangeReason(String name)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell.Name == name)
				{
					return info.ChangeReason;
				}
			}
			// NoChange when the cell is not in the list.
			return ChangeReason.NoChange;
		} // GetChangeReason

		
		/// <summary>
		/// Gets the change reason for the specified cell
		/// </summary>
		/// <param name="cell">Cell to get change reason from</param>
		/// <returns>
		/// Change reason for the specified cell.
		/// </returns>
		public ChangeReason GetChangeReason(Cell cell)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell == cell)
				{
					return info.ChangeReason;
				}
			}
			return ChangeReason.NoChange;
		} // GetChangeReason

		
		/// <summary>
		/// Gets the context userdata from the changed list
		/// changes.
		/// </summary>
		/// <param name="name">The name of the cell associated with the change reason</param>
		/// <returns>
		/// Context supplied optional userdata.
		/// </returns>
		public Object GetUserData(String name)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell.Name == name)
				{
					return info.UserData;
				}
			}
			return null;
		} // GetUserData

		
		/// <summary>
		/// Gets the context userdata from the given cell.
		/// changes.
		/// </summary>
		/// <param name="cell">The cell associated with the change reason</param>
		/// <returns>
		/// Context supplied optional userdata.
		/// </returns>
		public Object GetUserData(Cell cell)
		{
			foreach (ChangeInfo info in m_changeList)
			{
				if (info.ChangedCell == cell)
				{
					return info.UserData;
				}
			}
			return null;
		} // GetUserData

		
		/// <summary>
		/// Dumps this instance to the output stream.
		/// </summary>
		/// <param name="o">The stream to write the list to</param>
		public void Dump(StreamWriter o)
		{
			// Writes only cell names, not reasons or user data.
			o.Write(" ChangedList: ");
			foreach (ChangeInfo info in m_changeList)
			{
				o.Write(" {0} ", info.ChangedCell.Name);
			}
		} // Dump.

		#endregion

		#region Properties
		/// <summary>
		/// Count Gets the number of entries in the list.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return m_changeList.Count; }
		} // nEntries

		/// <summary>
		/// ISDB (readonly) gets the isdb reference object associated with this ChangedList Object.
		/// </summary>
		/// <value>The ISDB Object.</value>
		protected InstrumentStateDatabase ISDB
		{
			get { return m_isdb; }
		} // ISDB

		#endregion

		#region data
		/// <summary>
		/// This method returns the enumerator for the list
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return m_changeList.GetEnumerator();
		}
		/// <summary>
		/// This class is an InstrumentStateDatabase object reference
		/// </summary>
		private InstrumentStateDatabase m_isdb;

		/// <summary>
		/// This is the list of changes
		/// </summary>
		protected ChangeInfos m_changeList;
		#endregion data


	} // class ChangedList



	/// <summary>
	/// class ConstraintChangedList
	/// ConstraintChangedList maintains the list of 
	/// Cells whose "AreConstraintsViolated" method needs testing for 
	/// any given applied constraint cell change.
	/// </summary>
	public class ConstraintChangedList : ChangedList
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstraintChangedList"></see> class.
		/// </summary>
		/// <param name="db">Reference to hting database object</param>
		public ConstraintChangedList(
			InstrumentStateDatabase db) : base(db)
		{
		} // constructor

	} // class constraintchangeList

}
