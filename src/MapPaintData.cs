/*
 * Maps person values to pin textures through a serialized list; GetTexNameForPin returns the first
 * matching entry's texture, or null when the person is not listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPaintData : MonoBehaviour
{
    [Serializable]
    public class PersonData
    {
        public LevelData.Comics.PersonList person;
        public Texture2D pinTexture;
    }
    public List<PersonData> personDatas = new List<PersonData>();
    public Texture2D GetTexNameForPin(LevelData.Comics.PersonList person)
    {
        var pd = personDatas.Find(a => a.person == person);
        return pd == null ? null : pd.pinTexture;
    }

}
