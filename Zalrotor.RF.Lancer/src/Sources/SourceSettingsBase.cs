/*
 * Base for source settings held as a composite cell in the instrument state database, turning
 * changes of registered cells into calls to the subclass's CacheSettings. Cells added with
 * AddForSettingsChanged feed the "sc" flag cell. Its update caches settings at once unless a
 * BeginUpdate or BeginChangingSettings scope is open; in that case caching waits until the scope
 * is disposed. Cells added with AddForInternalSettingsChanged feed the "isc" cell, which raises
 * InternalSettingsChanged under the same deferral. CreateChildren must run before these
 * registrations, since it creates the cells they use.
 */
using System;

using System.Windows.Forms;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public abstract class SourceSettingsBase : CompositeCell, ISourceSettings, ISourceSettingsInternal
    {
		#region Private Members
		
	    /// <summary>
	    /// Returned by BeginUpdate for a using block. Construction increments the parent's update
	    /// count and Dispose decrements it, so update scopes nest; disposing twice decrements
	    /// twice.
	    /// </summary>
	    private class UpdateInProgress : IDisposable
	    {
		    private SourceSettingsBase m_parent;

		    public UpdateInProgress(SourceSettingsBase parent)
		    {
			    m_parent = parent;
			    
				if (m_parent != null) 
				{
					m_parent.BeginUpdateStarted();
				}
	        }
	        
		    public void Dispose()
		    {
				if (m_parent != null)
				{
					m_parent.BeginUpdateCompleted();
				}
		    }
	    }

        /// <summary>
        /// Returned by BeginChangingSettings. Unlike update scopes it sets a single flag, so when
        /// scopes overlap the first one disposed ends the deferral and caches, and later disposals
        /// do nothing.
        /// </summary>
        private class ChangeInProgress : IDisposable
        {
            private SourceSettingsBase m_parent;

            public ChangeInProgress(SourceSettingsBase parent)
            {
                m_parent = parent;

                if (m_parent != null)
                {
                    m_parent.BeginChangingSettingsStarted();
                }
            }

            public void Dispose()
            {
                if (m_parent != null)
                {
                    m_parent.BeginChangingSettingsCompleted();
                }
            }
        }
        
		/// <summary>
		/// Count of open update scopes; any value above zero defers caching and the internal-change
		/// event.
		/// </summary>
		private volatile int		m_updateInProgress;
        private bool                m_beginChangingSettingsInProgress;
        
        private MethodInvoker       m_endNotifyHandler;
        
		private BooleanCell 		m_settingsChanged;
        private BooleanCell         m_internalSettingsChanged;

        private EnumCell<ReanalysisState> m_reanalysis;

        /// <summary>
        /// Records that a change arrived during an update scope; consumed when the count drops to
        /// zero.
        /// </summary>
        private bool                m_pendingInternalSettingChange;
        /// <summary>
        /// Set when InternalSettingsChanged was held back; cleared only after the event actually
        /// fires.
        /// </summary>
        private bool                m_pendingInternalSettingsChangedEvent;
        
		public virtual event EventHandler InternalSettingsChanged;

        #endregion
        
        public SourceSettingsBase(InstrumentStateDatabase db, string name) : base(db, name)
        {
            m_endNotifyHandler = new MethodInvoker(OnEndNotify);
        }
		
		public IDisposable BeginUpdate()
		{
			return new UpdateInProgress(this);
		}

        

        public abstract string Type
        {
            get;
        }

        public abstract void CacheSettings(bool settingsChanged, out bool settingsCached, ref int settingsVersion);
        public IDisposable BeginChangingSettings()
        {
            return new ChangeInProgress(this);
        }

        /// <summary>
        /// Starts at -1 and changes only through CacheSettings' ref parameter.
        /// </summary>
        private int m_settingsVersion = -1;
        public int SettingsVersion
        {
            get { return m_settingsVersion; }
        }

        public IEnumParameter<ReanalysisState> Reanalysis
        {
            get
            {
                return m_reanalysis;
            }
        }

        public bool BeginUpdateInProgress
        {
            get
            {
                return m_updateInProgress > 0;
            }
        }

        /// <summary>
        /// With no subscribers it does nothing and returns false, so no pending event is recorded.
        /// Inside an update scope it only marks the event pending. Otherwise it marks the settings
        /// changed through AppearChanged, raises the event and returns true.
        /// </summary>
        public virtual bool FireInternalSettingsChanged()
        {
            bool fired = false;
	            
            if (InternalSettingsChanged != null)
            {
                if (BeginUpdateInProgress == false)
	            {
	                AppearChanged();

	                fired = true;
	                
	                InternalSettingsChanged(this, EventArgs.Empty);

                    m_pendingInternalSettingsChangedEvent = false;
	            }
	            else
	            {
	                m_pendingInternalSettingsChangedEvent = true;
	            }
            }

            return fired;
        }

		public void AddForSettingsChanged(Cell cell)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_settingsChanged.MakeDependentOn(cell);
            }
        }

        public void AddForInternalSettingsChanged(Cell cell)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_internalSettingsChanged.MakeDependentOn(cell);
                
                // The cell's own change no longer reaches its parent;
                // RemoveForInternalSettingsChanged sets NotifyParent back to true whatever it was
                // before.
                cell.NotifyParent = false;
            }
        }

        public void RemoveForInternalSettingsChanged(Cell cell)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_internalSettingsChanged.RemoveDependencyOn(cell);

                cell.NotifyParent = true;
            }
        }
        
        public virtual void AppearChanged()
        {
            m_settingsChanged.Value = true;
        }
        
        /// <summary>
        /// The three cells are neither savable nor defaultable, so they hold run-time state only;
        /// "sc" additionally does not notify this parent.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            
            m_internalSettingsChanged = new BooleanCell(this.ISDB, "isc", false, false);

            m_internalSettingsChanged.Savable = false;

            m_internalSettingsChanged.Touchable = false;

            m_internalSettingsChanged.Defaultable = false;

            m_internalSettingsChanged.UpdateFunction = UpdateInternalSettingsChanged;

            this.AddChild(m_internalSettingsChanged);
            
            m_settingsChanged = new BooleanCell(this.ISDB, "sc", false, false);

			m_settingsChanged.Savable = false;

			m_settingsChanged.Touchable = false;

			m_settingsChanged.Defaultable = false;

			m_settingsChanged.NotifyParent = false;

            m_settingsChanged.UpdateFunction = UpdateSettingsChanged;

            this.AddChild(m_settingsChanged);
            
            m_reanalysis = new EnumCell<ReanalysisState>(this.ISDB, "rean", ReanalysisState.Enabled, ReanalysisState.Enabled);
            
            m_reanalysis.Savable = false;

            m_reanalysis.Defaultable = false;

            this.AddChild(m_reanalysis);
        }
        
        /// <summary>
        /// Runs when "sc" updates: raises the flag, then tries to cache, which may be deferred.
        /// </summary>
        private void UpdateSettingsChanged(Cell _cell)
        {
            m_settingsChanged.Value = true;

            SettingHasChanged();
        }

        private void UpdateInternalSettingsChanged(Cell _cell)
        {
            FireInternalSettingsChanged();
        }
        
        private void BeginUpdateStarted()
        {
            m_updateInProgress++;
        }

        private void BeginUpdateCompleted()
        {
            // The decremented value is tested even if it went below zero. An extra Dispose
            // therefore still flushes pending work, and the count is reset to zero.
            int val = --m_updateInProgress;
            
            if (val < 0)
            {
                m_updateInProgress = 0;
            }

            // Example: with two nested BeginUpdate scopes the count goes 1, 2, then 1 on the inner
            // Dispose with nothing flushed. The outer Dispose brings it to 0, caches any deferred
            // change and then raises any deferred event, unless a changing-settings scope is still
            // open.
            if (val <= 0 && m_beginChangingSettingsInProgress == false)
            {
                if (m_pendingInternalSettingChange == true)
                {
                    m_pendingInternalSettingChange = false;

                    _CacheSettings();
                }

                if (m_pendingInternalSettingsChangedEvent == true)
                {
                    FireInternalSettingsChanged();
                }
            }
        }

        private void BeginChangingSettingsStarted()
        {
            m_beginChangingSettingsInProgress = true;
        }

        private void BeginChangingSettingsCompleted()
        {
            // Caches whether or not any change arrived in the scope, then raises a held-back
            // internal event; FireInternalSettingsChanged defers again if an update scope is still
            // open.
            if (m_beginChangingSettingsInProgress)
            {
                m_beginChangingSettingsInProgress = false;

                _CacheSettings();

                if (m_pendingInternalSettingsChangedEvent == true)
                {
                    FireInternalSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Returns true only when CacheSettings ran now. Inside an update scope the change is
        /// recorded for later. Inside only a changing-settings scope nothing is recorded, because
        /// that scope caches on Dispose anyway.
        /// </summary>
        public bool SettingHasChanged()
        {
            bool cached = false;
            
            if (BeginUpdateInProgress == false)
            {
                if (m_beginChangingSettingsInProgress == false)
                {
                    _CacheSettings();

                    cached = true;
                }
            }
            else
            {
                m_pendingInternalSettingChange = true;
            }

            return cached;
            
        }

        private void OnEndNotify()
        {
            _CacheSettings();
        }

        protected void _CacheSettings()
        {
            bool settingsCached;

            // The subclass gets the current "sc" flag and may update the version by reference. The
            // flag is cleared only when the subclass reports the settings as cached, so a refused
            // cache passes true again on the next call.
            CacheSettings(m_settingsChanged.Value, out settingsCached, ref m_settingsVersion);

            if (settingsCached)
            {
                m_settingsChanged.Value = false;
            }
        }
    }
}
