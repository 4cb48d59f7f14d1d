using System;

[Serializable]
public enum DataType
{
    /// <summary>
    /// Values count up from 0 in declaration order, so reordering changes them.
    /// </summary>
    HappyTime,
    RemiderOne,
    RemiderTwo,
    RemiderThree,
    LiveIsFull,
    InfiniteLive,
    /// <summary>
    /// Declared last, so its numeric value is 6.
    /// </summary>
    RemiderZero,
}
