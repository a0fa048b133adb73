/*
 * Wraps a typed value that may be bound, through bufferID, to a slot in the shared
 * ValuesStorage.Main store. The concrete types' GetValue and SetValue read and write that slot
 * when bound and otherwise use only m_value. The Value property adds the once rule: after the
 * first read or write, reads return the cached m_value instead of asking storage. The flags,
 * including onceInvoked, are saved with a value for each type, so a once snapshot survives save
 * and load, and the & operators write through SetValue directly, skipping the once bookkeeping.
 */
using System;
using System.Xml.Serialization;

using FastSerialization;

using Refugees.EditorAttributes;

namespace Refugees.Common.Types
{
    public class SProperty : IFSSerializable
    {
        /// <summary>
        /// Set by the first use of Value when once is true, and from then on Value returns m_value.
        /// </summary>
        protected bool onceInvoked = false;

        [EditInEditor]
        public string bufferID
        { get; set; }

        [EditInEditor]
        public bool store
        { get; set; }

        [EditInEditor]
        public bool once
        { get; set; }

        public virtual void Refresh()
        {}

        public virtual bool CompareSProperty(SProperty other)
        {
            if (other == null) return false;

            // Matches by binding only, so two properties with the same bufferID are equal whatever
            // their values.
            return this.bufferID == other.bufferID;
        }

        public virtual object GetObjectValue() { return null; }

        public virtual void OnSerialize(SMAP map)
        {
            // Subclasses call this first and then add their own value key.
            map.name = this.GetType().GetFastSerializationTypeName();
            map.Strings["bufferID"] = bufferID;
            map.Bools["store"] = store;
            map.Bools["once"] = once;
            map.Bools["onceInvoked"] = onceInvoked;
        }

        public virtual void OnDeserialize(SMAP map)
        {
            bufferID = map.Strings["bufferID"];
            store = map.Bools["store"];
            once = map.Bools["once"];
            onceInvoked = map.Bools["onceInvoked"];
        }

        public virtual SProperty Copy()
        {
            return (SProperty)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Value, stored in ValuesStorage, which depends on bufferID
    /// </summary>
    public abstract class SProperty<T> : SProperty {

        public SProperty()
        {}

        public SProperty(string bufferID) 
        {
            this.bufferID = bufferID;
        }

        public SProperty(T value)
        {
            m_value = value;
        }
        
        /// <summary>
        /// Value property
        /// </summary>
        [EditInEditor]
        public T Value
        {
            get
            {
                // After the first use, storage is no longer consulted. For example, if storage
                // holds 5, the first read caches 5, and if storage later changes to 9, Value still
                // returns 5.
                if (once && onceInvoked)
                    return m_value;

                T value = GetValue();               
               
                if (once && !onceInvoked)
                    onceInvoked = true;
                
                return value;
            }
            set
            {
                // A write after the first use still reaches storage through SetValue, and later
                // reads return the m_value that SetValue has just updated.
                SetValue(value);
              
                if (once && !onceInvoked)
                    onceInvoked = true;
            }
        }

        protected T m_value;

        protected abstract T GetValue();

        protected abstract void SetValue(T val);

        public override string ToString()
        {
            // Reading Value here counts as a use, so with once set, calling ToString fixes the
            // snapshot.
            if (bufferID != null)
                return bufferID + ", " + (Value == null ? "NILL" : Value.ToString());

            return m_value == null ? "NILL" : Value.ToString();
        }

        public override void Refresh()
        {
            // Reads the bound slot and writes it back, which refreshes m_value. When once has
            // fixed a snapshot, this writes that snapshot back to storage.
            T val = Value;
            Value = val;
        }

        public override bool CompareSProperty(SProperty other)
        {
            if (other == null) return false;

            // A different T gives false even for the same bufferID. Two null values compare
            // equal.
            if (other is SProperty<T>)
                return object.Equals(this.Value, ((SProperty<T>)other).Value);
            
            return false;
        }

        public override object GetObjectValue()
        {
            // Goes through Value, so it also counts as a use under once.
            return Value;
        }

        public static implicit operator T(SProperty<T> prop)
        {
            // A null property converts to default(T), such as 0 or false.
            if (prop == null) return default(T);

            return prop.Value;
        }
    }

    public sealed class SIntProperty : SProperty<int>
    {
        public SIntProperty() {}
        protected override int GetValue()
        {
            // Bound only for a non-empty bufferID; otherwise m_value stands alone.
            if(!string.IsNullOrEmpty(bufferID))
                m_value = ValuesStorage.Main.GetInt(bufferID);

            return m_value;
        }

        protected override void SetValue(int val)
        {
            m_value = val;
            if (!string.IsNullOrEmpty(bufferID))
                ValuesStorage.Main.SetInt(bufferID, m_value);
        }

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Ints["value"] = this.Value;
        }
        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);
            // Assigning through Value writes a bound property's storage slot and counts as the
            // once use.
            Value = map.Ints["value"];
        }

        public static SIntProperty operator &(SIntProperty prop, int val)
        {
            // Calls SetValue directly, so the once bookkeeping is skipped. The same instance is
            // mutated and returned.
            prop.SetValue(val);
            return prop;
        }
    }

    public sealed class SBoolProperty : SProperty<bool>
    {
        public SBoolProperty(bool value) : base(value)
        {}
        public SBoolProperty() : this(false) {}

        /// <summary>
        /// The bound branch copies the stored value into m_value.
        /// </summary>
        protected override bool GetValue()
        {
            if (!string.IsNullOrEmpty(bufferID))
                m_value = ValuesStorage.Main.GetBool(bufferID);

            return m_value;
        }

        protected override void SetValue(bool val)
        {
            m_value = val;
            if (!string.IsNullOrEmpty(bufferID))
                ValuesStorage.Main.SetBool(bufferID, val);
        }

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Bools["value"] = this.Value;
        }
        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);
            // Unlike SIntProperty, the loaded value goes only into m_value, and a bound slot in
            // storage is not written.
            m_value = map.Bools["value"];
        }

        public static implicit operator bool(SBoolProperty prop)
        {
            if (prop == null) return false;

            return prop.Value;
        }

    }

    public class SStringProperty : SProperty<String>
    {
        public SStringProperty(string bufferID) : base(bufferID)
        { }

        public SStringProperty(string bufferID, string value)
            : base(bufferID)
        {
            // Writes storage at once when bufferID is non-empty. Since once is still false here,
            // onceInvoked stays false.
            this.Value = value;
        }

        public SStringProperty() {}

        protected override string GetValue()
        {
            if (!string.IsNullOrEmpty(bufferID))
                m_value = ValuesStorage.Main.GetString(bufferID);

            return m_value;
        }

        protected override void SetValue(string val)
        {
            m_value = val;
            if (!string.IsNullOrEmpty(bufferID))
                ValuesStorage.Main.SetString(bufferID, m_value);
        }

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Strings["m_value"] = this.Value;
        }

        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);
            m_value = map.Strings["m_value"];
            // base.OnDeserialize has already restored store and onceInvoked, so the saved value is
            // pushed to storage only for a bound, stored property whose once snapshot is not yet
            // taken.
            if (!string.IsNullOrEmpty(bufferID) && store && !onceInvoked)
                Value = m_value;
        }

        public static SStringProperty operator &(SStringProperty prop, string val)
        {
            // A null left side gives a new unbound property holding val.
            if (prop == null) prop = new SStringProperty();
            prop.SetValue(val);
            return prop;
        }

        public static implicit operator string (SStringProperty prop)
        {
            // Calls GetValue directly, bypassing the once cache, so a bound property reflects
            // storage. A null property gives the empty string.
            return prop == null ? string.Empty : prop.GetValue();
        }

        public static implicit operator SStringProperty(string value)
        {
            // The result is unbound, since bufferID stays null.
            return new SStringProperty(){ Value = value };
        }
    }

    public sealed class SLTextProperty : SProperty<LText>
    {
        public SLTextProperty() {}
        protected override LText GetValue()
        {
            // Here any non-null bufferID binds, the empty string included, unlike the sibling
            // types.
            if (bufferID != null)
                m_value = ValuesStorage.Main.GetText(bufferID);

            return m_value;
        }

        protected override void SetValue(LText val)
        {
            m_value = val;
            if (bufferID != null)
                ValuesStorage.Main.SetText(bufferID, m_value);
        }

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Objects["value"] = this.Value.ToMap();
        }

        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);
            Value = map.GetObjAs<LText>("value");
        }

        public static SLTextProperty operator &(SLTextProperty prop, string val)
        {
            // The string goes through LText's explicit conversion before it is stored.
            prop.SetValue((LText)val);
            return prop;
        }
    }

    public sealed class SIntVector2 : SProperty<IntVector2>
    {
        public SIntVector2() {}

        public SIntVector2(IntVector2 val)
            : base(val)
        {}

        protected override IntVector2 GetValue()
        {
            if (!string.IsNullOrEmpty(bufferID))
                m_value = ValuesStorage.Main.GetIntVector2(bufferID);

            return m_value;
        }

        protected override void SetValue(IntVector2 val)
        {
            m_value = val;
            if (!string.IsNullOrEmpty(bufferID))
                ValuesStorage.Main.SetIntVector2(bufferID, m_value);
        }

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);

            // A bound property without store saves no value and relies on storage, though its
            // flags are still saved.
            if (store || string.IsNullOrEmpty(bufferID))
                map.Objects["value"] = this.Value.ToMap();
        }

        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);

            // Mirrors the condition in OnSerialize, so the value is read only when it was written.
            if (store || string.IsNullOrEmpty(bufferID))
                Value = map.GetObjAs<IntVector2>("value");
        }

        public override bool CompareSProperty(SProperty other)
        {
            if (other == null) return false;

            // Compares coordinates with ==, so (1,2) matches (1,2) whatever the bufferIDs.
            if (other is SIntVector2)
                return this.Value == ((SIntVector2)other).Value;

            return false;
        }

        public static SIntVector2 operator &(SIntVector2 prop, IntVector2 val)
        {
            prop.SetValue(val);
            return prop;
        }

        public static implicit operator IntVector2(SIntVector2 prop)
        {
            if (prop == null) return default(IntVector2);

            return prop.Value;
        }

        public static implicit operator SIntVector2(IntVector2 vec)
        {
            // Creates an unbound property holding vec.
            return new SIntVector2(vec);
        }
    }
}
