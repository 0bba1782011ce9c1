/*
 * Runs a round-based two-player match scene, where each round is one load of the scene. Start
 * finds the UI objects by name and applies the chosen meshes and materials. On the first load of
 * the session it shows a tutorial with time frozen. It also switches mode-specific props on or off
 * from PlayerPrefs flags, chosen by the scene name. The win counts are static, so they survive the
 * scene reload that starts each new round. FirstPlayerWin and SecondPlayerWin run a slow-motion
 * coroutine that either reloads for the next round or, once a count reaches _roundsToWin, shows
 * the game-over panel and pays money. Every public method relies on fields that Start assigns.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene reloads; it stays true until StartGame runs, which means only
    /// the first load of a session shows the tutorial.
    /// </summary>
    public static bool _isFirstTime = true;

    /// <summary>
    /// Start applies these static meshes and their materials only when at least one of the two
    /// meshes has been set.
    /// </summary>
    public static Mesh _player1_Mesh;
    public static Mesh _player2_Mesh;

    public static Material _player1_Material;
    public static Material _player2_Material;

    /// <summary>
    /// The match ends when either static win count equals this value.
    /// </summary>
    public static int _roundsToWin;

    /// <summary>
    /// Set true when a round is decided, and it blocks GamePause from then on. A reloaded scene
    /// gets a new instance, so it starts false again.
    /// </summary>
    [HideInInspector]
    public bool _isGameEnd;

    /// <summary>
    /// True when no "JoystickWalk 2" object exists; _joystick2 then stays null, and each use of it
    /// checks this flag first.
    /// </summary>
    bool _playWithAi;
    
    /// <summary>
    /// Static so the running score carries across each SceneManager.LoadScene; only RestartLevel
    /// and ReturnToMenu reset them.
    /// </summary>
    static int _player1_WinCount;
    static int _player2_WinCount;
    Text _player1_Text;
    Text _player2_Text;
    GameObject _gameOverBG;
    GameObject _gamePauseBG;
    GameObject _scoreBG;

    AudioSource _audioSource;

    /// <summary>
    /// Index 2 is the music track, 3 plays on every button press, and 0, 1 and 4 are used for the
    /// panel animations.
    /// </summary>
    public AudioClip[] _clips;
    GameObject[] _tutorialSlides;
    Text _pageNumText;
    /// <summary>
    /// Both indices start at 0, which matches Start leaving only slide 0 active.
    /// </summary>
    int _currentTutorialSlide;
    int _currentActiveSlide;

    GameObject _joystick1;
    GameObject _joystick2;
    GameObject _pauseButton;

    void Start()
    {
        QualitySettings.shadowProjection = ShadowProjection.CloseFit;
        if (GameObject.Find("Mesh 1"))
        {
            if (_player1_Mesh != null || _player2_Mesh != null)
            {
                GameObject.Find("Mesh 1").GetComponent<SkinnedMeshRenderer>().sharedMesh = _player1_Mesh;
                GameObject.Find("Mesh 1").GetComponent<SkinnedMeshRenderer>().sharedMaterial = _player1_Material;
                GameObject.Find("Mesh 2").GetComponent<SkinnedMeshRenderer>().sharedMesh = _player2_Mesh;
                GameObject.Find("Mesh 2").GetComponent<SkinnedMeshRenderer>().sharedMaterial = _player2_Material;
            }
        }

        _player1_Text = GameObject.Find("ScoreBG/Player 1 Text").GetComponent<Text>();
        _player2_Text = GameObject.Find("ScoreBG/Player 2 Text").GetComponent<Text>();

        // Shows the persisted score, so after two rounds won by player 1 the left text reads "2".
        _player1_Text.text = _player1_WinCount.ToString();
        _player2_Text.text = _player2_WinCount.ToString();

        _audioSource = GetComponent<AudioSource>();

        _gameOverBG = GameObject.Find("GameOverBG");
        _gamePauseBG = GameObject.Find("PauseBG");
        _pauseButton = GameObject.Find("PauseButton");

        _scoreBG = GameObject.Find("ScoreBG");

        _joystick1 = GameObject.Find("JoystickWalk");

        // A missing second joystick means the opponent is the AI, and the weapon lookup below
        // changes to match.
        if (GameObject.Find("JoystickWalk 2") == null)
        {
            _playWithAi = true;
        }
        else
        {
            _joystick2 = GameObject.Find("JoystickWalk 2");
        }

        // The array is sized from the child count, and the loop hides every slide except the
        // first.
        _tutorialSlides = new GameObject[GameObject.Find("TutorialSprite/TutorialSlides").transform.childCount];

        for (int i = 0; i < GameObject.Find("TutorialSprite/TutorialSlides").transform.childCount; i++)
        {
            _tutorialSlides[i] = GameObject.Find("TutorialSprite/TutorialSlides").transform.GetChild(i).gameObject;
            if (i != 0)
            {
                _tutorialSlides[i].SetActive(false);
            }
        }

        _pageNumText = GameObject.Find("PageNumText").GetComponent<Text>();
        // With five slides the counter starts as "1/5".
        _pageNumText.text = "1/" + _tutorialSlides.Length;

        if (_isFirstTime)
        {
            // SetUpdate(true) makes the blinking tween run on unscaled time, so it keeps animating
            // after timeScale is set to 0 below.
            GameObject.Find("TutorialSprite/TapToPlayText").GetComponent<Text>().DOFade(0.1f, 0.7f).SetUpdate(true)
                .SetLoops(-1, LoopType.Yoyo);

            Time.timeScale = 0;

            _player1_Text.gameObject.SetActive(false);
            _player2_Text.gameObject.SetActive(false);
            _joystick1.SetActive(false);

            if (GameObject.Find("JoystickWalk 2"))
            {
                _joystick2.SetActive(false);
            }

            if (GameObject.Find("MusicBG"))
            {
                // Music is lowered during the tutorial; StartGame raises it to 0.4.
                GameObject.Find("MusicBG").GetComponent<AudioSource>().volume = 0.1f;
            }
        }
        else
        {
            // Later rounds skip the tutorial and start unpaused.
            GameObject.Find("TutorialSprite").SetActive(false);
        }

        // Drops the last four characters of the scene name. Only scenes named as a mode plus four
        // more characters match a case; any other scene falls through with no change.
        switch (SceneManager.GetActiveScene().name.Substring(0, SceneManager.GetActiveScene().name.Length - 4))
        {
            case "Tornado Mode":
                // Only 1 is owned and in use: an item not bought (0) or switched off (2) stays off.
                if (PlayerPrefs.GetInt("Drunk Viking Tornado") != 1)
                {
                    GameObject.Find("DrunkBot Right").SetActive(false);
                    GameObject.Find("DrunkBot Left").SetActive(false);
                }
                break;
            case "Sword Mode":
                // Axe owned: the sword is hidden on both characters, otherwise the axe is. The AI
                // opponent carries a different weapon component.
                if (PlayerPrefs.GetInt("Axe Sword") == 1)
                {
                    GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<WeaponKnifeModeScriptUpd>().transform.Find("Sword").gameObject.SetActive(false);
                    if (_playWithAi)
                    {
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<KnifeModeAIWeaponScript>().transform.Find("Sword").gameObject.SetActive(false);
                    }
                    else
                    {
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<WeaponKnifeModeScriptUpd>().transform.Find("Sword").gameObject.SetActive(false);
                    }


                }
                else
                {
                    GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<WeaponKnifeModeScriptUpd>().transform.Find("Axe").gameObject.SetActive(false);
                    if (_playWithAi)
                    {
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<KnifeModeAIWeaponScript>().transform.Find("Axe").gameObject.SetActive(false);
                    }
                    else
                    {
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<WeaponKnifeModeScriptUpd>().transform.Find("Axe").gameObject.SetActive(false);
                    }
                }
                break;
            case "Snowballs Mode":
                if (PlayerPrefs.GetInt("Prickly Snowball Snowballs") == 1)
                {
                    GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<SnowballScript>().transform.Find("Normal Snowball").gameObject.SetActive(false);
                    GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<SnowballScript>().transform.Find("Normal Snowball").gameObject.SetActive(false);

                    // A static flag read by SnowballScript, set in both branches so it never keeps
                    // the value from an earlier scene.
                    SnowballScript._isPricklySnowball = true;
                }
                else
                {
                    GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<SnowballScript>().transform.Find("Prickly Snowball").gameObject.SetActive(false);
                    GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<SnowballScript>().transform.Find("Prickly Snowball").gameObject.SetActive(false);
                    SnowballScript._isPricklySnowball = false;
                }
                break;
            case "CarWars Mode":
                // The police cars replace the traffic when owned; otherwise the police cars are
                // hidden.
                if (PlayerPrefs.GetInt("Police Car CarWars") == 1)
                {
                    GameObject.Find("Traffic").SetActive(false);
                }
                else
                {
                    GameObject.Find("PoliceCar 1").SetActive(false);
                    GameObject.Find("PoliceCar 2").SetActive(false);
                }
                break;
            case "Trap Mode":
                if (PlayerPrefs.GetInt("Club Trap") != 1)
                {
                    GameObject.Find("PowerUp").SetActive(false);
                }
                break;

        }
        if (GameObject.Find("MusicBG"))
        {
            // The clip is swapped only when it differs, so reloading a round does not restart the
            // music.
            if (GameObject.Find("MusicBG").GetComponent<AudioSource>().clip != _clips[2])
            {
                GameObject.Find("MusicBG").GetComponent<AudioSource>().clip = _clips[2];
                GameObject.Find("MusicBG").GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Called from the tutorial tap; clearing _isFirstTime means the reloads for later rounds skip
    /// the tutorial.
    /// </summary>
    public void StartGame()
    {
        _audioSource.PlayOneShot(_clips[3]);

        _isFirstTime = false;
        Time.timeScale = 1f;
        GameObject.Find("TutorialSprite").SetActive(false);

        _joystick1.SetActive(true);

        if (!_playWithAi)
        {
            _joystick2.SetActive(true);
        }

        _player1_Text.gameObject.SetActive(true);
        _player2_Text.gameObject.SetActive(true);

        _pauseButton.SetActive(true);

        if (GameObject.Find("MusicBG"))
        {
            GameObject.Find("MusicBG").GetComponent<AudioSource>().volume = 0.4f;
        }
    }

    public void TutorialPage(bool isNextPage)
    {
        _audioSource.PlayOneShot(_clips[3]);

        if (isNextPage)
        {
            _currentTutorialSlide++;
        }
        else
        {
            _currentTutorialSlide--;
        }

        // Wraps in both directions. With 3 slides, next from index 2 gives 3, which resets to 0
        // and shows "1/3"; back from 0 gives -1, which becomes 2 and shows "3/3".
        if (_currentTutorialSlide > _tutorialSlides.Length - 1)
        {
            _currentTutorialSlide = 0;
        }
        else if (_currentTutorialSlide < 0)
        {
            _currentTutorialSlide = _tutorialSlides.Length - 1;
        }

        // The slide that was shown is hidden through _currentActiveSlide before the new one is
        // shown, so only one is ever visible.
        _tutorialSlides[_currentActiveSlide].SetActive(false);
        _tutorialSlides[_currentTutorialSlide].SetActive(true);
        _currentActiveSlide = _currentTutorialSlide;
        _pageNumText.text = (_currentTutorialSlide + 1) + "/" + _tutorialSlides.Length;
    }

    /// <summary>
    /// The pause button's visibility holds the paused state. Visible means running, so the press
    /// pauses; hidden means paused, so it resumes. Once _isGameEnd is set, neither branch runs.
    /// </summary>
    public void GamePause()
    {
        _audioSource.PlayOneShot(_clips[3]);

        if (_pauseButton.activeInHierarchy && !_isGameEnd)
        {
            _audioSource.PlayOneShot(_clips[1]);

            // Unscaled update lets the panel slide in even though timeScale becomes 0 right after.
            _gamePauseBG.GetComponent<RectTransform>().DOAnchorPosY(0, 1f).SetEase(Ease.OutCubic).SetUpdate(true);
            _pauseButton.SetActive(false);

            _joystick1.SetActive(false);
            if (!_playWithAi)
            {
                _joystick2.SetActive(false);
            }

            Time.timeScale = 0;
        }
        else if (!_pauseButton.activeInHierarchy && !_isGameEnd)
        {
            _audioSource.PlayOneShot(_clips[4]);

            // Slides the pause panel back up to 380 before the game resumes.
            _gamePauseBG.GetComponent<RectTransform>().DOAnchorPosY(380f, 0.5f).SetEase(Ease.InCubic).SetUpdate(true);
            _pauseButton.SetActive(true);

            _joystick1.SetActive(true);
            if (!_playWithAi)
            {
                _joystick2.SetActive(true);
            }

            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Raises the static count before the coroutine reads it to decide whether the match is over.
    /// </summary>
    public void FirstPlayerWin()
    {
        _player1_WinCount++;
        _player1_Text.text = _player1_WinCount.ToString();

        StartCoroutine(WaitForEndingSlowMo());
    }

    public void SecondPlayerWin()
    {
        _player2_WinCount++;
        _player2_Text.text = _player2_WinCount.ToString();

        StartCoroutine(WaitForEndingSlowMo());
    }

    /// <summary>
    /// The first wait uses scaled time at normal speed. Then timeScale becomes 0.2 and
    /// fixedDeltaTime 0.01 × 0.2 = 0.002, so physics keeps the same number of steps per game
    /// second. Later waits use real time because scaled time now runs slowly.
    /// </summary>
    IEnumerator WaitForEndingSlowMo()
    {
        _pauseButton.SetActive(false);
        _isGameEnd = true;

        yield return new WaitForSeconds(0.2f);

        Time.timeScale = 0.2f;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;

        yield return new WaitForSecondsRealtime(1f);

        // With _roundsToWin 3, a 3:1 score ends the match, while 2:1 goes to the next round.
        if (_player1_WinCount == _roundsToWin || _player2_WinCount == _roundsToWin)
        {
            // ADS
            if (PlayerPrefs.GetInt("noads") == 0 && PlayerPrefs.GetInt("adsCounter") >= 10)
            {
                if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
                {
                    UnityEngine.Advertisements.Advertisement.Show("rewardedVideo");
                }
                PlayerPrefs.SetInt("adsCounter", 0);
            }
            // ADS

            _audioSource.volume = 1;
            _audioSource.PlayOneShot(_clips[0]);

            // Slides the joysticks off-screen; the second one moves only in two-player mode.
            _joystick1.GetComponent<RectTransform>().DOAnchorPosX(-200f, 0.5f).SetUpdate(true);
            if (!_playWithAi)
            {
                _joystick2.GetComponent<RectTransform>().DOAnchorPosX(200f, 0.5f).SetUpdate(true);
            }
            yield return new WaitForSecondsRealtime(0.5f);

            _audioSource.PlayOneShot(_clips[0]);
            _scoreBG.GetComponent<RectTransform>().DOAnchorPosY(50f, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);

            _audioSource.PlayOneShot(_clips[1]);
            _gameOverBG.GetComponent<RectTransform>().DOAnchorPosY(0, 1f).SetEase(Ease.OutCubic).SetUpdate(true);

            // The larger count wins; the counts can't be equal here because only one of them just
            // reached the target.
            _gameOverBG.transform.Find("WinnerBG/WinnerText").GetComponent<Text>().text
                   = _player1_WinCount > _player2_WinCount ? "Player 1 Win!" : "Player 2 Win";

            _gameOverBG.transform.Find("KillCountBG/ScoreText").GetComponent<Text>().text
                = _player1_WinCount + " : " + _player2_WinCount;

            // With _roundsToWin 3: in an AI match, player 1 winning earns 30 and losing earns 10;
            // a two-player match always earns 12.
            int earnedMoney;
            if (_playWithAi)
            {
                if (_player1_WinCount == _roundsToWin)
                {
                    earnedMoney = _roundsToWin * 10;
                }
                else
                {
                    earnedMoney = 10;
                }
            }
            else
            {
                earnedMoney = _roundsToWin * 4;
            }

            _gameOverBG.transform.Find("DollarBG/MoneyText").GetComponent<Text>().text
                = "+ " + earnedMoney;

            // Adds the reward to the money total stored in PlayerPrefs.
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + earnedMoney);

            yield return new WaitForSecondsRealtime(0.3f);
            _audioSource.PlayOneShot(_clips[1]);
        }
        else
        {
            // Restores normal speed and physics step so the next round loads at full speed.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.01f * Time.timeScale;

            // A scaled wait, which at timeScale 1 lasts 2 seconds.
            yield return new WaitForSeconds(2f);

            PlayerPrefs.SetInt("adsCounter", PlayerPrefs.GetInt("adsCounter") + 1);
            // Reloading keeps the static counts, so the next round starts from the current score.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void RestartLevel()
    {
        // A restart also counts toward the ad threshold, and the counts are cleared so the match
        // starts over at 0:0.
        PlayerPrefs.SetInt("adsCounter", PlayerPrefs.GetInt("adsCounter") + 1);

        _audioSource.PlayOneShot(_clips[3]);

        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;

        _player1_WinCount = 0;
        _player2_WinCount = 0;

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Unlike RestartLevel, this does not increase adsCounter; it clears the score so the next
    /// match starts at 0:0.
    /// </summary>
    public void ReturnToMenu()
    {
        _audioSource.PlayOneShot(_clips[3]);

        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;

        _player1_WinCount = 0;
        _player2_WinCount = 0;

        SceneManager.LoadScene("Menu");
    }
}
