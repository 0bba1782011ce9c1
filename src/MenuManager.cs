using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// In the order of the shop's mode cases.
    /// </summary>
    public string[] _playModeNames = { "Tornado Mode", "Sword Mode", "Snowballs Mode", "CarWars Mode", "Trap Mode" };

    public Transform _cameraTransform;
    public Text _moneyText;
    public GameObject _mainMenuBG;

    /// <summary>
    /// Set in the scene, because GameObject.Find can't see the shop once ShopManager has hidden it.
    /// </summary>
    public GameObject _shopBG;

    void Start()
    {
        _moneyText.text = PlayerPrefs.GetInt("money").ToString();
    }

    public void ToMainMenu()
    {
        _mainMenuBG.SetActive(true);
    }

    public void ToShop()
    {
        _mainMenuBG.SetActive(false);
        _shopBG.SetActive(true);
    }
}
