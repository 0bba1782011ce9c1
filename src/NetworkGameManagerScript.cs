/*
 * Runs one fight scene. On load it connects to Photon, applies the chosen player skins, and finds
 * the HUD, tutorial and pause objects by name. It also shows or hides mode-specific props
 * according to shop settings in PlayerPrefs. The tutorial freezes time until StartGame is called;
 * meanwhile TutorialPage pages through the slides, and GamePause toggles a frozen pause panel.
 * FirstPlayerWin or SecondPlayerWin bumps a static score and starts WaitForEndingSlowMo, which
 * either reloads the scene for the next round or, once a score reaches _roundsToWin, shows the
 * game-over panel and pays out money. Scores, the tutorial flag and the ad counter are static so
 * they outlive those reloads, and RestartLevel and ReturnToMenu clear the scores.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using RootMotion.Dynamics;

//Script for handling everything in the fight scene
public class NetworkGameManagerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Skins for the objects named "Mesh 1" and "Mesh 2". They are static, so whatever is assigned
    /// before the scene loads is applied in Start unless _isTest is set.
    /// </summary>
    public static Mesh _player1_Mesh;
    public static Mesh _player2_Mesh;
    public static Material _player1_Material;
    public static Material _player2_Material;
    /// <summary>
    /// Starts true so the tutorial shows on the first fight. StartGame clears it, and because it is
    /// static it stays false across later scene reloads, so later rounds skip the tutorial.
    /// </summary>
    public static bool _isFirstTime = true;

    /// <summary>
    /// Score at which the match ends. WaitForEndingSlowMo compares each win count to it by equality
    /// and also scales the money reward by it.
    /// </summary>
    public static int _roundsToWin;
    /// <summary>
    /// Counts round reloads and restarts. When a match ends with it at 15 or more, a rewarded video
    /// is shown if one is ready, and the counter goes back to 0.
    /// </summary>
    private static int _adsCounter;
    /// <summary>
    /// Set when a round is decided; GamePause does nothing else while it is true.
    /// </summary>
    public bool _isGameEnd;
    /// <summary>
    /// When true, Start leaves the scene's own meshes and materials in place.
    /// </summary>
    public bool _isTest;

    /// <summary>
    /// True when the scene has no "JoystickWalk 2", meaning player 2 is the AI. _joystick2 then
    /// stays null, so each use of it is guarded by this flag or by a lookup.
    /// </summary>
    private bool _playWithAi;
    /// <summary>
    /// Static so the tally survives the scene reload between rounds.
    /// </summary>
    private static int _player1_WinCount;
    private static int _player2_WinCount;
    private Text _player1_Text;
    private Text _player2_Text;
    private GameObject _gameOverBG;
    private GameObject _gamePauseBG;
    private GameObject _scoreBG;
    private AudioSource _audioSource;
    public AudioClip[] _clips;
    /// <summary>
    /// Children of TutorialSprite/TutorialSlides in hierarchy order; only index 0 is left active at
    /// start.
    /// </summary>
    private GameObject[] _tutorialSlides;
    private Text _pageNumText;
    /// <summary>
    /// _currentTutorialSlide is the page being moved to and _currentActiveSlide is the page now
    /// shown. Both start at 0, matching the slide Start leaves visible.
    /// </summary>
    private int _currentTutorialSlide;
    private int _currentActiveSlide;
    private GameObject _joystick1;
    private GameObject _joystick2;
    private GameObject _pauseButton;

    void Start()
    {
        //Connecting to the network with the game's settings
        PhotonNetwork.ConnectUsingSettings("1.1");
        QualitySettings.shadowProjection = ShadowProjection.CloseFit;

        //Changing the skin for players
        if (GameObject.Find("Mesh 1") != null && !_isTest)
        {
            // Only "Mesh 1" is checked for existence, so a scene that has "Mesh 1" must also have
            // "Mesh 2".
            GameObject.Find("Mesh 1").GetComponent<SkinnedMeshRenderer>().sharedMesh = _player1_Mesh;
            GameObject.Find("Mesh 1").GetComponent<SkinnedMeshRenderer>().sharedMaterial  = _player1_Material;
            GameObject.Find("Mesh 2").GetComponent<SkinnedMeshRenderer>().sharedMesh  = _player2_Mesh;
            GameObject.Find("Mesh 2").GetComponent<SkinnedMeshRenderer>().sharedMaterial = _player2_Material;
        }
        
        _player1_Text = GameObject.Find("ScoreBG/Player 1 Text").GetComponent<Text>();
        _player2_Text = GameObject.Find("ScoreBG/Player 2 Text").GetComponent<Text>();
        // Scores are filled in from the static tallies, so after a round reload the texts already
        // show the running score, e.g. 1 and 0.
        _player1_Text.text = _player1_WinCount.ToString();
        _player2_Text.text = _player2_WinCount.ToString();
        _audioSource = GetComponent<AudioSource>();
        _gameOverBG = GameObject.Find("GameOverBG");
        _gamePauseBG = GameObject.Find("PauseBG");
        _pauseButton = GameObject.Find("PauseButton");
        _scoreBG = GameObject.Find("ScoreBG");
        _joystick1 = GameObject.Find("JoystickWalk");
        //Checking is it AI or ordinary player
        if (GameObject.Find("JoystickWalk 2") == null)
        {
            _playWithAi = true;
        }
        else
        {
            _joystick2 = GameObject.Find("JoystickWalk 2");
        }
        
        //Creating array of the tutorial slide
        _tutorialSlides = new GameObject[
            GameObject.Find("TutorialSprite/TutorialSlides").transform.childCount];
        // The array is sized from the child count and filled in order, and every child except the
        // first is hidden.
        for (int i = 0; i < GameObject.Find("TutorialSprite/TutorialSlides").transform.childCount; i++)
        {
            _tutorialSlides[i] = GameObject.Find("TutorialSprite/TutorialSlides").transform.GetChild(i).gameObject;
            if (i != 0)
                _tutorialSlides[i].SetActive(false);
        }

        _pageNumText = GameObject.Find("PageNumText").GetComponent<Text>();
        // The page counter is 1-based for display: with four slides it starts as "1/4".
        _pageNumText.text = "1/" + _tutorialSlides.Length;

        //Showing tutorial in case it's the first time
        if (_isFirstTime)
        {
            // Time.timeScale is set to 0 just below, so this endless yoyo fade toward 0.1 alpha
            // uses SetUpdate(true) to run on unscaled time. A scaled tween would not move.
            GameObject.Find("TutorialSprite/TapToPlayText").GetComponent<Text>().DOFade(0.1f, 0.7f).SetUpdate(true)
                .SetLoops(-1, LoopType.Yoyo);
            // Freezing time holds the fight until StartGame restores it; the score texts and
            // joysticks stay hidden until then.
            Time.timeScale = 0f;
            _player1_Text.gameObject.SetActive(false);
            _player2_Text.gameObject.SetActive(false);
            _joystick1.SetActive(false);
            if (GameObject.Find("JoystickWalk 2") != null)
            {
                _joystick2.SetActive(false);
            }

            if (GameObject.Find("MusicBG") != null)
            {
                // Background music is lowered during the tutorial and raised to 0.4 by StartGame.
                GameObject.Find("MusicBG").GetComponent<AudioSource>().volume = 0.1f;
            }
        }
        else
        {
            GameObject.Find("TutorialSprite").SetActive(false);
        }
        
        //Activating feature depends on the map
        var activeSceneName = SceneManager.GetActiveScene().name;
        // The last four characters of the scene name are dropped before matching, so a scene named
        // like a case label plus four more characters gets that mode's setup. Names that match no
        // case skip this setup, and a name shorter than four characters makes Substring throw.
        switch (activeSceneName.Substring(0, activeSceneName.Length-4))
        {
                case "Tornado Mode":
                {
                    // Shop purchases are stored as PlayerPrefs ints, and only 1 is owned and in use;
                    // a missing key reads as 0, so an unbought or switched-off option stays off.
                    if (PlayerPrefs.GetInt("Drunk Viking Tornado") != 1)
                    {
                        GameObject.Find("DrunkBot Right").SetActive(false);
                        GameObject.Find("DrunkBot Left").SetActive(false);
                    }
                    break;
                }
                // The "Axe Sword" setting picks which weapon stays: 1 hides each Sword child and
                // keeps the axe, while any other value hides each Axe child. Character 2 carries
                // KnifeModeAIWeaponScript against the AI and WeaponKnifeModeScriptUpd otherwise,
                // so its lookup differs.
                case "Sword Mode":
                {
                    if (PlayerPrefs.GetInt("Axe Sword") == 1)
                    {
                        GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<WeaponKnifeModeScriptUpd>()
                            .transform.Find("Sword").gameObject.SetActive(false);
                        if (_playWithAi)
                        {
                            GameObject.FindGameObjectWithTag("Character 2")
                                .GetComponentInChildren<KnifeModeAIWeaponScript>()
                                .transform.Find("Sword").gameObject.SetActive(false);
                        }
                        else
                        {
                            GameObject.FindGameObjectWithTag("Character 2")
                                .GetComponentInChildren<WeaponKnifeModeScriptUpd>()
                                .transform.Find("Sword").gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<WeaponKnifeModeScriptUpd>()
                            .transform.Find("Axe").gameObject.SetActive(false);
                        if (_playWithAi)
                        {
                            GameObject.FindGameObjectWithTag("Character 2")
                                .GetComponentInChildren<KnifeModeAIWeaponScript>()
                                .transform.Find("Axe").gameObject.SetActive(false);
                        }
                        else
                        {
                            GameObject.FindGameObjectWithTag("Character 2")
                                .GetComponentInChildren<WeaponKnifeModeScriptUpd>()
                                .transform.Find("Axe").gameObject.SetActive(false);
                        }
                    }

                    break;
                }
                case "Snowballs Mode":
                {
                    if (PlayerPrefs.GetInt("Prickly Snowball Snowballs") == 1)
                    {
                        GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<SnowballScript>()
                            .transform.Find("Normal Snowball").gameObject.SetActive(false);
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<SnowballScript>()
                            .transform.Find("Normal Snowball").gameObject.SetActive(false);
                        // Every SnowballScript reads this static flag when it collides, so it is
                        // set here at scene start.
                        SnowballScript._isPricklySnowball = true;
                    }
                    else
                    {
                        GameObject.FindGameObjectWithTag("Character 1").GetComponentInChildren<SnowballScript>()
                            .transform.Find("Prickly Snowball").gameObject.SetActive(false);
                        GameObject.FindGameObjectWithTag("Character 2").GetComponentInChildren<SnowballScript>()
                            .transform.Find("Prickly Snowball").gameObject.SetActive(false); 
                        SnowballScript._isPricklySnowball = false;
                    }

                    break;
                }
                case "CarWars Mode":
                {
                    // With the police car option, the traffic object is hidden; without it, both
                    // police cars are hidden.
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
                }
                case "Trap Mode":
                {
                    if (PlayerPrefs.GetInt("Club Trap") != 1)
                    {
                        GameObject.Find("PowerUp").SetActive(false);
                    }

                    break;
                }
        }

       
        //Starting game's music
        if (GameObject.Find("MusicBG")!=null)
        {
            // The clip is swapped and restarted only when it differs, so a MusicBG already playing
            // _clips[2] is not restarted.
            if (GameObject.Find("MusicBG").GetComponent<AudioSource>().clip != _clips[2])
            {
                GameObject.Find("MusicBG").GetComponent<AudioSource>().clip = _clips[2];
                GameObject.Find("MusicBG").GetComponent<AudioSource>().Play();
            }
        }
    }

    //Create and join into room after lobby was joined
    public virtual void OnJoinedLobby()
    {
        // Photon calls this by name once ConnectUsingSettings has reached the lobby. Every client
        // asks for the same room name, "Room", joining it if it exists and creating it otherwise.
        PhotonNetwork.JoinOrCreateRoom("Room", null, null);
    }

    public virtual void OnJoinedRoom()
    {
    }

    //Activate all weapons and player's abilities after tutorial page
    public void StartGame()
    {
        // Undoes the tutorial state set in Start. It clears _isFirstTime so reloads skip the
        // tutorial, restores time to 1, and shows the joysticks (the second only in two-player
        // mode), the scores and the pause button. It also raises the music.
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
        if (GameObject.Find("MusicBG") != null)
        {
            GameObject.Find("MusicBG").GetComponent<AudioSource>().volume = 0.4f;
        }
    }

    //Page counter for tutorial scene
    public void TutorialPage(bool isNextPage)
    {
        _audioSource.PlayOneShot(_clips[3]);
        // Moves one page and wraps at either end. With 4 slides, next from index 3 gives 4, which
        // wraps to 0, and previous from 0 gives -1, which wraps to 3.
        _currentTutorialSlide += isNextPage ? 1 : -1;
        if (_currentTutorialSlide > _tutorialSlides.Length - 1)
        {
            _currentTutorialSlide = 0;
        }
        else if (_currentTutorialSlide < 0)
        {
            _currentTutorialSlide = _tutorialSlides.Length - 1;
        }

        // The shown slide is hidden before the new one is shown, and the new index is then
        // recorded for the next call.
        _tutorialSlides[_currentActiveSlide].SetActive(false);
        _tutorialSlides[_currentTutorialSlide].SetActive(true);
        _currentActiveSlide = _currentTutorialSlide;
        _pageNumText.text = (_currentTutorialSlide + 1) + "/" + _tutorialSlides.Length;
    }

    //Pause game
    public void GamePause()
    {
        _audioSource.PlayOneShot(_clips[3]);
        // The pause button's visibility doubles as the paused flag. If it is visible the game is
        // running, so a press pauses; if it is hidden the game is paused, so a press resumes. Once
        // _isGameEnd is set, neither branch runs.
        if (_pauseButton.activeInHierarchy && !_isGameEnd)
        {
            _audioSource.PlayOneShot(_clips[1]);
            // SetUpdate(true) keeps the slide-in moving even though time is frozen to 0 at the end
            // of this branch.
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
            // Slides the panel back up to y 380, and time restarts at 1.
            _gamePauseBG.GetComponent<RectTransform>().DOAnchorPosY(380, 0.5f).SetEase(Ease.InCubic).SetUpdate(true);
            _pauseButton.SetActive(true);
            _joystick1.SetActive(true);
            if (!_playWithAi)
            {
                _joystick2.SetActive(true);
            }

            Time.timeScale = 1f;
        }
    }

    //Function for add win count to first player
    public void FirstPlayerWin()
    {
        _player1_WinCount++;
        _player1_Text.text = _player1_WinCount.ToString();
        StartCoroutine(WaitForEndingSlowMo());
    }
    
    //Function for add win count to second player
    public void SecondPlayerWin()
    {
        _player2_WinCount++;
        _player2_Text.text = _player2_WinCount.ToString();
        StartCoroutine(WaitForEndingSlowMo());
    }

    private IEnumerator WaitForEndingSlowMo()
    {
        // Hiding the pause button and setting _isGameEnd keep GamePause from acting during the
        // slow motion.
        _pauseButton.SetActive(false);
        _isGameEnd = true;
        // This first wait runs in scaled time at normal speed. After timeScale drops to 0.2 the
        // waits use real time, since a scaled 1 s would last 5 real seconds.
        yield return new WaitForSeconds(0.2f);
        Time.timeScale = 0.2f;
        // The physics step is scaled with game speed: at 0.2 it becomes 0.002 s, and at 1 it is
        // 0.01 s.
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        yield return new WaitForSecondsRealtime(1f);
        
        //Checking a win count and restarting a scene or ending a game depending on this
        if (_player1_WinCount == _roundsToWin || _player2_WinCount == _roundsToWin)
        {
            // A rewarded video is considered only when "noads" reads 0 (a missing key reads 0) and
            // the counter has reached 15. The counter resets even when no ad is ready.
            if (PlayerPrefs.GetInt("noads") == 0)
            {
                if (_adsCounter >= 15)
                {
                    if (Advertisement.IsReady("rewardedVideo"))
                    {
                        Advertisement.Show("rewardedVideo");
                    }

                    _adsCounter = 0;
                }
            }
            
            //UI animation to end scene
            _audioSource.volume = 1f;
            _audioSource.PlayOneShot(_clips[0]);
            // The joysticks slide off to x -200 and 200, the score bar moves to y 50, and then the
            // game-over panel drops in. SetUpdate(true) and real-time waits keep this running at
            // full pace while timeScale is 0.2.
            _joystick1.GetComponent<RectTransform>().DOAnchorPosX(-200, 0.5f).SetUpdate(true);
            if (!_playWithAi)
                _joystick2.GetComponent<RectTransform>().DOAnchorPosX(200, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);
            _audioSource.PlayOneShot(_clips[0]);
            _scoreBG.GetComponent<RectTransform>().DOAnchorPosY(50, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);
            _audioSource.PlayOneShot(_clips[1]);
            _gameOverBG.GetComponent<RectTransform>().DOAnchorPosY(0, 1f).SetEase(Ease.OutCubic).SetUpdate(true);
            // The player with the higher tally is named the winner.
            _gameOverBG.transform.Find("WinnerBG/WinnerText").GetComponent<Text>().text =
                _player1_WinCount > _player2_WinCount ? "Player 1 Win!" : "Player 2 Win";

            _gameOverBG.transform.Find("KillCountBG/ScoreText").GetComponent<Text>().text =
                _player1_WinCount + " : " + _player2_WinCount;
            
            // Against the AI, a win pays 10 per round needed and a loss pays a flat 10, so with 3
            // rounds a win gives 30. Two-player matches pay 4 per round regardless of the winner,
            // 12 for 3 rounds.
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
                earnedMoney = _roundsToWin*4;
            }

            _gameOverBG.transform.Find("DollarBG/MoneyText").GetComponent<Text>().text = "+ " + earnedMoney;

            // The reward is added to the stored "money" total; a missing key reads as 0.
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + earnedMoney);
            yield return new WaitForSecondsRealtime(0.3f);
            _audioSource.PlayOneShot(_clips[1]);
        }
        else
        {
            // Before the next round, speed and physics step return to normal so the 2 s wait lasts
            // 2 real seconds. The reload keeps the static tallies and counts toward the ad
            // counter.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.01f * Time.timeScale;
            yield return new WaitForSeconds(2f);
            _adsCounter++;
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void RestartLevel()
    {
        _adsCounter++;
        _audioSource.PlayOneShot(_clips[3]);
        // Time scale and physics step are reset because this may be called while paused at 0 or in
        // slow motion at 0.2, and loading a scene does not reset Time.timeScale. Clearing the
        // static tallies makes the next match start at 0 : 0.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        _player1_WinCount = 0;
        _player2_WinCount = 0;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ReturnToMenu()
    {
        _audioSource.PlayOneShot(_clips[3]);
        // Resets time and tallies for the same reasons as RestartLevel, but does not count toward
        // the ad counter.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        _player1_WinCount = 0;
        _player2_WinCount = 0;
        SceneManager.LoadScene("Menu");
    }
}
