using System;

/// <summary>
/// Serializable save record; SaveDataBinder does not accept this type when reading.
/// </summary>
[Serializable]
class Failure
{
    public int failureRate;
}
