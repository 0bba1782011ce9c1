/*
 * Runs a shop screen where the player steps through item groups, one per play mode, and previews
 * one item at a time to buy it or toggle it. Each group is a set of parallel inspector arrays
 * (objects, names, descriptions, prices) read at the same index. The two selector handlers pick
 * the group and the index, hide the old preview object and show the new one. Ownership is kept in
 * PlayerPrefs under the preview object's name, and each refresh reads it to set the price text and
 * the buy button. BuyPressed changes that state and, on a purchase, starts a coroutine that takes
 * the price from the stored money and counts the shown balance down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Taken from the parent object; it supplies the mode names, the camera transform and the money
    /// label used below.
    /// </summary>
    private MenuManager _menuManager;
    /// <summary>
    /// The previewed object. Its GameObject name is also the PlayerPrefs key for its ownership
    /// state, so item names must be unique across all groups.
    /// </summary>
    private GameObject _currentActiveItem;
    private GameObject _shopBG;
    private Text _modeName, _itemName, _descriptionText, _priceText;
    private Button _buyButton;

    /// <summary>
    /// _currentItemMode selects the group (0 to 4 in the switches) and _currentItem is the index
    /// into that group's arrays.
    /// </summary>
    private int _currentItem, _currentItemMode;

    /// <summary>
    /// Index 0 is played when money is short, 1 on a purchase, and 2 on navigation and toggles.
    /// </summary>
    public AudioClip[] _clips;

    private AudioSource _audioSource;

    [Header("Items")]
    public GameObject[] _tornadoModeItems;
    public GameObject[] _swordModeItems;
    public GameObject[] _snowballsModeItems;
    public GameObject[] _carWarsModeItems;
    public GameObject[] _trapModeItems;

    [Header("Items Name")]
    public string[] _tornadoModeItemsName;
    public string[] _swordModeItemsName, _snowballsModeItemsName, _carWarsModeItemsName,
        _trapModeItemsName;

    [Header("Items Description")]
    public string[] _tornadoModeItemsDescription;
    public string[] _swordModeItemsDescription, _snowballsModeItemsDescription, _carWarsModeItemsDescription,
        _trapModeItemsDescription;

    [Header("Items Price")]
    public int[] _tornadoModeItemsPrice;
    public int[] _swordModeItemsPrice, _snowballsModeItemsPrice, _carWarsModeItemsPrice,
        _trapModeItemsPrice;

    /// <summary>
    /// Holds the running money countdown so that a later purchase can stop it.
    /// </summary>
    private Coroutine _coroutine;

    private void Start()
    {
        // GameObject.Find only returns active objects, so every lookup must run before ShopBG is
        // deactivated at the end of this block.
        _audioSource = GetComponent<AudioSource>();
        _menuManager = transform.parent.GetComponent<MenuManager>();
        _modeName = GameObject.Find("ShopBG/ModeBG/ModeName").GetComponent<Text>();
        _itemName = GameObject.Find("ShopBG/ItemBG/ItemName").GetComponent<Text>();
        _descriptionText = GameObject.Find("ShopBG/ItemBG/ItemName/DescriptBG/Description")
            .GetComponent<Text>();
        _priceText = GameObject.Find("ShopBG/ModeBG/ItemZone/Price").GetComponent<Text>();
        _buyButton = GameObject.Find("ShopBG/ItemBG/ItemName/DescriptBG/Description/BuyButton")
            .GetComponent<Button>();
        _shopBG = GameObject.Find("ShopBG");
        _shopBG.SetActive(false);
        // _currentItem is still 0 here, so the first tornado item is shown until a selector is
        // pressed.
        _currentActiveItem = _tornadoModeItems[_currentItem];
        _itemName.text = _tornadoModeItemsName[_currentItem];
        _descriptionText.text = _tornadoModeItemsDescription[_currentItem];
        _priceText.text = _tornadoModeItemsPrice[_currentItem].ToString();
        _currentActiveItem.SetActive(true);
        // State 1 shows "NOT USE" on a red button, state 2 shows "USE" on a green one, and any
        // other value (0 when the key is absent) keeps the numeric price and shows "BUY IT".
        if (PlayerPrefs.GetInt(_currentActiveItem.name) == 1)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "NOT USE";
            _buyButton.GetComponent<Image>().color = new Color(.8f, 0, 0, 1);
        } else if (PlayerPrefs.GetInt(_currentActiveItem.name) == 2)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "USE";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
        else
        {
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "BUY IT";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
    }

    public void OnModeSelectorPressed(int btnID)
    {
        _audioSource.PlayOneShot(_clips[2]);
        // Any nonzero btnID steps forward and 0 steps back.
        _currentItemMode = btnID != 0 ? _currentItemMode + 1 : _currentItemMode - 1;
        // The index wraps at both ends. With five mode names, stepping forward from 4 gives 5,
        // which becomes 0, and stepping back from 0 gives -1, which becomes 4.
        if (_currentItemMode > _menuManager._playModeNames.Length - 1)
        {
            _currentItemMode = 0;
        } else if (_currentItemMode < 0)
        {
            _currentItemMode = _menuManager._playModeNames.Length - 1;
        }
        _modeName.text = _menuManager._playModeNames[_currentItemMode];
        // Each mode switch starts at the first item of the new group.
        _currentItem = 0;

        if (_currentActiveItem != null)
        {
            _currentActiveItem.SetActive(false);
        }

        // Only cases 0 to 4 exist, so the mode names must line up with these five item groups.
        switch (_currentItemMode)
        {
            case 0:
                _currentActiveItem = _tornadoModeItems[_currentItem];
                _itemName.text = _tornadoModeItemsName[_currentItem];
                _descriptionText.text = _tornadoModeItemsDescription[_currentItem];
                _priceText.text = _tornadoModeItemsPrice[_currentItem].ToString();
                break;
            case 1:
                _currentActiveItem = _swordModeItems[_currentItem];
                _itemName.text = _swordModeItemsName[_currentItem];
                _descriptionText.text = _swordModeItemsDescription[_currentItem];
                _priceText.text = _swordModeItemsPrice[_currentItem].ToString();
                break;
            case 2:
                _currentActiveItem = _snowballsModeItems[_currentItem];
                _itemName.text = _snowballsModeItemsName[_currentItem];
                _descriptionText.text = _snowballsModeItemsDescription[_currentItem];
                _priceText.text = _snowballsModeItemsPrice[_currentItem].ToString();
                break;
            case 3:
                _currentActiveItem = _carWarsModeItems[_currentItem];
                _itemName.text = _carWarsModeItemsName[_currentItem];
                _descriptionText.text = _carWarsModeItemsDescription[_currentItem];
                _priceText.text = _carWarsModeItemsPrice[_currentItem].ToString();
                break;
            case 4:
                _currentActiveItem = _trapModeItems[_currentItem];
                _itemName.text = _trapModeItemsName[_currentItem];
                _descriptionText.text = _trapModeItemsDescription[_currentItem];
                _priceText.text = _trapModeItemsPrice[_currentItem].ToString();
                break;
        }
        _currentActiveItem.SetActive(true);
        // This repeats the same state-to-button mapping as in Start, because the price label has
        // just been overwritten with the numeric price.
        if (PlayerPrefs.GetInt(_currentActiveItem.name) == 1)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "NOT USE";
            _buyButton.GetComponent<Image>().color = new Color(.8f, 0, 0, 1);
        }
        else if (PlayerPrefs.GetInt(_currentActiveItem.name) == 2)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "USE";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        } else
        {
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "BUY IT";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
    }

    public void OnItemSelectorPressed(int btnID)
    {
        _audioSource.PlayOneShot(_clips[2]);
        // The index is wrapped inside each case because every group has its own length.
        _currentItem = btnID != 0 ? _currentItem + 1 : _currentItem - 1;

        if (_currentActiveItem != null)
        {
            _currentActiveItem.SetActive(false);
        }

        switch (_currentItemMode)
        {
            case 0:
                // The index wraps as the mode index does. In a three-item group, forward from 2
                // gives 0 and back from 0 gives 2.
                if (_currentItem > _tornadoModeItems.Length - 1)
                {
                    _currentItem = 0;
                } else if (_currentItem < 0)
                {
                    _currentItem = _tornadoModeItems.Length - 1;
                }
                _currentActiveItem = _tornadoModeItems[_currentItem];
                _itemName.text = _tornadoModeItemsName[_currentItem];
                _descriptionText.text = _tornadoModeItemsDescription[_currentItem];
                _priceText.text = _tornadoModeItemsPrice[_currentItem].ToString();
                break;
            case 1:
                if (_currentItem > _swordModeItems.Length - 1)
                {
                    _currentItem = 0;
                }
                else if (_currentItem < 0)
                {
                    _currentItem = _swordModeItems.Length - 1;
                }
                _currentActiveItem = _swordModeItems[_currentItem];
                _itemName.text = _swordModeItemsName[_currentItem];
                _descriptionText.text = _swordModeItemsDescription[_currentItem];
                _priceText.text = _swordModeItemsPrice[_currentItem].ToString();
                break;
            case 2:
                if (_currentItem > _snowballsModeItems.Length - 1)
                {
                    _currentItem = 0;
                }
                else if (_currentItem < 0)
                {
                    _currentItem = _snowballsModeItems.Length - 1;
                }
                _currentActiveItem = _snowballsModeItems[_currentItem];
                _itemName.text = _snowballsModeItemsName[_currentItem];
                _descriptionText.text = _snowballsModeItemsDescription[_currentItem];
                _priceText.text = _snowballsModeItemsPrice[_currentItem].ToString();
                break;
            case 3:
                if (_currentItem > _carWarsModeItems.Length - 1)
                {
                    _currentItem = 0;
                }
                else if (_currentItem < 0)
                {
                    _currentItem = _carWarsModeItems.Length - 1;
                }
                _currentActiveItem = _carWarsModeItems[_currentItem];
                _itemName.text = _carWarsModeItemsName[_currentItem];
                _descriptionText.text = _carWarsModeItemsDescription[_currentItem];
                _priceText.text = _carWarsModeItemsPrice[_currentItem].ToString();
                break;
            case 4:
                if (_currentItem > _trapModeItems.Length - 1)
                {
                    _currentItem = 0;
                }
                else if (_currentItem < 0)
                {
                    _currentItem = _trapModeItems.Length - 1;
                }
                _currentActiveItem = _trapModeItems[_currentItem];
                _itemName.text = _trapModeItemsName[_currentItem];
                _descriptionText.text = _trapModeItemsDescription[_currentItem];
                _priceText.text = _trapModeItemsPrice[_currentItem].ToString();
                break;
        }
        _currentActiveItem.SetActive(true);
        if (PlayerPrefs.GetInt(_currentActiveItem.name) == 1)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "NOT USE";
            _buyButton.GetComponent<Image>().color = new Color(.8f, 0, 0, 1);
        }
        else if (PlayerPrefs.GetInt(_currentActiveItem.name) == 2)
        {
            _priceText.text = "PAID";
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "USE";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
        else
        {
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "BUY IT";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
    }

    public void BackToMenu()
    {
        _audioSource.PlayOneShot(_clips[2]);
        _shopBG.SetActive(false);
        // This places the menu camera at a fixed position and angle before control passes back to
        // the menu.
        _menuManager._cameraTransform.position = new Vector3(2, 11, -5);
        _menuManager._cameraTransform.eulerAngles = new Vector3(80, -90, 0);
        _menuManager.ToMainMenu();
    }

    public void BuyPressed()
    {
        // Owned items only switch between states 1 and 2. No money changes and the price label
        // stays "PAID".
        if (PlayerPrefs.GetInt(_currentActiveItem.name) == 1)
        {
            _audioSource.PlayOneShot(_clips[2]);
            PlayerPrefs.SetInt(_currentActiveItem.name, 2);
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "USE";
            _buyButton.GetComponent<Image>().color = new Color(0, .8f, 0, 1);
        }
        else if (PlayerPrefs.GetInt(_currentActiveItem.name) == 2)
        {
            _audioSource.PlayOneShot(_clips[2]);
            PlayerPrefs.SetInt(_currentActiveItem.name, 1);
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "NOT USE";
            _buyButton.GetComponent<Image>().color = new Color(.8f, 0, 0, 1);
        } else if (PlayerPrefs.GetInt("money") < int.Parse(_priceText.text))
        {
            // A balance equal to the price is allowed. Only a strictly smaller balance fails, and
            // then only the failure sound plays. This int.Parse is reached only when the label
            // still holds the numeric price, because owned items were handled above.
            _audioSource.PlayOneShot(_clips[0]);
        } else
        {
            // The event is sent before the deduction, so it records the balance from before
            // payment.
            Analytics.CustomEvent("Shop Purchases", new Dictionary<string, object>
            {
                { "Item Name", _currentActiveItem.name },
                { "Money Before Pay", PlayerPrefs.GetInt("money") }
            });
            _audioSource.PlayOneShot(_clips[1]);
            // Setting the key to 1 is the purchase itself. The money is taken in the coroutine.
            PlayerPrefs.SetInt(_currentActiveItem.name, 1);
            _buyButton.transform.Find("Text").GetComponent<Text>().text = "NOT USE";
            _buyButton.GetComponent<Image>().color = new Color(.8f, 0, 0, 1);

            // When a countdown is still running, it is stopped and the label jumps to the stored
            // balance, which already includes the earlier deduction. The new coroutine then takes
            // off only this item's price.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _menuManager._moneyText.text = PlayerPrefs.GetInt("money").ToString();
                _coroutine = StartCoroutine(WaitForMoneyCash());
            } else
            {
                _coroutine = StartCoroutine(WaitForMoneyCash());
            }
        }
    }

    IEnumerator WaitForMoneyCash()
    {
        // The old balance is captured before writing so the display can count down from it.
        int money = PlayerPrefs.GetInt("money");
        // The price must be parsed before the next line overwrites the label with "PAID".
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - int.Parse(_priceText.text));
        _priceText.text = "PAID";

        // The shown balance falls by one each frame. For example, from 500 with a price of 120,
        // the stored value becomes 380 at once and the label shows 499 through 380 over 120
        // frames.
        while (money > PlayerPrefs.GetInt("money"))
        {
            money--;
            _menuManager._moneyText.text = money.ToString();
            yield return null;
        }
        // After the loop, the label is set to the stored value, so it ends on the real balance.
        _menuManager._moneyText.text = PlayerPrefs.GetInt("money").ToString();
    }
}
