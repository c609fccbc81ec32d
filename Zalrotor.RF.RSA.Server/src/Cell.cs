/*
 * The base settings-tree node: at construction it takes default flags and registers itself with
 * its database, and every later change goes through Changed, which records it and may forward a
 * ChildChanged change up the parent chain. Dependencies are held as two mirrored lists, one on
 * each side of the link, which MakeDependentOn and RemoveDependencyOn always edit together. Client
 * handlers are stored with the reason flags they asked for and the client that added them, and
 * NotifyClients uses those to dispatch. Saving is split between Save, which opens an element, and
 * EndSave, which closes it. Dispose unlinks both sides of the dependency graph before it announces
 * the disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Named node of the settings tree kept by the InstrumentStateDatabase.  A change is recorded in
    /// the current transaction; dependants are updated and clients notified when it ends.
    /// </summary>
    public abstract partial class Cell : RemotableObject, IParameter
    {
        /// <summary>
        /// These are returned through ValueElementName and UnitsElementName so derived cells write
        /// saved values under fixed element names.
        /// </summary>
        private const string s_valueElementName = "Value";
        private const string s_unitsElementName = "Units";

        private InstrumentStateDatabase m_isdb;
        private string m_name;
        private string m_shortName;
        private string m_longName;
        private CompositeCell m_parent;
        /// <summary>
        /// m_dependents and m_dependees mirror each other: a link from A to B is listed in B's
        /// m_dependents and in A's m_dependees, and each method that edits one list also edits the
        /// other.
        /// </summary>
        private List<Cell> m_dependents = new List<Cell>();
        private List<Cell> m_dependees = new List<Cell>();
        /// <summary>
        /// Each entry pairs the reason flags a handler was added for with the handler and its
        /// client; the same handler may appear once per reason. Every access locks the list itself.
        /// </summary>
        private List<KeyValuePair<ChangeReason, ClientHandler>> m_handlers = new List<KeyValuePair<ChangeReason, ClientHandler>>();
        private bool m_disposed;
        private EventHandler m_disposed2;

        /// <summary>
        /// Derived cells overwrite this; it becomes the element name in WriteStartCell and is shown
        /// by the hierarchy dump.
        /// </summary>
        protected string m_cellType = "Cell";

        /// <summary>
        /// Keeps the registering client next to its handler so NotifyClients can call the handler
        /// through that client's Delegator.
        /// </summary>
        private class ClientHandler
        {
            public EventHandler Handler;
            public ClientContext Client;
        }

        /// <summary>
        /// Defaults are set before db.Register, but the call still runs before any derived
        /// constructor body, so the database gets a cell whose subclass fields are not yet
        /// initialised.
        /// </summary>
        protected Cell(InstrumentStateDatabase db, string name)
        {
            m_isdb = db;
            m_name = name;
            Savable = true;
            Defaultable = true;
            Touchable = true;
            ConstraintPriority = NotifyPriority.StatePriority;
            SaveSubsetMembership = SaveSubset.All;
            db.Register(this);
        }

        #region Properties
        public InstrumentStateDatabase ISDB
        {
            get { return m_isdb; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string CellTypeName
        {
            get { return m_cellType; }
        }

        protected string ValueElementName
        {
            get { return s_valueElementName; }
        }

        protected string UnitsElementName
        {
            get { return s_unitsElementName; }
        }

        public bool Savable { get; set; }
        public bool Defaultable { get; set; }
        public bool Touchable { get; set; }
        public virtual bool ReadOnly { get; set; }

        /// <summary>
        /// Every set notifies clients, even when the value stays the same.
        /// </summary>
        public bool AlwaysChanged { get; set; }

        public NotifyPriority ConstraintPriority { get; set; }

        /// <summary>
        /// Clients of higher priority cells are notified first.
        /// </summary>
        public NotifyPriority ClientNotifyPriority
        {
            get { return ConstraintPriority; }
        }

        public virtual SaveSubset SaveSubsetMembership { get; set; }

        public CompositeCell Parent
        {
            get { return m_parent; }
            internal set { m_parent = value; }
        }

        internal List<Cell> Dependents
        {
            get { return m_dependents; }
        }

        public string ShortName
        {
            // The names fall back in a chain: with neither display name set, both ShortName and
            // LongName return Name, e.g. "Span".
            get { return m_shortName ?? m_name; }
        }

        public string LongName
        {
            get { return m_longName ?? ShortName; }
        }

        public bool Disposed
        {
            get { return m_disposed; }
        }

        public event EventHandler Disposed2
        {
            add { m_disposed2 += value; }
            remove { m_disposed2 -= value; }
        }
        #endregion

        public string PathName()
        {
            // Builds the path recursively from the root, e.g. a cell "Center" under "Span" under
            // "Root" gives "Root.Span.Center".
            return m_parent == null ? m_name : m_parent.PathName() + "." + m_name;
        }

        public void SetDisplayAttributes(string shortName, string longName)
        {
            m_shortName = shortName;
            m_longName = longName;
        }

        public virtual void SetDisplayAttributes(DisplayAttributes attributes)
        {
            // A null argument leaves the current display names unchanged.
            if (attributes != null)
            {
                SetDisplayAttributes(attributes.ShortName, attributes.LongName);
            }
        }

        public virtual void SetUnitsPrefix(MetricPrefix prefix) { }
        public virtual void SetRoundMode(RoundMode mode) { }
        public virtual void SetNumberRoundingDigits(int numDigits) { }
        public virtual void SetToStringsOnlyRounding(bool round) { }

        #region Changes and dependencies
        public void Changed(ChangeReason reason)
        {
            Changed(null, reason);
        }

        /// <summary>
        /// Records the change in the current transaction (one is opened if none is active).
        /// </summary>
        public void Changed(object userData, ChangeReason reason)
        {
            using (m_isdb.BeginImplicitTransaction())
            {
                m_isdb.RecordChange(this, userData, reason);
                // The parent's own Changed call can in turn notify its parent, so one change may
                // climb several levels, all inside the transaction opened here.
                if (m_parent != null && (m_parent.NotifiesOnChildChange || NotifyParent))
                {
                    m_parent.Changed(ChangeReason.ChildChanged);
                }
            }
        }

        /// <summary>
        /// Update is called at the end of each transaction in which a cell this cell depends on changed.
        /// </summary>
        public void MakeDependentOn(Cell dependee)
        {
            // Only the dependee's list is checked, which is enough because both lists are always
            // edited together. A null dependee is ignored.
            if (dependee != null && !dependee.m_dependents.Contains(this))
            {
                dependee.m_dependents.Add(this);
                m_dependees.Add(dependee);
            }
        }

        public void MakeDependentOn(IParameter dependee)
        {
            // Parameters that are not cells are ignored, so no link is made.
            Cell c = dependee as Cell;
            if (c != null)
            {
                MakeDependentOn(c);
            }
        }

        public void RemoveDependencyOn(Cell dependee)
        {
            if (dependee == null)
            {
                return;
            }
            // List.Remove drops only the first occurrence and does nothing if the cell is absent,
            // so removing a link that does not exist is harmless.
            dependee.m_dependents.Remove(this);
            m_dependees.Remove(dependee);
        }

        public virtual void Update()
        {
            // Without an UpdateFunction, Update does nothing unless a subclass overrides it.
            if (UpdateFunction != null)
            {
                UpdateFunction(this);
            }
        }

        public virtual void Touch()
        {
            // Records a ValueChanged change without touching the value, so dependents and clients
            // are processed as if it had changed; cells that are not Touchable ignore this.
            if (Touchable)
            {
                Changed(ChangeReason.ValueChanged);
            }
        }

        protected void addEvent(EventHandler handler, ChangeReason reason)
        {
            ClientHandler h = new ClientHandler();
            h.Handler = handler;
            // The client is taken from the calling context at registration, so later notifications
            // go back to whoever subscribed.
            h.Client = ClientContext.ClientID;
            lock (m_handlers)
            {
                m_handlers.Add(new KeyValuePair<ChangeReason, ClientHandler>(reason, h));
            }
        }

        protected void removeEvent(EventHandler handler, ChangeReason reason)
        {
            lock (m_handlers)
            {
                // The match needs the exact reason value, so a handler added for a combination of
                // flags must be removed with that same combination; only the first match is
                // removed.
                int i = m_handlers.FindIndex(p => p.Key == reason && p.Value.Handler == handler);
                if (i >= 0)
                {
                    m_handlers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Calls the handlers registered for any of the reasons, each on its client's thread.
        /// </summary>
        public virtual void NotifyClients(object userData, ChangeReason reason, SetVal setVal)
        {
            KeyValuePair<ChangeReason, ClientHandler>[] handlers;
            lock (m_handlers)
            {
                // Handlers are called on a copy, outside the lock, so a handler can add or remove
                // handlers without deadlocking or changing the list mid-loop.
                handlers = m_handlers.ToArray();
            }
            // One args object, carrying the originating client, transaction id and restore state,
            // is shared by every handler called for this change.
            ClientNotifyArgs args = new ClientNotifyArgs(m_isdb.OriginatingClient, userData, setVal, m_isdb.TransactionId, m_isdb.Restoring);
            foreach (KeyValuePair<ChangeReason, ClientHandler> p in handlers)
            {
                // A handler runs when its registered flags share any bit with the reason, so one
                // added for several reasons fires for each of them.
                if ((p.Key & reason) != 0)
                {
                    ClientContext client = p.Value.Client;
                    // The call is made directly when there is no client, no delegator, or the
                    // notifying thread already belongs to that client; otherwise BlindInvoke
                    // passes it through the client's Delegator.
                    if (client == null || client.Delegator == null || client.Equals(ClientContext.ClientID))
                    {
                        p.Value.Handler(this, args);
                    }
                    else
                    {
                        client.Delegator.BlindInvoke(p.Value.Handler, new object[] { this, args });
                    }
                }
            }
        }

        /// <summary>
        /// Merges the user data of two changes of one transaction; the later one wins.
        /// </summary>
        public virtual object CombineUserData(object first, object second)
        {
            return second;
        }
        #endregion

        #region Save, restore and defaults
        /// <summary>
        /// Writes the start element of the cell; EndSave closes it.
        /// </summary>
        public virtual void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // Only the start element is written; derived cells add their content, and the caller
            // must follow with EndSave or the XML stays unbalanced.
            WriteStartCell(archive);
        }

        private void WriteStartCell(CellArchive archive)
        {
            archive.Writer.WriteStartElement(m_cellType);
            archive.Writer.WriteAttributeString(CellArchive.NameAttribute, m_name);
        }

        /// <summary>
        /// Writes the start element of the cell with further attributes.
        /// </summary>
        protected void Save(CellArchive archive, SaveSubset saveWhat, params StringTuple[] attributes)
        {
            WriteStartCell(archive);
            // Each tuple becomes one attribute, Str1 the name and Str2 the value, written after
            // the name attribute and before any child content.
            foreach (StringTuple a in attributes)
            {
                archive.Writer.WriteAttributeString(a.Str1, a.Str2);
            }
        }

        public virtual void EndSave(CellArchive archive)
        {
            archive.Writer.WriteEndElement();
        }

        public virtual void Restore(CellArchive archive, SaveSubset restoreWhat) { }

        public virtual string SaveValue()
        {
            return ToString();
        }

        public virtual void RestoreValue(string val) { }

        public virtual void MakeDefaultCurrent() { }

        public virtual void MakeCurrentDefault() { }

        public virtual void ResetToDefaults()
        {
            // Running the defaults inside one implicit transaction keeps all the changes
            // MakeDefaultCurrent records in a single transaction.
            using (m_isdb.BeginImplicitTransaction())
            {
                MakeDefaultCurrent();
            }
        }

        public virtual string[] ToStrings()
        {
            return new string[] { ToString() };
        }

        public virtual void Dump(StreamWriter o, DumpReason reason, int level)
        {
            // Each line is indented by level spaces; any other DumpReason writes nothing.
            switch (reason)
            {
                case DumpReason.DumpDependents:
                    foreach (Cell c in m_dependents)
                        o.WriteLine("{0}{1} -> {2}", new string(' ', level), PathName(), c.PathName());
                    break;
                case DumpReason.DumpDependees:
                    foreach (Cell c in m_dependees)
                        o.WriteLine("{0}{1} <- {2}", new string(' ', level), PathName(), c.PathName());
                    break;
                case DumpReason.DumpHierarchy:
                    o.WriteLine("{0}{1} ({2})", new string(' ', level), m_name, m_cellType);
                    break;
            }
        }
        #endregion

        public override void Dispose()
        {
            // A second Dispose returns at once, so teardown and notifications happen only once.
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            // The loops walk copies because RemoveDependencyOn edits the lists they read.
            foreach (Cell c in m_dependees.ToArray())
                RemoveDependencyOn(c);
            foreach (Cell c in m_dependents.ToArray())
                c.RemoveDependencyOn(this);
            // The links are already gone when the Disposed change is recorded; after that the cell
            // leaves the database and Disposed2 fires.
            Changed(ChangeReason.Disposed);
            m_isdb.Unregister(this);
            if (m_disposed2 != null)
            {
                m_disposed2(this, EventArgs.Empty);
            }
            base.Dispose();
        }
    }
}
