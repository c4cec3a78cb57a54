// Stand-in for Anti-Cheat Toolkit's obscured types: each holds the plain value, with the conversions and operators the callers use.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // Holds a plain int; the stand-in does not encrypt. The value is a serialized field, so it survives the engine's serialization.
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField]
        int value;

        ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public static ObscuredInt operator ++(ObscuredInt obscured)
        {
            return new ObscuredInt(obscured.value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt obscured)
        {
            return new ObscuredInt(obscured.value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    // Holds a plain float; the stand-in does not encrypt. The value is a serialized field, so it survives the engine's serialization.
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        [SerializeField]
        float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat obscured)
        {
            return obscured.value;
        }

        public static ObscuredFloat operator ++(ObscuredFloat obscured)
        {
            return new ObscuredFloat(obscured.value + 1);
        }

        public static ObscuredFloat operator --(ObscuredFloat obscured)
        {
            return new ObscuredFloat(obscured.value - 1);
        }

        public bool Equals(ObscuredFloat other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    // Holds a plain double; the stand-in does not encrypt. The value is a serialized field, so it survives the engine's serialization.
    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        [SerializeField]
        double value;

        ObscuredDouble(double value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble obscured)
        {
            return obscured.value;
        }

        public static ObscuredDouble operator ++(ObscuredDouble obscured)
        {
            return new ObscuredDouble(obscured.value + 1);
        }

        public static ObscuredDouble operator --(ObscuredDouble obscured)
        {
            return new ObscuredDouble(obscured.value - 1);
        }

        public bool Equals(ObscuredDouble other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredDouble other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
