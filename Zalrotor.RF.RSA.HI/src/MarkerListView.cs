/*
 * Shows marker readouts, one row per enabled marker. Columns are the marker label, each X domain,
 * then each measurement's Y value and the extended results marked for the table, with a Δ column
 * after each when the marker mode is not Absolute. The markerXDomains grid, indexed by domain and
 * marker number, records which source supplies each X cell; UpdateMarkerXDomains fills it from the
 * active measurement, then the other measurements, then the markers' own X values, and then
 * rebuilds the rows. Mode and enabled changes rebuild rows, value and security level changes
 * rewrite cells in place, and each value passes through the redactor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
	[ToolboxBitmap(typeof(ListView))]
	public class MarkerListView : HI.DoubleBufferedListView
	{
		/// <summary>
		/// Grid of X sources as [domain index, marker number]; a null entry yields an empty cell.
		/// It is allocated in the constructor with the domain and marker counts at that moment.
		/// </summary>
		private IMarkerXDomain[,] markerXDomains;
		/// <summary>
		/// Measurement whose X values take priority in every domain; it is null until
		/// SetActiveMeasurement is called.
		/// </summary>
		private string activeMeasurement;
		private IMarkers markers;

		public MarkerListView(IMarkers markers)
		{
			this.MultiSelect = false;
			this.FullRowSelect = true;
			this.View = System.Windows.Forms.View.Details;
			this.markers = markers;
			// This runs before markerXDomains is allocated, so GetMarkerXDomain returns null here
			// and rows get empty x cells until UpdateMarkerXDomains runs.
			this.UpdateMarkerList();
			// notifyHelper collects every subscription so Dispose can release them together;
			// Initialize is called only after all of them are added.
			this.notifyHelper.Add(markers.Mode, "ValueChanged", new EventHandler(this.Mode_ValueChanged), true);
			foreach (IMarkerParameter marker in markers.Markers)
			{
				this.notifyHelper.Add(marker, "EnabledChanged", new EventHandler(this.mp_EnabledChanged), true);
			}
			markerXDomains = new IMarkerXDomain[markers.XDomains.Length, markers.Markers.Length];
			ClearMarkerXDomains();
			this.notifyHelper.Add(redactor, "SecurityLevelChanged", new EventHandler(this.redactor_SecurityLevelChanged),
			 true);
			this.notifyHelper.Initialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.notifyHelper.Dispose();
                redactor.Dispose();
            }
			base.Dispose(disposing);
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wPar, IntPtr lPar);
		IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
		/// <summary>
		/// One flag per column index, so at most 50 columns can be tracked. A true flag means the
		/// column is still at its default width and will be widened by its first non-empty text.
		/// </summary>
		bool[] resizeColumn = new bool[50];
		MarkerXValue tempXValue = new MarkerXValue(MarkerX.Frequency);
		/// <summary>
		/// Every value cell passes through RedactString; its SecurityLevelChanged event refreshes
		/// all rows.
		/// </summary>
		Redactor redactor = new Redactor();

		#region Public Methods

		/// <summary>
		/// Columns are rebuilt before the X grid and rows so the new measurement's cells line up
		/// with their headers; change events for it are subscribed afterwards.
		/// </summary>
		public void AddMeasurement(string measurement)
		{
			ConfigureColumns();
			UpdateMarkerXDomains();
			SubscribeChangedEvents(measurement);
		}

		public void RemoveMeasurement(string measurement)
		{
			UnsubscribeChangedEvents(measurement);
			ConfigureColumns();
			UpdateMarkerXDomains();
		}

		public void SetActiveMeasurement(string measurement)
		{
			this.activeMeasurement = measurement;
			UpdateMarkerXDomains();
		}

		#endregion

		#region Private Methods

		// This has to be called in a few places or MarkerListView will not get X display units.
		private void UpdateMarkerXDomains()
		{
			// Clearing first lets the forced pass for the active measurement and the unforced
			// passes for the others start from empty slots.
			ClearMarkerXDomains();
			if (null != this.activeMeasurement)
			{
				SetMarkerXDomains(this.activeMeasurement, true);
			}

			// Other measurements fill only domains the active one left empty; UpdateMarkerList
			// then rebuilds the rows from the new grid.
			SetMarkerXDomains();

			UpdateMarkerList();
		}

		private void ClearMarkerXDomains()
		{
			for (int xIndex = 0; xIndex < markers.XDomains.Length; ++xIndex)
			{
				for (int markerIndex = 0; markerIndex < markers.Markers.Length; ++markerIndex)
				{
					this.markerXDomains[xIndex, markerIndex] = null;
				}
			}
		}

		private IMarkerXDomain GetMarkerXDomain(int domainIndex, int markerIndex)
		{
			return (null != this.markerXDomains) ? this.markerXDomains[domainIndex, markerIndex] : null;
		}

		/// <summary>
		/// For each domain that is forced or still empty for marker 0, copies every marker's X
		/// object from this measurement, provided the reference marker's X for that domain yields
		/// strings. If the domain is still empty after that, it falls back to each marker's own Xs
		/// entry, so a measurement handled later can no longer claim that domain. Emptiness is
		/// judged by marker 0 alone.
		/// </summary>
		private void SetMarkerXDomains(string measurement, bool force)
		{
			for (int xIndex = 0; xIndex < markers.XDomains.Length; ++xIndex)
			{
				if (force || null == GetMarkerXDomain(xIndex, 0))
				{
					IMarkerParameter marker = markers.ReferenceMarker;

					if (null != marker)
					{
						IMeasurementMarkerParameter mMarker = marker.GetMeasurementMarker(measurement);

						if (null != mMarker)
						{
							string[] strings = mMarker.X[markers.XDomains[xIndex]].ToStrings(MarkerAttribute.MarkerX);

							if (null != strings)
							{
								for (int index = 0; index < markers.Markers.Length; ++index)
								{
									marker = markers.Markers[index];

									if (null != marker)
									{
										mMarker = marker.GetMeasurementMarker(measurement);

										if (null != mMarker)
										{
											this.markerXDomains[xIndex, index] = mMarker.X[markers.XDomains[xIndex]];
										}
									}
								}
							}
						}
					}

					if (null == GetMarkerXDomain(xIndex, 0))
					{
						for (int index = 0; index < markers.Markers.Length; ++index)
						{
							marker = markers.Markers[index];

							if (null != marker)
							{
								this.markerXDomains[xIndex, index] = marker.Xs[markers.XDomains[xIndex]];
							}
						}
					}
				}
			}
		}

		private void SetMarkerXDomains()
		{
			foreach (string measurement in this.markers.Measurements)
			{
				if (measurement != this.activeMeasurement)
				{
					SetMarkerXDomains(measurement, false);
				}
			}
		}

		private void UpdateMarkerList()
		{
			// Rows are rebuilt from scratch. Null or disabled markers get no row, and each row's
			// Tag holds its marker so UpdateMarkerData and selection can find it. An exception
			// from Items.Add is swallowed, which leaves that marker without a row.
			this.Items.Clear();

			foreach (IMarkerParameter marker in this.markers.Markers)
			{
				if (null != marker && marker.Enabled)
				{
					var item = CreateLVItem(marker);

					if (null != item)
					{
						item.Tag = marker;
						try
						{
							this.Items.Add(item);
						}
						catch
						{ }
					}
				}
			}
		}

		// This method configures the columns and avoids the blinking effect
		private void ConfigureColumns()
		{
			// These lines are neccessary to dispose the graphics resource that is leaking when
			// the control is disposed. I have compared this code against the Microsoft supplied
			// ColumnHeaderCollection override and they match processing the collection. I'd really
			// like to know why this is neccessary and why Microsoft does not clean these particular
			// headers up in the column collection dispose.
			foreach (ColumnHeader col in this.Columns)
			{
				col.Dispose();
			}
			this.Columns.Clear();
			// The header sequence must match the order in which CreateLVItem adds sub-items, or
			// values land under the wrong headers: label, then value and Δ for each domain, then Y
			// and Δ for each measurement, then extended results and their Δ. Only the label column
			// keeps a fixed width of 55; every other column starts at 75 and is flagged for one
			// resize.
			AddColumnHeader("Marker", 55);
			resizeColumn[0] = false;

			foreach (IXDomainDescription domain in this.markers.XDomains)
			{
				AddColumnHeader(domain.Description);
                if (this.markers.Mode.Value != MarkerMode.Absolute)
                    AddColumnHeader('Δ' + " " + domain.Description);
            }

			foreach (string measurement in this.markers.Measurements)
			{
				// Measurement columns follow the reference marker, so a measurement the reference
				// marker has no measurement marker for gets no columns.
				IMeasurementMarkerParameter marker = this.markers.ReferenceMarker.GetMeasurementMarker(measurement);

				if (null != marker)
				{
					// If the marker wants to default to NOT including its
					// results in the table, don't include it.  Otherwise,
					// add it as usual.
					if (marker.Extension == null || !marker.Extension.IgnoreBuiltinResults)
					{
						// The header text comes from the analysis catalogue and is null if no view
						// matches the identifier.
						string name = GetMeasurementDisplayName(marker.Measurement);
						AddColumnHeader(name);
                        if (this.markers.Mode.Value != MarkerMode.Absolute)
                            AddColumnHeader('Δ' + " " + name);
					}
					if (marker.Extension != null)
					{
						foreach (IExtendedMarkerResult er in marker.Extension.ExtendedResults)
						{ 
							if (er.ShowInTable)
							{
								AddColumnHeader(er.Name);
                                if (this.markers.Mode.Value != MarkerMode.Absolute && er.SupportsDelta)
                                    AddColumnHeader('Δ' + " " + er.Name);
							}
						}
					}
				}
			}
		}

		private int AddColumnHeader(string text, int width)
		{
			ColumnHeader col = new ColumnHeader();
			col.Text = text;
			col.Width = width;
			return this.Columns.Add(col);
		}

		private void AddColumnHeader(string text)
		{
			int index = AddColumnHeader(text, 75);
			// Flags the column for the one-time widening in ResizeColumn; the index must stay
			// below 50.
			resizeColumn[index] = true;
		}

		private void SubscribeChangedEvents(string measurement)
		{
			this.SubscribeUnsubscribeChangedEvents(measurement, true);
		}

		private void UnsubscribeChangedEvents(string measurement)
		{
			this.SubscribeUnsubscribeChangedEvents(measurement, false);
		}

		private void SubscribeUnsubscribeChangedEvents(string measurement, bool subscribe)
		{
			// The same two delegates are used for adding and removing; delegate equality on target
			// and method lets a removal match the earlier subscription.
			EventHandler xValueChanged = new EventHandler(this.mmp_XValueChanged);
			EventHandler yValueChanged = new EventHandler(this.mmp_YValueChanged);

			foreach (IMarkerParameter marker in this.markers.Markers)
			{
				if (null != marker)
				{
					IMeasurementMarkerParameter mMarker = marker.GetMeasurementMarker(measurement);

					if (null != mMarker)
					{
						if (subscribe)
						{
							mMarker.XValueChanged += xValueChanged;
							mMarker.YValueChanged += yValueChanged;
						}
						else
						{
							mMarker.XValueChanged -= xValueChanged;
							mMarker.YValueChanged -= yValueChanged;
						}
					}
				}
			}
		}

		/// <summary>
		/// This method gets the name of the measurement from the Analysis dll so will be what is seen on the UI.
		/// </summary>
		/// <param name="measurementId"></param>
		/// <returns></returns>
		private string GetMeasurementDisplayName(string measurementId)
		{
			string measurementName = null;

			// Every analysis and view is searched, and a later match overwrites an earlier one;
			// null is returned when nothing matches.
			foreach (IAnalysisMeasurementsInformation measurement in RSASystem.System.Analyses.AvailableAnalyses)
			{
				foreach (IMeasurementViewInformation info in measurement.MeasurementViews)
				{
					if (info.MeasurementIdentifier == measurementId)
					{
						measurementName = info.DisplayName;
					}
				}
			}

			return measurementName;
		}

		private void UpdateMarkerData(IMarkerParameter marker)
		{
			// Hidden lists skip updates; OnVisibleChanged refreshes every marker when the list is
			// shown again.
			if (!this.Visible || marker == null)
				return;

			for (int index = 0; index < this.Items.Count; ++index)
			{
				var storedMarker = this.Items[index].Tag as IMarkerParameter;

				// Rows are matched by MarkerLabel, not by reference, and only the first matching
				// row is updated.
				if (storedMarker.MarkerLabel == marker.MarkerLabel)
				{
					var item = CreateLVItem(marker);

					if (null != item)
					{
						// Only text is copied into the existing sub-items, up to the row's own
						// count, so extra cells in the new item are ignored. An exception on one
						// cell is caught and the loop moves on to the next.
						for (int i = 0; i < this.Items[index].SubItems.Count; ++i)
						{
							try
							{
								this.Items[index].SubItems[i].Text = item.SubItems[i].Text;
								if (resizeColumn[i])
								{
									ResizeColumn(i, item.SubItems[i].Text);
								}
							}
							catch (Exception ex)
							{
								string sMsg = ex.Message;
							}
						}

						break;
					}
				}
			}
		}

		private void ResizeColumn(int index, string text)
		{
			ColumnHeader header = this.Columns[index];
			if (text != string.Empty)
			{
				// The width is 8 pixels per character of the longer of the text and the header
				// plus 2. For example, text "1.234 GHz" (9) under "Frequency" (9) gives max(9, 11)
				// = 11, so 88 pixels. The flag is then cleared so later values do not resize the
				// column; empty text leaves the flag set.
				int widthInChars = Math.Max(text.Length, header.Text.Length + 2);
				header.Width = widthInChars * 8;
				resizeColumn[index] = false;
			}
		}

		private ListViewItem CreateLVItem(IMarkerParameter marker)
		{
			var retVal = new ListViewItem(marker.MarkerLabel);

			AddXSubItems(marker, retVal);
			AddYSubItems(marker, retVal);

			return retVal;
		}

		private void AddXSubItems(IMarkerParameter marker, ListViewItem item)
		{
			int xIndex = 0;
			foreach (IXDomainDescription xDomain in this.markers.XDomains)
			{
				// X cells are looked up by MarkerNumber, so marker numbers must lie within 0 to
				// Markers.Length - 1.
				AddXSubItem(item, this.GetMarkerXDomain(xIndex, marker.MarkerNumber), xDomain, MarkerAttribute.MarkerX);
                if (this.markers.Mode.Value != MarkerMode.Absolute)
                {
                    // The reference marker gets an empty Δ cell, which keeps the later cells
                    // aligned with their headers.
                    if (!marker.Reference)
                        AddXSubItem(item, this.GetMarkerXDomain(xIndex, marker.MarkerNumber), xDomain, MarkerAttribute.MarkerDeltaX);
                    else
                        item.SubItems.Add("");
                }
				xIndex++;
			}
		}

		private void AddXSubItem(ListViewItem item, IMarkerXDomain xDomain, IXDomainDescription domain,
		 MarkerAttribute attribute)
		{
			// A missing domain adds an empty cell, so later cells stay under their headers.
			if (null == xDomain)
			{
				item.SubItems.Add(string.Empty);
				return;
			}

			string[] strings = xDomain.ToStrings(attribute);

			if (null != strings)
			{
				// The first two strings are joined with a space before redaction.
				item.SubItems.Add(redactor.RedactString(strings[0] + ' ' + strings[1]));
			}
			else
			{
				item.SubItems.Add(string.Empty);
			}
		}

		private void AddYSubItems(IMarkerParameter marker, ListViewItem item)
		{
			MarkerMode mode = this.markers.Mode.Value;
			bool srcIsRef = marker.Reference;

			foreach (string measurement in this.markers.Measurements)
			{
				IMeasurementMarkerParameter mMarker = marker.GetMeasurementMarker(measurement);
				string[] strings;

				if (null != mMarker)
				{
					// If the marker wants to default to NOT including its
					// results in the table, don't include it.  Otherwise,
					// add it as usual.
					if (mMarker.Extension == null || !mMarker.Extension.IgnoreBuiltinResults)
					{
						strings = mMarker.ToStrings(MarkerAttribute.MarkerY);

						if (null != strings)
						{
							item.SubItems.Add(redactor.RedactString(strings[0] + ' ' + strings[1]));
						}
						else
						{
							item.SubItems.Add(string.Empty);
						}

						if (MarkerMode.Absolute != mode)
						{
							if (!srcIsRef)
							{
								strings = mMarker.ToStrings(MarkerAttribute.MarkerDeltaY);

								if (null != strings)
								{
									item.SubItems.Add(redactor.RedactString(strings[0] + ' ' + strings[1]));
								}
								else
								{
									item.SubItems.Add(string.Empty);
								}
							}
							else
							{
								item.SubItems.Add("");
							}
						}
					}

					if (mMarker.Extension != null)
					{
						foreach (IExtendedMarkerResult er in mMarker.Extension.ExtendedResults)
						{
							if (er.ShowInTable)
							{
								strings = er.ToString(ExtendedMarkerResultAttribute.Value);

								// An extended result whose strings are null adds no cell, whereas
								// a built-in value in that case adds an empty one.
								if (null != strings)
								{
									item.SubItems.Add(redactor.RedactString(strings[0] + ' ' + strings[1]));
								}

								if ((MarkerMode.Absolute != mode) && er.SupportsDelta)
								{
									if (!srcIsRef)
									{
										strings = er.ToString(ExtendedMarkerResultAttribute.DeltaValue);

										if (null != strings)
										{
											item.SubItems.Add(redactor.RedactString(strings[0] + ' ' + strings[1]));
										}
									}
									else
									{
										item.SubItems.Add("");
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// A mode change adds or removes the Δ columns, so both headers and rows are rebuilt.
		/// </summary>
		private void Mode_ValueChanged(object sender, EventArgs e)
		{
			ConfigureColumns();
			UpdateMarkerList();
		}

		private void mmp_XValueChanged(object sender, EventArgs e)
		{
			// If the sender is not an IMarkerParameter, the cast gives null and UpdateMarkerData
			// does nothing.
			IMarkerParameter marker = sender as IMarkerParameter;
			UpdateMarkerData(marker);
		}

		private void mmp_YValueChanged(object sender, EventArgs e)
		{
			IMarkerParameter marker = sender as IMarkerParameter;
			UpdateMarkerData(marker);
		}

		/// <summary>
		/// Enabling or disabling a marker changes which rows exist, so the whole list is rebuilt.
		/// </summary>
		private void mp_EnabledChanged(object sender, EventArgs e)
		{
			UpdateMarkerList();
		}

		/// <summary>
		/// Rewrites every row's cells so their values pass through RedactString at the new level.
		/// </summary>
		private void redactor_SecurityLevelChanged(object sender, EventArgs e)
		{
			foreach (IMarkerParameter marker in markers.Markers)
			{
				UpdateMarkerData(marker);
			}
		}

		#endregion

		#region non-Browsable and dummy Properties
		/// <summary>
		/// Hidden from the designer's property grid; the constructor sets these values.
		/// </summary>
		[Browsable(false)]
		new public bool MultiSelect
		{
			get
			{
				return base.MultiSelect;
			}
			set
			{
				base.MultiSelect = value;
			}
		}

		[Browsable(false)]
		new public bool FullRowSelect
		{
			get
			{
				return base.FullRowSelect;
			}
			set
			{
				base.FullRowSelect = value;
			}
		}

		[Browsable(false)]
		new public View View
		{
			get
			{
				return base.View;
			}
			set
			{
				base.View = value;
			}
		}

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (this.SelectedIndices.Count != 0)
            {
                // Rows list only enabled markers, so the row's Tag names its marker.
                IMarkerParameter marker = this.Items[this.SelectedIndices[0]].Tag as IMarkerParameter;

                if (null != marker)
                {
                    marker.Activate();
                }
            }

            base.OnSelectedIndexChanged(e);
        }

		protected override void OnVisibleChanged(EventArgs e)
		{
			if (this.Visible)
			{
				foreach (IMarkerParameter marker in this.markers.Markers)
				{
					this.UpdateMarkerData(marker);
				}
			}
			base.OnVisibleChanged(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Ctrl+C copies before the base handler sees the key.
			if (e.KeyCode == Keys.C && e.Control)
			{
				this.CopyItems();
			}
			base.OnKeyDown(e);
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			CopyItems();
		}

		#endregion

		private void CopyItems()
		{
			// Only the first selected row is copied, because the loop stops there. Cells are
			// tab-separated in on-screen column order, columns the row lacks give empty text, and
			// no line break is added.
			string clipboardText = "";
			int[] Order = this.GetColumnOrder();
			for (int i = 0; i < this.Items.Count; ++i)
			{
				if (this.Items[i].Selected)
				{
					string rowText = "";
					ListViewItem.ListViewSubItemCollection sub = this.Items[i].SubItems;
					for (int j = 0; j < Order.Length; ++j)
					{
						if (j > 0)
							rowText += "\t";
						int Index = Order[j];
						string subItemText;
						if (Index < sub.Count)
							subItemText = sub[Index].Text;
						else
							subItemText = "";
						rowText += subItemText;
					}
					clipboardText += rowText;
					break;
				}
			}

			Clipboard.SetDataObject(clipboardText);
		}

		public int[] GetColumnOrder()
		{
			// Without the native list view (not Windows), the order comes from the columns.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				int[] byDisplay = new int[this.Columns.Count];
				foreach (ColumnHeader column in this.Columns)
					byDisplay[column.DisplayIndex] = column.Index;
				return byDisplay;
			}
			// First we allocate the memory for storing the order of columns

			IntPtr arrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * this.Columns.Count);
			// Send Message
			IntPtr returnValue = SendMessage(this.Handle, 0x1000 + 59, new IntPtr(this.Columns.Count), arrayPtr);
			if (returnValue.ToInt32() == 0)
			{
				// Dont forget to free the memory...
				Marshal.FreeHGlobal(arrayPtr);
				return null;
			}
			int[] order = new int[this.Columns.Count];

			// Copy the result back
			Marshal.Copy(arrayPtr, order, 0, this.Columns.Count);
			// Free the memory...
			Marshal.FreeHGlobal(arrayPtr);

			return order;
		}
	}
}
