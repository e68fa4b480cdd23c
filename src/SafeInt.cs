using System;

/// <summary>
/// An int kept masked in memory, so that a memory editor does not find the player's level or
/// score by its value. It reads and compares as the int it holds.
/// </summary>
[Serializable]
public struct SafeInt
{
    static readonly int sMask = new Random().Next(1, int.MaxValue);

    int mMasked;

    public SafeInt(int value)
    {
        mMasked = value ^ sMask;
    }

    public int GetValue()
    {
        return mMasked ^ sMask;
    }

    public static implicit operator int(SafeInt value)
    {
        return value.GetValue();
    }

    public static implicit operator SafeInt(int value)
    {
        return new SafeInt(value);
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
