// Stand-in for the anti-cheat plugin's CodeStage.AntiCheat.ObscuredTypes value types (ObscuredBool, ObscuredInt,
// ObscuredString): each holds the plain value and converts to and from it both ways. No obfuscation.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool
    {
        private bool value;

        public ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }
    }

    [Serializable]
    public struct ObscuredInt
    {
        private int value;

        public ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }

        public static ObscuredInt operator ++(ObscuredInt a) { return new ObscuredInt(a.value + 1); }

        public override string ToString() { return value.ToString(); }
    }

    /// <summary>A string holder: converts to and from string; comparisons with strings use string equality.</summary>
    [Serializable]
    public sealed class ObscuredString
    {
        private readonly string value;

        public ObscuredString(string value) { this.value = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value.value; }
    }
}
