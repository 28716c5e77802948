/*
 * Serializable record of a game's name and whether it is selected.
 */
using Newtonsoft.Json;
using UnityEngine;
[System.Serializable]
public class LocalContentData 
{
   public string GameName;
   public bool IsSelected;
}
