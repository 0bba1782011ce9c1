// The scenes, set up in code as the scene files would hold them: only what the scripts look up,
// what a command names, and the inspector values that the scripts read. Art is blank placeholders.
using System;
using System.Linq;
using RootMotion.Dynamics;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These names match the mode cases in Build and BuildCharacter, and their order sets the order
    /// of Names.
    /// </summary>
    static readonly string[] _modes = { "Tornado Mode", "Sword Mode", "Snowballs Mode", "CarWars Mode", "Trap Mode" };

    /// <summary>
    /// Names holds "Menu" followed by three scenes per mode, such as "Tornado Mode 1v1", "Tornado
    /// Mode Bot" and "Tornado Mode Net", which makes 16 names; the load command accepts only these.
    /// </summary>
    public static readonly string[] Names =
        new[] { "Menu" }.Concat(_modes.SelectMany(m => new[] { m + " 1v1", m + " Bot", m + " Net" })).ToArray();

    /// <summary>
    /// The loader calls this after the old scene's root objects are cleared, so every object it
    /// adds becomes part of the new scene.
    /// </summary>
    public static void Build(string scene)
    {
        if (scene == "Menu")
        {
            BuildMenu();
            return;
        }
        // Every suffix is three letters after a space, so "Sword Mode Bot" gives the mode "Sword
        // Mode" (length minus 4 drops the space as well) and the kind "Bot".
        string mode = scene.Substring(0, scene.Length - 4), kind = scene.Substring(scene.Length - 3);
        BuildFightUI(kind);
        BuildCharacter(1, mode, false, -3);
        // Only a Bot scene makes player 2 an AI; the players stand at x -3 and x 3.
        BuildCharacter(2, mode, kind == "Bot", 3);
        switch (mode)
        {
            case "Tornado Mode":
                Add("DrunkBot Right");
                Add("DrunkBot Left");
                break;
            case "CarWars Mode":
                Add("Traffic");
                Add("PoliceCar 1");
                Add("PoliceCar 2");
                break;
            case "Trap Mode":
                Add("PowerUp");
                break;
            case "Snowballs Mode":
                Add("Ground").tag = "Ground";
                var dummy = Add("Dummy");
                // This builds Dummy/Ragdoll/Head, where the ragdoll holds a PuppetMaster and the
                // head a Rigidbody, which is the same layout as a player's ragdoll.
                var head = Add("Head", Add("Ragdoll", dummy, typeof(PuppetMaster)), typeof(Rigidbody));
                head.tag = "EnvironmentRagdoll";
                head.transform.position = new Vector3(0, 1.7f, 5);
                // A second head, Dummy/Character/Root/Head, is placed at the same point (0, 1.7,
                // 5) as the ragdoll head, just as each player has two heads.
                Add("Head", Add("Root", Add("Character", dummy))).transform.position = new Vector3(0, 1.7f, 5);
                break;
        }
    }

    static void BuildFightUI(string kind)
    {
        // The object is named GameManager because the controllers' Death methods find it by that
        // name and send it the win messages.
        var manager = Add("GameManager", null, typeof(AudioSource));
        // A Net scene gets the network manager and the other kinds get the local one; each is
        // given five clips.
        if (kind == "Net")
        {
            manager.AddComponent<NetworkGameManagerScript>()._clips = Clips(5);
        }
        else
        {
            manager.AddComponent<GameManager>()._clips = Clips(5);
        }

        // The x and y values become anchored positions, which show prints after the @.
        var score = Ui("ScoreBG", null, 0, -50);
        Ui("Player 1 Text", score, -100, 0, "0");
        Ui("Player 2 Text", score, 100, 0, "0");
        var gameOver = Ui("GameOverBG", null, 0, 380);
        Ui("WinnerText", Ui("WinnerBG", gameOver, 0, 100), 0, 0, "");
        Ui("ScoreText", Ui("KillCountBG", gameOver, 0, 0), 0, 0, "");
        Ui("MoneyText", Ui("DollarBG", gameOver, 0, -100), 0, 0, "");
        Ui("PauseBG", null, 0, 380);
        Ui("PauseButton", null, 0, -30);
        Ui("JoystickWalk", null, 150, 150);
        // A second joystick is added only when both players are human, that is in 1v1 and Net
        // scenes.
        if (kind != "Bot")
        {
            Ui("JoystickWalk 2", null, -150, 150);
        }

        var tutorial = Ui("TutorialSprite", null, 0, 0);
        var slides = Ui("TutorialSlides", tutorial, 0, 0);
        // This adds three slides, Slide 1 to Slide 3, under TutorialSlides.
        for (int i = 1; i <= 3; i++)
        {
            Ui("Slide " + i, slides, 0, 0);
        }
        Ui("TapToPlayText", tutorial, 0, -150, "TAP TO PLAY");
        Ui("PageNumText", tutorial, 0, -100, "");
        Add("MusicBG", null, typeof(AudioSource));
        // Each renderer gets an empty Mesh, so its sharedMesh is not null.
        Add("Mesh 1", null, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
        Add("Mesh 2", null, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
    }

    static void BuildCharacter(int n, string mode, bool ai, float x)
    {
        var player = Add("Player " + n);
        var ragdoll = Add("Ragdoll", player, typeof(PuppetMaster));
        // The tag "Character 1" or "Character 2" is what the player controller's Death checks to
        // decide who wins.
        var character = Add(ai ? "AI" : "Character", player);
        character.tag = "Character " + n;
        var root = Add("Root", character);
        // Each part is built twice, once under the ragdoll with a Rigidbody and the tag
        // "CharacterRagdoll n", and once as a plain object under Root; for player 2 both heads sit
        // at (3, 1.7, 0).
        foreach (var (part, y) in new[] { ("Pelvis", 1f), ("Head", 1.7f) })
        {
            var ragdollPart = Add(part, ragdoll, typeof(Rigidbody));
            ragdollPart.tag = "CharacterRagdoll " + n;
            // The chained assignment puts the ragdoll part and the plain part at the same
            // position.
            ragdollPart.transform.position = Add(part, root).transform.position = new Vector3(x, y, 0);
        }

        if (mode == "Sword Mode")
        {
            // The AI gets the AI weapon marker and a human gets the player's, each with Sword and
            // Axe children.
            var weapons = Add("Weapons", character, ai ? typeof(KnifeModeAIWeaponScript) : typeof(WeaponKnifeModeScriptUpd));
            Add("Sword", weapons);
            Add("Axe", weapons);
        }
        else if (mode == "Snowballs Mode")
        {
            // The controller sits on the character object, so Death's transform.parent is "Player
            // n", whose Ragdoll child holds the PuppetMaster it sets to Dead.
            character.AddComponent(ai ? typeof(SnowballsModeAIControllerScript) : typeof(SnowballsModePlayerControllerScript));
            var snowball = Add("Snowball " + n, character, typeof(Rigidbody), typeof(AudioSource));
            snowball.transform.position = new Vector3(x, 1.2f, 0);
            var script = snowball.AddComponent<SnowballScript>();
            script._audioSource = snowball.GetComponent<AudioSource>();
            script._clips = Clips(3);
            // The effect objects hang under the player, not under the snowball.
            script._snowballFX = Add("Snow FX", player, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            script._bloodFX = Add("Blood FX", player, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // There are two snowball variants: Normal Snowball has a SphereCollider and Prickly
            // Snowball is a plain object.
            Add("Normal Snowball", snowball, typeof(SphereCollider));
            Add("Prickly Snowball", snowball);
        }
    }

    static void BuildMenu()
    {
        // These fields are set here in place of inspector references; _shopBG has to be set
        // because, as MenuManager notes, Find cannot see the shop once it is hidden.
        var menu = Add("MenuManager").AddComponent<MenuManager>();
        menu._cameraTransform = Add("Main Camera").transform;
        menu._cameraTransform.position = new Vector3(0, 3, -10);
        menu._mainMenuBG = Ui("MainMenuBG", null, 0, 0);
        Ui("PlayButton", menu._mainMenuBG, 0, 0, "PLAY");
        Ui("ShopButton", menu._mainMenuBG, 0, -80, "SHOP");
        // Start writes the saved money into this Text.
        menu._moneyText = Ui("MoneyText", Ui("MoneyBG", null, -300, 180), 0, 0, "").GetComponent<Text>();

        menu._shopBG = Ui("ShopBG", null, 0, 0);
        var modeBG = Ui("ModeBG", menu._shopBG, 0, 150);
        // The mode label starts with the first of MenuManager's mode names, "Tornado Mode".
        Ui("ModeName", modeBG, 0, 0, menu._playModeNames[0]);
        Ui("Price", Ui("ItemZone", modeBG, 0, -60), 0, 0, "");
        var itemName = Ui("ItemName", Ui("ItemBG", menu._shopBG, 0, -50), 0, 0, "");
        var description = Ui("Description", Ui("DescriptBG", itemName, 0, -40), 0, 0, "");
        // The buy button gets a Button, an Image and a child Text named "Text".
        var buyButton = Ui("BuyButton", description, 0, -60);
        buyButton.AddComponent<Button>();
        buyButton.AddComponent<Image>();
        Ui("Text", buyButton, 0, 0, "");

        // ShopManager hangs under the MenuManager object, with its own AudioSource and three
        // clips.
        var shop = Add("ShopManager", menu.gameObject, typeof(AudioSource)).AddComponent<ShopManager>();
        shop._clips = Clips(3);
        // Each mode has four parallel arrays that share an index: in Sword Mode, index 1 is
        // "Golden Sword Sword", named "Golden Sword", with a price of 500.
        shop._tornadoModeItems = Items("Drunk Viking Tornado");
        shop._tornadoModeItemsName = new[] { "Drunk Vikings" };
        shop._tornadoModeItemsDescription = new[] { "Two drunk vikings stumble through the tornado." };
        shop._tornadoModeItemsPrice = new[] { 100 };
        shop._swordModeItems = Items("Axe Sword", "Golden Sword");
        shop._swordModeItemsName = new[] { "Axe", "Golden Sword" };
        shop._swordModeItemsDescription = new[] { "Both fighters swing axes.", "Coming soon." };
        shop._swordModeItemsPrice = new[] { 150, 500 };
        shop._snowballsModeItems = Items("Prickly Snowball Snowballs");
        shop._snowballsModeItemsName = new[] { "Prickly Snowball" };
        shop._snowballsModeItemsDescription = new[] { "Snowballs that stick where they hit." };
        shop._snowballsModeItemsPrice = new[] { 120 };
        shop._carWarsModeItems = Items("Police Car CarWars");
        shop._carWarsModeItemsName = new[] { "Police Car" };
        shop._carWarsModeItemsDescription = new[] { "Fight in police cars instead of traffic." };
        shop._carWarsModeItemsPrice = new[] { 200 };
        shop._trapModeItems = Items("Club Trap");
        shop._trapModeItemsName = new[] { "Club" };
        shop._trapModeItemsDescription = new[] { "A club power-up appears in the arena." };
        shop._trapModeItemsPrice = new[] { 80 };
    }

    /// <summary>The shop's item models, each named as the key that its mode's fight reads; hidden until shown.</summary>
    static GameObject[] Items(params string[] names) => names.Select(name =>
    {
        // Each item is a hidden root object, so GameObject.Find skips it until it is activated.
        var item = Add(name);
        item.SetActive(false);
        return item;
    }).ToArray();

    /// <summary>
    /// The clips are named "Clip 1" up to the count, so Clips(3) gives Clip 1, Clip 2 and Clip 3.
    /// </summary>
    static AudioClip[] Clips(int count) => Enumerable.Range(1, count).Select(i => new AudioClip { name = "Clip " + i }).ToArray();

    /// <summary>
    /// A new object starts as a root, and setting its parent moves it out of the root list into the
    /// parent's children.
    /// </summary>
    static GameObject Add(string name, GameObject parent = null, params Type[] components)
    {
        var g = new GameObject(name, components);
        if (parent != null)
        {
            g.transform.parent = parent.transform;
        }
        return g;
    }

    static GameObject Ui(string name, GameObject parent, float x, float y, string text = null)
    {
        // Because a RectTransform was asked for, it takes the Transform's place, so this cast
        // holds.
        var g = Add(name, parent, typeof(RectTransform));
        ((RectTransform)g.transform).anchoredPosition = new Vector2(x, y);
        if (text != null)
        {
            // A Text component is added whenever text is given, even an empty string; with null
            // the object gets none.
            g.AddComponent<Text>().text = text;
        }
        return g;
    }
}
