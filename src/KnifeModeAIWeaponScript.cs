using UnityEngine;

/// <summary>
/// Marks the object that holds the AI's weapons ("Sword" and "Axe").
/// </summary>
public class KnifeModeAIWeaponScript : MonoBehaviour
{
}
