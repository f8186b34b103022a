using System;

/// <summary>
/// Serializable save record; SaveDataBinder accepts this type when reading.
/// </summary>
[Serializable]
class Failure
{
    public int failureRate;
}
