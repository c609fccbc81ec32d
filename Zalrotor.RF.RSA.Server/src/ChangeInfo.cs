/*
 * Records cell changes and reuses their record objects. ChangeInfo holds one change: the cell,
 * user data, reason flags and the result of a set. ChangeInfos keeps these in order and moves each
 * removed entry into a spare pool. The Add and Insert overloads that take cell arguments draw from
 * that pool before allocating.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
	public class ChangeInfo {
		private Cell m_changedCell;
		private object m_userData;
		private ChangeReason m_changeReason;
		private SetVal m_setVal;

		public ChangeInfo ( Cell c, object userData, ChangeReason reason ) {
			m_changedCell = c;
			m_userData = userData;
			m_changeReason = reason;
			m_setVal = SetVal.NotSet;
		}

		public Cell ChangedCell {
			get { return m_changedCell; }
			set { m_changedCell = value; }
		}
		public object UserData {
			get { return m_userData; }
			set { m_userData = value; }
		}
		public ChangeReason ChangeReason {
			get { return m_changeReason; }
			set { m_changeReason = value; }
		}
		public SetVal SetVal {
			get { return m_setVal; }
			set { m_setVal = value; }
		}

		/// <summary>
		/// Only the cell and user-data references are dropped. The reason and SetVal keep their old
		/// values until getInfo overwrites them.
		/// </summary>
		public void Clear () {
			m_changedCell = null;
			m_userData = null;
		}

	}

	public class ChangeInfos : System.Collections.IEnumerable, IDisposable {
		List<ChangeInfo> m_list = null;
		List<ChangeInfo> m_unused = null;

		public ChangeInfos () {
			m_list = new List<ChangeInfo>();
			m_unused = new List<ChangeInfo>();
		}

		public void Add ( ChangeInfo info ) {
			m_list.Add ( info );
		}

		public void Add ( Cell c, object userData, ChangeReason reason, SetVal val ) {
			ChangeInfo info = getInfo ( c, userData, reason, val );
			m_list.Add ( info );
		}

		public void Insert ( int index, ChangeInfo info ) {
			m_list.Insert ( index, info );
		}

		public void Insert ( int index, Cell c, object userData, ChangeReason reason, SetVal val ) {

			ChangeInfo info = getInfo ( c, userData, reason, val );
			m_list.Insert ( index, info );
		}

		public void Remove ( int index ) {
			ChangeInfo info = m_list[ index ];
			m_list.RemoveAt ( index );
			info.Clear ();
			m_unused.Add ( info );
		}

		public int Count { get { return m_list.Count; } }

		public void RemoveAll () {
			int len = m_list.Count;
			// The count is captured first because each Remove(0) shrinks the list. Removing at
			// index 0 that many times empties it, and every entry goes through the same pooling as
			// Remove.
			for ( int i= 0; i < len; i++ )
				Remove ( 0 );
		}

		public bool Contains ( ChangeInfo info ) {
			return m_list.Contains ( info );
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator () {
			return m_list.GetEnumerator ();
		}

		#endregion


		public ChangeInfo this[ int pos ] {
			get { 
				// The getter checks bounds itself and throws IndexOutOfRangeException. The setter
				// leaves the check to List, which throws ArgumentOutOfRangeException.
				if ( (pos >=0 ) && ( pos < m_list.Count ))
					return m_list[ pos ]; 
				throw new IndexOutOfRangeException ();
			}
			set { m_list[ pos ] = value; }
		}

		/// <summary>
		/// Takes the first pooled entry if there is one, otherwise constructs a new one. SetVal is
		/// assigned afterwards in both cases, because the constructor always starts it at NotSet.
		/// </summary>
		ChangeInfo getInfo ( Cell cell, object userData, ChangeReason reason, SetVal val ) {
			ChangeInfo info = null;

			if ( m_unused.Count != 0 )  {
				info = m_unused[ 0 ];
				m_unused.RemoveAt ( 0 );
				info.ChangedCell = cell;
				info.UserData = userData;
				info.ChangeReason = reason;
			}
			else info = new ChangeInfo( cell, userData, reason);
			info.SetVal = val;

			return info;
		}

		#region IDisposable Members

		public void Dispose () {
			RemoveAll ();
		}

		#endregion
	}
}
