// Stand-in for the anti-cheat plugin's CodeStage.AntiCheat.ObscuredTypes value types (ObscuredBool, ObscuredInt,
// ObscuredFloat, ObscuredString): each holds the plain value and converts to and from it both ways. No obfuscation.
using System;

namespace CodeStage
{
    // `using CodeStage;` appears in the game's files, so the namespace exists on its own.
    internal static class CodeStageNamespace { }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool value;

        public ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }

        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredBool) return Equals((ObscuredBool)obj);
            if (obj is bool) return value == (bool)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int value;

        public ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }

        public static ObscuredInt operator ++(ObscuredInt a) { return new ObscuredInt(a.value + 1); }
        public static ObscuredInt operator --(ObscuredInt a) { return new ObscuredInt(a.value - 1); }

        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt) return Equals((ObscuredInt)obj);
            if (obj is int) return value == (int)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float value;

        public ObscuredFloat(float value) { this.value = value; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.value; }

        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat) return Equals((ObscuredFloat)obj);
            if (obj is float) return value.Equals((float)obj);
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    /// <summary>A string holder: converts to and from string; comparisons with strings use string equality.</summary>
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string value;

        public ObscuredString(string value) { this.value = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value.value; }

        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredString) return Equals((ObscuredString)obj);
            if (obj is string) return value == (string)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value; }
    }
}
