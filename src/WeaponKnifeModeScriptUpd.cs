using UnityEngine;

/// <summary>
/// Marks the object that holds a player's weapons ("Sword" and "Axe").
/// </summary>
public class WeaponKnifeModeScriptUpd : MonoBehaviour
{
}
