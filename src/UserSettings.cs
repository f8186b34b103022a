using System;

/// <summary>
/// Serializable save record; SaveDataBinder accepts this type when reading.
/// </summary>
[Serializable]
class UserSettings
{
    public bool personalizedAds;
    public string dateAndTime;
}
