using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {

	/// <summary>	A liste    of cells whose client-notify functions need to be called.          
	///             This list is used within CellArray.Set() to list all of the cells that   
	///             need to have their Notify functions called at the end of a batch-set. </summary>
	///             
	public class ClientNotifyList : ChangedList {

		uint m_CutoffPriority;

		private static string s_notifyClients = "NotifyClients called on cell {0}";
		private static string s_addingCell = "Adding cell {0} to ClientNotify list";

		// Constructors

		/// <summary>	ClientNotifyList class constructor. 	Calls ChangedList constructor </summary>
		///             
		/// <param name="db">	The database. </param>
		/// <param name="priority">	The cutoff priority. </param>
		public ClientNotifyList ( InstrumentStateDatabase db, uint priority ) : base(db) {
			m_CutoffPriority = priority;
		}

		public ClientNotifyList ( InstrumentStateDatabase db ) : base(db) {
			m_CutoffPriority = 100;
		}


		// Functions.

		/// <summary>	Notify client that one or more cells have changed. </summary>
		public void Notify()  {
			// Cells are notified in list order, highest priority first. The list is then emptied
			// so the next batch starts fresh.
			foreach ( ChangeInfo info in m_changeList ) {
				info.ChangedCell.NotifyClients(info.UserData, info.ChangeReason, info.SetVal);
			}
			RemoveAll();
		}

		
		/// <summary>	Adds a changed cell to this list in sorted order. </summary>
		///             
		/// <param name="cell">	The cell. </param>
		/// <param name="userData">	The user data. </param>
		/// <param name="reason">	The notify reason flags. </param>
		public void AddByPriority ( Cell cell, object userData, ChangeReason reason ) {
			// Keeps the list in descending ClientNotifyPriority order. A cell already present is
			// merged in place rather than added twice, and its position is not changed.
			for ( int i = 0; i < m_changeList.Count; i++ ) {
				ChangeInfo info = m_changeList[i];
				if ( info.ChangedCell == cell ) { // If this cell is already in the change list  
					if ( userData != null ) { // combine the user data of the two calls
						if ( info.UserData != null ) {
							// When both calls carry user data, the cell decides how to merge them.
							// A null userData never clears existing data.
							info.UserData = cell.CombineUserData(info.UserData, userData);
						} else {
							info.UserData = userData;
						}
					}

					if ( info.ChangeReason != reason ) { // Combine both reason flags
						// Reasons accumulate as OR-ed flags, so a cell changed for two reasons is
						// notified once with both.
						info.ChangeReason = info.ChangeReason | reason;
					}
					return;
				}
				// A new cell goes before the first entry with a lower priority. Among equal
				// priorities it lands after the existing ones, so insertion order is kept.
				// Example: with priorities 5, 3, 3 present, a new 3 goes at index 3.
				if ( cell.ClientNotifyPriority > info.ChangedCell.ClientNotifyPriority ) {
					m_changeList.Insert( i, cell, userData, reason, SetVal.NotSet );
					return;
				}
			}
			m_changeList.Add( cell, userData, reason, Zalrotor.RF.RSA.Shared.SetVal.NotSet );
		}

		/// <summary>	Sets a SetVal onto a cell. </summary>
		///
		/// <param name="cell">  	The cell. </param>
		/// <param name="setVal">	The set value. </param>
		public void SetResultOfSet( Cell cell, Zalrotor.RF.RSA.Shared.SetVal setVal) {
            // Only the first entry for the cell is updated, and a cell that is not in the list is
            // ignored.
            if (setVal != SetVal.UpdateNotify) // Never overwrite an UpdateNotify SetVal
            {
                foreach (ChangeInfo info in m_changeList)
                {
                    if (info.ChangedCell == cell)
                    {
                        info.SetVal = setVal;
                        break;
                    }
                }
            }
		}

	}
}
