using System;

/// <summary>
/// Serializable save record; SaveDataBinder does not accept this type when reading.
/// </summary>
[Serializable]
class SoundData
{
    public bool soundOn;
}
