/*
 * Holds one dynamic value. Its Kind decides which private field carries it: integers and bools in
 * _l, floating values in _d, text in _s, and the list, dictionary or delegate in their own fields.
 * Implicit conversions build a Variant from C# values and read one back. The read side converts
 * between kinds through ToLong, TryNum and _str, so a numeric string reads as a number and a
 * number reads as text. Indexers and pushBack reshape the value on write: a positional write turns
 * it into an array and a named write into a dictionary, and Reset drops the old payload each time
 * the kind changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cross
{
    // Dynamic value: none, a number, bool, string, array, string-keyed dictionary or Action.
    public class Variant
    {
        /// <summary>
        /// Int, UInt, Long and Bool share _l, with a bool stored as 1 or 0. Float and Double share
        /// _d, so Float differs from Double only in how _str formats it.
        /// </summary>
        private enum Kind { None, Int, UInt, Long, Float, Double, Bool, Str, Arr, Dct, Action }

        /// <summary>
        /// Every parse and format uses the invariant culture, so "1.5" parses and 1.5 prints with a
        /// dot whatever the device's locale.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private Kind _kind = Kind.None;
        private long _l;
        private double _d;
        private string _s;
        private List<Variant> _a;
        private Dictionary<string, Variant> _m;
        private Action _act;

        /// <summary>
        /// A new Variant is None: it reads as 0, false and "", and becomes an array or dictionary
        /// on its first indexed write.
        /// </summary>
        public Variant()
        {
        }

        public static implicit operator Variant(int v) { return new Variant { _kind = Kind.Int, _l = v }; }
        public static implicit operator Variant(uint v) { return new Variant { _kind = Kind.UInt, _l = v }; }
        public static implicit operator Variant(long v) { return new Variant { _kind = Kind.Long, _l = v }; }
        public static implicit operator Variant(float v) { return new Variant { _kind = Kind.Float, _d = v }; }
        public static implicit operator Variant(double v) { return new Variant { _kind = Kind.Double, _d = v }; }
        public static implicit operator Variant(bool v) { return new Variant { _kind = Kind.Bool, _l = v ? 1 : 0 }; }
        /// <summary>
        /// A null string gives a null reference rather than a Str Variant, and the reading
        /// conversions then treat it as 0, "" or false.
        /// </summary>
        public static implicit operator Variant(string v) { return v == null ? null : new Variant { _kind = Kind.Str, _s = v }; }

        // int, uint, bool and string are implicit because callers write `int x = v["k"]`, `uint id = v["id"]`,
        // `if (v[k])`, `csv && ...` and `new string[] { s, v["yb"] }`. A null reference gives 0 / "" / false.
        public static implicit operator int(Variant v) { return ReferenceEquals(v, null) ? 0 : v._int; }
        /// <summary>
        /// Truncates ToLong with an unchecked cast, so a Variant holding -1 reads as 4294967295u.
        /// </summary>
        public static implicit operator uint(Variant v) { return ReferenceEquals(v, null) ? 0u : v._uint; }
        public static implicit operator bool(Variant v) { return !ReferenceEquals(v, null) && v._bool; }
        public static explicit operator long(Variant v) { return ReferenceEquals(v, null) ? 0L : v.ToLong(); }
        public static explicit operator float(Variant v) { return ReferenceEquals(v, null) ? 0f : (float)v.ToDouble(); }
        public static explicit operator double(Variant v) { return ReferenceEquals(v, null) ? 0.0 : v.ToDouble(); }
        public static implicit operator string(Variant v) { return ReferenceEquals(v, null) ? "" : v._str; }

        // Loose value equality: numbers (and numeric strings, bools as 1/0) compare by value, other
        // scalars by text, arrays/dictionaries/actions by reference.
        public static bool operator ==(Variant a, Variant b)
        {
            // The same reference, two nulls included, is always equal; this is the only way two
            // arrays, dictionaries or actions can compare equal.
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            // Containers never equal a different Variant, even one with the same contents.
            if (a.IsContainer || b.IsContainer) return false;
            // None equals only None: a None compared with 0 or "" is false.
            if (a._kind == Kind.None || b._kind == Kind.None) return a._kind == b._kind;
            double x, y;
            // Example: 1 == "1.0" parses both sides to 1.0 and is true, and true == 1 is true
            // because Bool reads as 1. A NaN value never equals a different Variant, since NaN !=
            // NaN.
            bool na = a.TryNum(out x), nb = b.TryNum(out y);
            if (na && nb) return x == y;
            // One numeric side against non-numeric text is unequal, so 5 == "five" is false
            // without a text comparison.
            if (na || nb) return false;
            // Both sides are non-numeric text here; the comparison is ordinal and case-sensitive,
            // so "A" differs from "a".
            return string.Equals(a._str, b._str, StringComparison.Ordinal);
        }

        public static bool operator !=(Variant a, Variant b) { return !(a == b); }

        /// <summary>
        /// Anything that is not a Variant, a plain string included, becomes null through the as
        /// cast and so compares unequal.
        /// </summary>
        public override bool Equals(object obj) { return this == (obj as Variant); }

        public override int GetHashCode()
        {
            // Hashing follows ==: containers hash by identity, and numeric values hash their
            // double, so 1, 1.0 and "1" share a hash just as they compare equal.
            if (IsContainer) return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
            if (_kind == Kind.None) return 0;
            double x;
            return TryNum(out x) ? x.GetHashCode() : _str.GetHashCode();
        }

        /// <summary>
        /// None, arrays, dictionaries and actions print as the empty string.
        /// </summary>
        public override string ToString() { return _str; }

        /// <summary>
        /// Truncates ToLong to 32 bits without overflow checks: a Long of 4294967297 reads as 1,
        /// and 2.9 reads as 2.
        /// </summary>
        public int _int { get { return unchecked((int)ToLong()); } }
        public int _int32 { get { return _int; } }
        public uint _uint { get { return unchecked((uint)ToLong()); } }
        public uint _uint32 { get { return _uint; } }

        public bool _bool
        {
            get
            {
                switch (_kind)
                {
                    case Kind.None: return false;
                    case Kind.Float:
                    case Kind.Double: return _d != 0;
                    case Kind.Str:
                        // Text is tried first as a word, then as a number, then by length. "TRUE"
                        // is true, "0" and "0.0" are false, and any other non-empty text such as
                        // "no" is true.
                        if (string.Equals(_s, "true", StringComparison.OrdinalIgnoreCase)) return true;
                        if (string.Equals(_s, "false", StringComparison.OrdinalIgnoreCase)) return false;
                        double x;
                        if (TryNum(out x)) return x != 0;
                        return _s.Length > 0;
                    case Kind.Arr:
                    case Kind.Dct:
                    // Containers and actions are true even when empty.
                    case Kind.Action: return true;
                    // Int, UInt, Long and Bool are true when nonzero.
                    default: return _l != 0;
                }
            }
        }

        public string _str
        {
            get
            {
                switch (_kind)
                {
                    case Kind.Str: return _s;
                    case Kind.Int:
                    case Kind.UInt:
                    case Kind.Long: return _l.ToString(Inv);
                    // Float is narrowed back to float before formatting, so a value stored from
                    // 0.1f prints as "0.1" without the extra digits the widened double carries.
                    case Kind.Float: return ((float)_d).ToString(Inv);
                    case Kind.Double: return _d.ToString(Inv);
                    // Bools print in lowercase, which the word check in _bool reads back.
                    case Kind.Bool: return _l != 0 ? "true" : "false";
                    // None and containers give "", so used as a key they act as the empty string.
                    default: return "";
                }
            }
        }

        // The live list for an array; a dictionary gives a new list of its values; anything else an empty list.
        public List<Variant> _arr
        {
            get
            {
                if (_kind == Kind.Arr) return _a;
                // The copy follows the dictionary's enumeration order, and adding to it does not
                // change the dictionary.
                if (_kind == Kind.Dct) return new List<Variant>(_m.Values);
                return new List<Variant>();
            }
        }

        /// <summary>
        /// _dct and _intDct give the same list as _arr, so both are value lists rather than keyed
        /// views.
        /// </summary>
        public List<Variant> _dct { get { return _arr; } }
        public IEnumerable<Variant> _intDct { get { return _arr; } }
        /// <summary>
        /// Only a dictionary gives its live map. Any other kind gets a new empty dictionary, and
        /// writes to that dictionary are not kept.
        /// </summary>
        public Dictionary<string, Variant> _udct { get { return _kind == Kind.Dct ? _m : new Dictionary<string, Variant>(); } }
        /// <summary>
        /// Returns a copy of the keys, so the dictionary may change while the list is enumerated.
        /// </summary>
        public List<string> StrKeys { get { return _kind == Kind.Dct ? new List<string>(_m.Keys) : new List<string>(); } }

        public Action _action
        {
            get { return _kind == Kind.Action ? _act : null; }
            // Setting a delegate discards any previous value, and setting null makes the Variant
            // None.
            set { Reset(value == null ? Kind.None : Kind.Action); _act = value; }
        }

        public bool isArr { get { return _kind == Kind.Arr; } }

        public bool isInteger
        {
            get
            {
                if (_kind == Kind.Int || _kind == Kind.UInt || _kind == Kind.Long) return true;
                // Only plain signed digits count: "-12" is an integer, but " 12", "1.0" and a
                // Double 3.0 are not.
                return _kind == Kind.Str && long.TryParse(_s, NumberStyles.AllowLeadingSign, Inv, out _);
            }
        }

        /// <summary>
        /// Scalars and None count 0.
        /// </summary>
        public int Count { get { return _kind == Kind.Arr ? _a.Count : _kind == Kind.Dct ? _m.Count : 0; } }
        public int Length { get { return Count; } }

        public Variant this[string key]
        {
            get
            {
                if (key == null) return null;
                Variant v;
                if (_kind == Kind.Dct) return _m.TryGetValue(key, out v) ? v : null;
                long i;
                // An array answers numeric keys only: "2" reads element 2, while "-1", an
                // out-of-range number or a non-numeric key gives null.
                if (_kind == Kind.Arr && long.TryParse(key, NumberStyles.Integer, Inv, out i)) return GetAt(i);
                return null;
            }
            set
            {
                if (key == null) return;
                long i;
                // A negative or non-numeric key on an array sends it down the else branch. That
                // branch converts the array to a dictionary, with the elements kept under "0",
                // "1", and so on, before the key is stored.
                if (_kind == Kind.Arr && long.TryParse(key, NumberStyles.Integer, Inv, out i) && i >= 0)
                    SetAt((int)i, value);
                else
                {
                    // On any scalar, useDct discards the current value, so a Str Variant that
                    // receives v["a"] = x no longer holds its text.
                    useDct();
                    _m[key] = value;
                }
            }
        }

        public Variant this[int idx]
        {
            get { return GetAt(idx); }
            // On a dictionary the index is stored as its decimal text. Otherwise SetAt makes or
            // grows an array, so a None Variant holds [null, null, x] after v[2] = x; negative
            // indexes are ignored.
            set { if (_kind == Kind.Dct) _m[idx.ToString(Inv)] = value; else SetAt(idx, value); }
        }

        public Variant this[uint idx]
        {
            get { return GetAt(idx); }
            // Indexes above int.MaxValue go through the string indexer as their decimal text.
            set { if (_kind == Kind.Dct || idx > int.MaxValue) this[idx.ToString(Inv)] = value; else SetAt((int)idx, value); }
        }

        // An array is indexed by the key's number, anything else by the key's text.
        public Variant this[Variant key]
        {
            get
            {
                if (ReferenceEquals(key, null)) return null;
                // On an array the key is read as a number and truncated toward zero, so a key of
                // "1.7" reads element 1. Otherwise the key's text is used, so 2 and "2" find the
                // same dictionary entry.
                return _kind == Kind.Arr ? GetAt(key.ToLong()) : this[key._str];
            }
            set
            {
                if (ReferenceEquals(key, null)) return;
                bool intKey = key._kind == Kind.Int || key._kind == Kind.UInt || key._kind == Kind.Long;
                // A None Variant becomes an array only for an integer-kind key; a None keyed by
                // "0" becomes a dictionary instead.
                if (_kind == Kind.Arr || (_kind == Kind.None && intKey)) this[key._int] = value;
                else this[key._str] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            if (key == null) return false;
            if (_kind == Kind.Dct) return _m.ContainsKey(key);
            long i;
            // True for any index inside the array, even when the element stored there is null.
            return _kind == Kind.Arr && long.TryParse(key, NumberStyles.Integer, Inv, out i) && i >= 0 && i < _a.Count;
        }

        public bool ContainsKey(int key)
        {
            if (_kind == Kind.Dct) return _m.ContainsKey(key.ToString(Inv));
            return _kind == Kind.Arr && key >= 0 && key < _a.Count;
        }

        public void pushBack(Variant v)
        {
            // A dictionary turns into a list of its values and loses its keys; a scalar value is
            // discarded.
            useArr();
            _a.Add(v);
        }

        // Copies the other's dictionary entries (shallow) into this one and returns this.
        public Variant mergeFrom(Variant other)
        {
            // A null or non-dictionary source leaves this Variant unchanged, without converting
            // it.
            if (ReferenceEquals(other, null) || other._kind != Kind.Dct) return this;
            useDct();
            // Values are shared, not cloned, and incoming entries overwrite existing keys of the
            // same name.
            foreach (KeyValuePair<string, Variant> kv in other._m) _m[kv.Key] = kv.Value;
            return this;
        }

        // Makes this an empty dictionary.
        public void setToDct()
        {
            // Reset first drops whatever was held, array elements included.
            Reset(Kind.Dct);
            _m = new Dictionary<string, Variant>();
        }

        // Makes this a dictionary if it is not one; array elements are kept under "0", "1", ...
        public void useDct()
        {
            if (_kind == Kind.Dct) return;
            List<Variant> old = _kind == Kind.Arr ? _a : null;
            setToDct();
            // Any previous scalar is lost; only array elements survive the conversion.
            if (old != null)
                for (int i = 0; i < old.Count; i++) _m[i.ToString(Inv)] = old[i];
        }

        public Variant clone()
        {
            // Scalars, text and the Action delegate are copied as they stand.
            Variant c = new Variant { _kind = _kind, _l = _l, _d = _d, _s = _s, _act = _act };
            if (_kind == Kind.Arr)
            {
                c._a = new List<Variant>(_a.Count);
                // Arrays and dictionaries are copied deeply by cloning each element, so edits
                // inside the clone's containers never reach the original. Null elements stay null.
                foreach (Variant v in _a) c._a.Add(ReferenceEquals(v, null) ? null : v.clone());
            }
            else if (_kind == Kind.Dct)
            {
                c._m = new Dictionary<string, Variant>(_m.Count);
                foreach (KeyValuePair<string, Variant> kv in _m) c._m[kv.Key] = ReferenceEquals(kv.Value, null) ? null : kv.Value.clone();
            }
            return c;
        }

        /// <summary>
        /// Action counts as a container so that == and GetHashCode treat it by reference.
        /// </summary>
        private bool IsContainer { get { return _kind == Kind.Arr || _kind == Kind.Dct || _kind == Kind.Action; } }

        /// <summary>
        /// Clears every payload field, so no list, dictionary or delegate of the previous kind
        /// stays reachable, and the new kind starts from zero.
        /// </summary>
        private void Reset(Kind k)
        {
            _kind = k;
            _l = 0;
            _d = 0;
            _s = null;
            _a = null;
            _m = null;
            _act = null;
        }

        // Makes this an array if it is not one; dictionary values are kept in order.
        private void useArr()
        {
            if (_kind == Kind.Arr) return;
            // Dictionary keys are dropped, and any scalar is lost.
            List<Variant> items = _kind == Kind.Dct ? new List<Variant>(_m.Values) : new List<Variant>();
            Reset(Kind.Arr);
            _a = items;
        }

        private Variant GetAt(long i)
        {
            // Out-of-range indexes, negative ones included, give null instead of throwing.
            if (_kind == Kind.Arr) return i >= 0 && i < _a.Count ? _a[(int)i] : null;
            Variant v;
            // A dictionary is searched by the index's decimal text. This matches the keys useDct
            // gives array elements, so numeric reads still work after an array becomes a
            // dictionary.
            if (_kind == Kind.Dct) return _m.TryGetValue(i.ToString(Inv), out v) ? v : null;
            return null;
        }

        // Sets an array element, appending (and padding with nulls) past the end.
        private void SetAt(int i, Variant v)
        {
            // A negative index returns before useArr, so the value is left as it was.
            if (i < 0) return;
            useArr();
            while (_a.Count <= i) _a.Add(null);
            // Example: on [a], SetAt(3, x) pads the list to [a, null, null, x].
            _a[i] = v;
        }

        private bool TryNum(out double x)
        {
            x = 0;
            switch (_kind)
            {
                case Kind.Int:
                case Kind.UInt:
                case Kind.Long:
                // Bools count as 1 or 0, which is why true == 1 and true == "1" both hold.
                case Kind.Bool: x = _l; return true;
                case Kind.Float:
                case Kind.Double: x = _d; return true;
                // Text parses as a double with the Float style: "1e3" gives 1000 and surrounding
                // spaces are allowed, but "1,000" fails.
                case Kind.Str: return double.TryParse(_s, NumberStyles.Float, Inv, out x);
                default: return false;
            }
        }

        private long ToLong()
        {
            switch (_kind)
            {
                case Kind.Int:
                case Kind.UInt:
                case Kind.Long:
                case Kind.Bool: return _l;
                case Kind.Float:
                case Kind.Double: return DoubleToLong(_d);
                case Kind.Str:
                    long n;
                    // Whole-number text is parsed as a long first, so "9007199254740993" keeps
                    // digits a double would round off. Other numeric text falls back to a double
                    // and is truncated, so "-2.9" gives -2.
                    if (long.TryParse(_s, NumberStyles.Integer, Inv, out n)) return n;
                    double x;
                    return TryNum(out x) ? DoubleToLong(x) : 0;
                default: return 0;
            }
        }

        private double ToDouble()
        {
            double x;
            // Non-numeric values give 0.
            return TryNum(out x) ? x : 0;
        }

        private static long DoubleToLong(double d)
        {
            // NaN gives 0, and out-of-range values, infinities included, clamp to long's limits,
            // because C# leaves the cast's result unspecified for them.
            if (double.IsNaN(d)) return 0;
            if (d >= long.MaxValue) return long.MaxValue;
            if (d <= long.MinValue) return long.MinValue;
            return (long)d;
        }
    }
}
