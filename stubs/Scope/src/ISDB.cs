// Stand-in for the oscilloscope's instrument state database API (Beltara.Scope.ISDB): the named
// parameters the acquisition control reads and writes, their change notification, and the lookup
// helpers. Every ISDB shares the one stand-in device (see Device.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Beltara.Scope.ISDB
{
    /// <summary>
    /// Stores named device parameters and lets clients subscribe to their changes. Each parameter
    /// keeps its value in Raw. A write first runs Coerce, if set. Put then stores the result and
    /// raises Changed with a list holding only that parameter, but only when the value differs.
    /// Written then gets the stored value, even when nothing changed. The list parameters clamp a
    /// value into MinRange..MaxRange before writing it. ISDBReflection binds to the shared
    /// Device.Parameters table: a name lookup returns the whole array, or an array with one null
    /// entry, and an indexed lookup returns that entry or null. ScopeIsdbNotifyHelper attaches
    /// handlers to Changed. Its Initialize calls the handlers marked initialize once, with their
    /// parameter, and RemoveAll detaches every handler.
    /// </summary>
    public delegate void NotifyOnEvent(ArrayList changedParameters);

    public enum EnumAcqMgrDpoState { DPOOn, DPOOff }
    public enum EnumAcqMgrUIrepet { Auto }
    public enum EnumAcqMgrRunStop { Run, Stop }
    public enum EnumAcqMgrRunStopIndicator { Running, Stopped }
    public enum EnumAcqMgrStopAfter { RunStop }
    public enum EnumAcqMgrFastFrameMode { Off }
    public enum EnumHorzCmdrHorzModel { Spectral, DPX }
    public enum EnumHorzCmdrAcqMode { Normal }
    public enum EnumSetupMgrFactoryInit { FactoryInit }
    public enum EnumUtilityMgrScopePowerupComplete { Complete }
    public enum EnumWfmMgrState { Off, Device }
    public enum EnumCalFilterAllowed { On }
    public enum EnumSignalPathMgrTermination { OneMegaOhm, FiftyOhms, FiftyOhmsCoupled }
    public enum EnumSignalPathMgrTerminationReq { OneMegaOhm, FiftyOhms, FiftyOhmsCoupled }
    public enum EnumSignalPathMgrCoupling { AC, DC, GND, DCREJ }

    /// <summary>
    /// A device parameter. Writes go through the device rule (Coerce), then notify on change and
    /// let the device react (Written).
    /// </summary>
    public abstract class ParameterBase
    {
        internal object Raw;
        internal event NotifyOnEvent Changed;
        internal Func<object, object> Coerce;
        internal Action<object> Written;

        internal void Put(object value)
        {
            if (!object.Equals(Raw, value))
            {
                Raw = value;
                NotifyOnEvent changed = Changed;
                if (changed != null)
                    changed(new ArrayList { this });
            }
        }

        internal void Write(object value)
        {
            Put(Coerce != null ? Coerce(value) : value);
            if (Written != null)
                Written(Raw);
        }
    }

    public interface IEnumerationItem
    {
        bool Enabled { get; }
        object Value { get; }
    }

    public abstract class EnumerationParameter : ParameterBase
    {
        public IEnumerationItem[] EnumItems
        {
            get
            {
                List<IEnumerationItem> items = new List<IEnumerationItem>();
                foreach (object v in Enum.GetValues(Raw.GetType()))
                    items.Add(new Item(v));
                return items.ToArray();
            }
        }

        private class Item : IEnumerationItem
        {
            private object m_value;
            public Item(object value) { m_value = value; }
            public bool Enabled { get { return true; } }
            public object Value { get { return m_value; } }
        }
    }

    public class AcqMgrDpoState : EnumerationParameter { public EnumAcqMgrDpoState Value { get { return (EnumAcqMgrDpoState)Raw; } set { Write(value); } } }
    public class AcqMgrUIrepet : EnumerationParameter { public EnumAcqMgrUIrepet Value { get { return (EnumAcqMgrUIrepet)Raw; } set { Write(value); } } }
    public class AcqMgrRunStop : EnumerationParameter { public EnumAcqMgrRunStop Value { get { return (EnumAcqMgrRunStop)Raw; } set { Write(value); } } }
    public class AcqMgrRunStopIndicator : EnumerationParameter { public EnumAcqMgrRunStopIndicator Value { get { return (EnumAcqMgrRunStopIndicator)Raw; } } }
    public class AcqMgrStopAfter : EnumerationParameter { public EnumAcqMgrStopAfter Value { get { return (EnumAcqMgrStopAfter)Raw; } set { Write(value); } } }
    public class AcqMgrFastFrameMode : EnumerationParameter { public EnumAcqMgrFastFrameMode Value { get { return (EnumAcqMgrFastFrameMode)Raw; } set { Write(value); } } }
    public class HorzCmdrHorzModel : EnumerationParameter { public EnumHorzCmdrHorzModel Value { get { return (EnumHorzCmdrHorzModel)Raw; } set { Write(value); } } }
    public class HorzCmdrAcqMode : EnumerationParameter { public EnumHorzCmdrAcqMode Value { get { return (EnumHorzCmdrAcqMode)Raw; } set { Write(value); } } }
    public class SetupMgrFactoryInit : EnumerationParameter { public EnumSetupMgrFactoryInit Value { get { return (EnumSetupMgrFactoryInit)Raw; } set { Write(value); } } }
    public class UtilityMgrScopePowerupComplete : EnumerationParameter { public EnumUtilityMgrScopePowerupComplete Value { get { return (EnumUtilityMgrScopePowerupComplete)Raw; } } }
    public class WfmMgrState : EnumerationParameter { public EnumWfmMgrState Value { get { return (EnumWfmMgrState)Raw; } set { Write(value); } } }
    public class CalFilterAllowed : EnumerationParameter { public EnumCalFilterAllowed Value { get { return (EnumCalFilterAllowed)Raw; } set { Write(value); } } }
    public class SignalPathMgrTermination : EnumerationParameter { public EnumSignalPathMgrTermination Value { get { return (EnumSignalPathMgrTermination)Raw; } } }
    public class SignalPathMgrTerminationReq : EnumerationParameter { public EnumSignalPathMgrTerminationReq Value { get { return (EnumSignalPathMgrTerminationReq)Raw; } set { Write(value); } } }
    public class SignalPathMgrCoupling : EnumerationParameter { public EnumSignalPathMgrCoupling Value { get { return (EnumSignalPathMgrCoupling)Raw; } } }

    public class DoubleParameter : ParameterBase { public double Value { get { return (double)Raw; } set { Write(value); } } }
    public class ShortParameter : ParameterBase { public short Value { get { return (short)Raw; } set { Write(value); } } }
    public class FloatParameter : ParameterBase { public float Value { get { return (float)Raw; } set { Write(value); } } }
    public class StringParameter : ParameterBase { }
    public class LongParameter : ParameterBase { }

    /// <summary>
    /// A value chosen from a range; writes snap into [MinRange, MaxRange].
    /// </summary>
    public class DoubleListParameter : ParameterBase
    {
        public double MinRange;
        public double MaxRange;
        public double Value { get { return (double)Raw; } set { Write(Math.Min(MaxRange, Math.Max(MinRange, value))); } }
    }

    public class LongListParameter : ParameterBase
    {
        public int MinRange;
        public int MaxRange;
        public int Value { get { return (int)Raw; } set { Write(Math.Min(MaxRange, Math.Max(MinRange, value))); } }
    }

    /// <summary>
    /// A connection to the scope's state database.
    /// </summary>
    public class ISDB
    {
        internal Dictionary<string, ParameterBase[]> Table { get { return Device.Parameters; } }
    }

    /// <summary>
    /// Finds parameters of an ISDB by their dotted name; per-channel parameters by channel index.
    /// </summary>
    public class ISDBReflection
    {
        private Dictionary<string, ParameterBase[]> m_table;

        public void Reflect(object isdb)
        {
            m_table = ((ISDB)isdb).Table;
        }

        public object Lookup(string name)
        {
            ParameterBase[] found;
            return m_table.TryGetValue(name, out found) ? (object[])found : new object[] { null };
        }

        public object Lookup(string name, long index)
        {
            ParameterBase[] found;
            return m_table.TryGetValue(name, out found) && index < found.Length ? found[index] : null;
        }
    }

    /// <summary>
    /// Keeps a client's parameter subscriptions (live from Add on); Initialize calls the handlers
    /// added with initialize set once, as if their parameter had just changed.
    /// </summary>
    public class ScopeIsdbNotifyHelper : IDisposable
    {
        private List<KeyValuePair<ParameterBase, NotifyOnEvent>> m_list = new List<KeyValuePair<ParameterBase, NotifyOnEvent>>();
        private List<KeyValuePair<ParameterBase, NotifyOnEvent>> m_initialize = new List<KeyValuePair<ParameterBase, NotifyOnEvent>>();

        public void Add(object parameter, NotifyOnEvent handler, bool initialize)
        {
            KeyValuePair<ParameterBase, NotifyOnEvent> kv = new KeyValuePair<ParameterBase, NotifyOnEvent>((ParameterBase)parameter, handler);
            kv.Key.Changed += handler;
            m_list.Add(kv);
            if (initialize)
                m_initialize.Add(kv);
        }

        public void Add(object parameter, NotifyOnEvent handler)
        {
            Add(parameter, handler, false);
        }

        public void Initialize()
        {
            foreach (KeyValuePair<ParameterBase, NotifyOnEvent> kv in m_initialize.ToArray())
                kv.Value(new ArrayList { kv.Key });
        }

        public void RemoveAll()
        {
            foreach (KeyValuePair<ParameterBase, NotifyOnEvent> kv in m_list)
                kv.Key.Changed -= kv.Value;
            m_list.Clear();
            m_initialize.Clear();
        }

        public void Dispose()
        {
            RemoveAll();
        }
    }
}
