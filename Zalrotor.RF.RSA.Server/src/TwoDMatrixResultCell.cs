using System;
using Zalrotor.RF.RSA.Shared;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Base class for 2D spectrogram data.
	/// </summary>
	public abstract class TwoDMatrixResultCell : SavableTraceCell,
		ITwoDMatrixResult
	{
		#region Constants
		/// <summary>
		/// Bytes per element in the hex-encoded rows. They must match what BitConverter produces
		/// for ushort and float.
		/// </summary>
		const  int					sizeOfUShort		= 2;
		const  int					sizeOfFloat			= 4;
		const  string				s_saveType			= "TwoDMatrix";
		const  string				s_rowCountElementName		= "NumRows";
		const  string				s_numPointsElementName		= "Count";
		const  string				s_rowsElementName			= "Rows";
		const  string				s_rowElementName			= "Row";
		#endregion
		
		#region Private vars
		/// <summary>
		/// Private flag values for testing the shared ChangeReason bits in MatrixChanged.
		/// ValueChanged must keep the same bit value as ChangeReason.ValueChanged.
		/// </summary>
		enum changeReason : int
		{
			ValueChanged				= 2,
			DimensionsChanged			= 8388608,
			Recalled					= 4194304,
		}

		protected EventHandler		ValueChangedEvent2;
		ushort[]					m_ushortValue;
		float[]						m_floatValue;
		int							m_rowCount;
		int							m_columnCount;
		int							m_elementCount;
		#endregion

		#region Constructor
		public TwoDMatrixResultCell(
			InstrumentStateDatabase	db,
			string					name,				// name of the cell
			ISavableTraceParameters	trace
			)
			: base (db, name, trace, null)
		{
			Initialize();
		}
		#endregion	// Constructor
		
		#region Cell Save/Restore

		protected virtual void SaveParameters(CellArchive archive, SaveSubset saveWhat)
		{
		}

		protected virtual void RestoreParameters(CellArchive archive, SaveSubset restoreWhat)
		{
		}

		/// <summary>
		/// saves a cell
		/// </summary>
		/// <param name="archive"></param>
		/// <param name="saveWhat"></param>
		public override void Save(CellArchive archive, SaveSubset saveWhat)
		{
			base.Save(archive, saveWhat);

			SaveParameters(archive, saveWhat);

			// The row count and element count are written before the rows. Restore reads them in
			// this order and derives the column count from them.
			archive.Writer.WriteElementString(s_rowCountElementName, XmlConvert.ToString(m_rowCount));
			archive.Writer.WriteElementString(s_numPointsElementName, XmlConvert.ToString(m_elementCount));

			bool ushorts = DataType == typeof(ushort);
			int sizeOfValue = ushorts ? sizeOfUShort : sizeOfFloat;
			// Each row is written as one hex block. For example, 100 float columns give a 400-byte
			// buffer and 800 hex characters.
			byte[] buffer = new byte[m_columnCount * sizeOfValue];
			int index, outputIndex;

			archive.Writer.WriteStartElement(s_rowsElementName);
			for (int row = 0; row < m_rowCount; ++row)
			{
				archive.Writer.WriteStartElement(s_rowElementName);

				for (int column = 0; column < m_columnCount; ++column)
				{
					// Elements are stored row-major, so the columns of a row are contiguous in the
					// element array.
					index = GetIndex(row, column);
					byte[] bytes = ushorts ? BitConverter.GetBytes(m_ushortValue[index])
						: BitConverter.GetBytes(m_floatValue[index]);
					outputIndex = column * sizeOfValue;
					for (int i = 0; i < bytes.Length; i++)
					{
						buffer[outputIndex + i] = bytes[i];
					}
				}

				archive.Writer.WriteBinHex(buffer, 0, buffer.Length);

				archive.Writer.WriteEndElement();
			}

			archive.Writer.WriteEndElement();
		}


		/// <summary>
		/// restores a cell.  This should only be called from within a transaction,
		/// and the transaction should be aborted on a restore failure
		/// </summary>
		/// <param name="archive"></param>
		/// <param name="restoreWhat"></param>
		/// <exception cref="InvalidRestoreFormat">thrown if restore is not in the correct notation.  
		/// </exception>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			XmlTextReader reader = archive.Reader as XmlTextReader;
			// Restore works only with an XmlTextReader, because the rows need
			// ReadElementContentAsBinHex. With any other reader, nothing is restored.
			if (reader == null)
			{
				return;
			}

			base.Restore(archive, restoreWhat);

			RestoreParameters(archive, restoreWhat);

			int rowCount = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_rowCountElementName));
			int elementCount = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_numPointsElementName));

			// Negative counts, or elements with no rows, are rejected before any allocation. A
			// remainder from elementCount / rowCount is dropped.
			if (rowCount < 0 || elementCount < 0 || (rowCount == 0 && elementCount != 0))
			{
				throw new XmlException("invalid matrix dimensions");
			}
			int columnCount = rowCount == 0 ? 0 : elementCount / rowCount;
			// This keeps columnCount * 4 bytes from overflowing int when the row buffer is
			// allocated.
			if (columnCount > int.MaxValue / sizeOfFloat)
			{
				throw new XmlException("invalid matrix dimensions");
			}

			ChangeReason cr = ChangeReason.NoChange;
			// A change in size is reported to DimensionsChanged subscribers along with the value
			// and recall reasons.
			if (SetDimensionsInternal(rowCount, columnCount, DataType) != SetVal.NoChange)
			{
				cr = ChangeReason.Change19;
			}

			// now loop through the array reading all of the values
			archive.Reader.ReadStartElement(s_rowsElementName);

			// The element type comes from the derived class, not from the file. A file saved with
			// the other type would be read with the wrong width.
			bool ushorts = DataType == typeof(ushort);
			int sizeOfValue = ushorts ? sizeOfUShort : sizeOfFloat;
			byte[] buffer = new byte[m_columnCount * sizeOfValue];
			int index;
			int inputIndex;

			for (int row = 0; row < m_rowCount; ++row)
			{
				reader.ReadElementContentAsBinHex(buffer, 0, buffer.Length);

				for (int column = 0; column < m_columnCount; ++column)
				{
					index = GetIndex(row, column);
					inputIndex = column * sizeOfValue;

					if (ushorts)
					{
						m_ushortValue[index] = BitConverter.ToUInt16(buffer, inputIndex);
					}
					else
					{
						m_floatValue[index] = BitConverter.ToSingle(buffer, inputIndex);
					}
				}
				reader.ReadElementContentAsBinHex(buffer, 0, buffer.Length);
			}
			archive.Reader.ReadEndElement();
		
			// Every restore counts as a value change and a recall, even when the dimensions stay
			// the same.
			cr |= ChangeReason.ValueChanged | ChangeReason.Change18;

			MatrixChanged(cr);
		}
		#endregion

		#region public methods and properties

		protected abstract Type DataType
		{
			get;
		}

		/// <summary>
		/// gets the dimensions of the matrix
		/// </summary>
		/// <param name="rowCount"></param>
		/// <param name="columnCount"></param>
		public void	GetDimensions(out int rowCount, out int columnCount)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				rowCount = m_rowCount;
				columnCount = m_columnCount;
			}
		}

		/*
		 * a "per sweep" result is an array of one element per trace element for the current sweep - it is
		 * the same size and is mainly used to transfer information between the signal processing measurements
		 * like Spectrogram and other measurements that use the Spectrogram data - AverageTimeTrace of power
		 * bands for example.  Note that if you're just displaying a trace on the display, and the value is
		 * changed while you're displaying it, you will see flickering in the display of the values - call GetLock
		 * to lock it between transactions to the value if this happens... or write a trace display that handles
		 * multi-sweep traces better.
		 */
		public void GetReferenceToValue(out ushort[] x)
		{
			CheckForLock();
			// The writable reference is withheld (null) while the cell is read-only. The read-only
			// variants below always hand out the live array.
			x = ReadOnly ? null : m_ushortValue;
		}

		public void GetReferenceToValue(out float[] x)
		{
			CheckForLock();
			x = ReadOnly ? null : m_floatValue;
		}

		public void GetReadOnlyReferenceToValue(out ushort[] x)
		{
			CheckForLock();
			x = m_ushortValue;
		}

		public void GetReadOnlyReferenceToValue(out float[] x)
		{
			CheckForLock();
			x = m_floatValue;
		}

		/// <summary>
		/// returns the element at the address - 
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public ushort GetUShortElement(int row, int column)
		{
			ushort val;
			using (ISDB.BeginImplicitTransaction())
			{
				// Bounds are checked against the current dimensions inside the transaction, so the
				// check and the read see the same state.
				if (!ValidAddress(row, column))
				{
					throw new ArgumentException("element dimensions out of range");
				}
				val = m_ushortValue[GetIndex(row, column)];
			}
			return val;
		}

		/// <summary>
		/// returns the element at the address - 
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public float GetFloatElement(int row, int column)
		{
			float val;
			using (ISDB.BeginImplicitTransaction())
			{
				if (!ValidAddress(row, column))
				{
					throw new ArgumentException("element dimensions out of range");
				}
				val = m_floatValue[GetIndex(row, column)];
			}
			return val;
		}

		/// <summary>
		/// returns a transaction lock for this cell
		/// </summary>
		/// <returns></returns>
		public IDisposable GetLock()
		{
			return ISDB.BeginTransaction();
		}

		/// <summary>
		/// clears the contents of the spectrum results
		/// </summary>
		public void	Clear()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				// A read-only cell keeps its data, and no change notification is raised.
				if (!ReadOnly)
				{
					if (DataType == typeof(ushort))
					{
						for (int i = 0; i < m_elementCount; ++i)
						{
							m_ushortValue[i] = 0;
						}
					}
					else if (DataType == typeof(float))
					{
						for (int i = 0; i < m_elementCount; ++i)
						{
							m_floatValue[i] = 0;
						}
					}
					MatrixChanged(ChangeReason.ValueChanged);
				}
			}
		}

		#region events

		public event EventHandler ValueChanged
		{
			add { addEvent(value, ChangeReason.ValueChanged); }
			remove { removeEvent(value, ChangeReason.ValueChanged); }
		}

		public event EventHandler DimensionsChanged
		{
			// DimensionsChanged and Recalled listen on the same ChangeReason values that
			// SetDimensions and Restore raise.
			add { addEvent(value, ChangeReason.Change19); }
			remove { removeEvent(value, ChangeReason.Change19); }
		}

		public event EventHandler Recalled
		{
			add { addEvent(value, ChangeReason.Change18); }
			remove { removeEvent(value, ChangeReason.Change18); }
		}

		#endregion

		#endregion //public methods and properties

		#region protected methods

		/// <summary>
		/// sets the dimensions of the matrix
		/// </summary>
		/// <param name="rowCount"></param>
		/// <param name="columnCount"></param>
		public SetVal	SetDimensions(int rowCount, int columnCount)
		{
			CheckForLock();
			using (ISDB.BeginImplicitTransaction())
			{
				SetVal retval = SetDimensionsInternal(rowCount, columnCount, DataType);
				// Notifies only when the row or column count actually changed.
				if (retval != SetVal.NoChange)
				{
					MatrixChanged(ChangeReason.Change19);
				}
				return retval;
			}
		}

		protected void SetValue(ushort[] val)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				// The array must match the current dimensions exactly. SetDimensions has to come
				// first.
				if (val.Length != m_elementCount)
				{
					throw new ArgumentException("must setup dimensions first");
				}
				if (!ReadOnly)
				{
					// Only one element array is kept. Storing ushort data drops any float array.
					m_floatValue = null;
					val.CopyTo(m_ushortValue, 0);
					// Data stored while the trace is disabled or invalid is marked Invalid rather
					// than Hold.
					if (TraceEnabled)
					{
						SetStatus(ResultStatus.ValidComplete);
					}
					else
					{
						SetStatus(ResultStatus.Invalid);
					}
					MatrixChanged(ChangeReason.ValueChanged);
				}
			}
		}

		protected void SetValue(
			float[] val, 
			int sourceColumnCount, 
			int sourceValidColumnCount, 
			int sourceFirstValidColumn, 
			int destinationFirstColumn)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (!ReadOnly)
				{
					m_ushortValue = null;
					if (TraceEnabled)
					{
						SetStatus(ResultStatus.ValidComplete);
					}
					else
					{
						SetStatus(ResultStatus.Invalid);
					}
					// The whole array is copied only when source and destination share the same
					// layout. Otherwise, a window of sourceValidColumnCount columns is copied per
					// row.
					if (sourceColumnCount == m_columnCount
						&& sourceFirstValidColumn == 0
						&& destinationFirstColumn == 0)
					{
						val.CopyTo(m_floatValue, 0);
					}
					else
					{
						for (int i = 0; i < m_rowCount; i++)
						{
							// Example: with 10 source columns, first valid column 2, and row 3,
							// copying starts at source index 32.
							int sourceIndex = (i * sourceColumnCount) + sourceFirstValidColumn;
							int destinationIndex = (i * m_columnCount) + destinationFirstColumn;
							Array.Copy(val, sourceIndex,
								m_floatValue, destinationIndex,
								sourceValidColumnCount);
						}
					}
					MatrixChanged(ChangeReason.ValueChanged);
				}
			}
		}

		protected bool ValidAddress(int row, int column)
		{
			return row >= 0 
				&& row < m_rowCount
				&& column >= 0 
				&& column < m_columnCount;
		}

		protected int GetIndex(int row, int column)
		{
			return row * m_columnCount + column;
		}

		protected void GetRowAndColumnForIndex(int index, out int row, out int col)
		{
			// Inverse of GetIndex. With 10 columns, index 47 gives row 4, column 7. The column
			// count must be nonzero.
			row = index / m_columnCount;
			col = index - (row * m_columnCount);
		}

		#endregion
		
		#region p to const for derived classes
		protected bool EndOfDerivedParameterRecall(CellArchive archive)
		{
			// Derived classes use this to stop reading their own parameters when the row-count
			// element is reached.
			return archive.Reader.Name == s_rowCountElementName;
		}
		#endregion

		#region private methods
		void Initialize()
		{
			m_cellType = s_saveType;
		}

		bool IsLocked()
		{
			return ISDB.TransactionActive;
		}

		void CheckForLock()
		{
		}

		SetVal SetDimensionsInternal(int rowCount, int columnCount, Type dataType)
		{
			SetVal retval = SetVal.NoChange;
			if (m_rowCount != rowCount)
			{
				m_rowCount = rowCount;
				retval = SetVal.OK;
			}
			if (m_columnCount != columnCount)
			{
				m_columnCount = columnCount;
				retval = SetVal.OK;
			}
			// The array is reallocated only when the element count changes. For example, going
			// from 2x6 to 3x4 keeps the old array and its contents.
			if (m_elementCount != m_rowCount * m_columnCount)
			{
				m_elementCount = m_rowCount * m_columnCount;
				if (dataType == typeof(ushort))
				{
					m_ushortValue = new ushort[m_elementCount];
				}
				else if (dataType == typeof(float))
				{
					m_floatValue = new float[m_elementCount];
				}
			}
			return retval;
		}

		void MatrixChanged(ChangeReason reason)
		{
			// Subscribers through the base Changed mechanism are notified before
			// ValueChangedEvent2.
			Changed(reason);

			changeReason cr = (changeReason)reason;
			if ((cr & changeReason.ValueChanged) != 0 && ValueChangedEvent2 != null)
			{
				ValueChangedEvent2(this, EventArgs.Empty);
			}
		}
		#endregion
	}

}
