/*
 * Builds the game's whole scene in code and returns handles to the parts the host drives and
 * inspects. Templates come first, each handed to Engine.MakePrefab once its components are set;
 * the scene objects, player, game canvas and menu canvas follow, and their public fields are
 * pointed at those templates and at each other. Physics filtering rests on four layer numbers,
 * used both as object layers and as bits in masks. Engine.Load is called only at the end, once
 * every field has been filled in.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// The scene of shared/scene.md, built in code as the engine would load it.
public class GameScene {
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer: the player's 8 gives 256, and the bullet's mask of
    /// player and obstacles is 256 | 2048 = 2304.
    /// </summary>
    public const int PlayerLayer = 8, EnemyLayer = 9, StoneLayer = 10, ObstacleLayer = 11;

    /// <summary>
    /// Public so the host's commands can reach these objects after Build returns.
    /// </summary>
    public Main main;
    public MapMaker mapMaker;
    public Spawner spawner;
    public Grid grid;
    public GameObject player, gameCanvas;
    public Controller controller;
    public PlayerAbilities playerAbilities;
    public CanvasMainMenu canvasMainMenu;
    public PlayGameServices playGameServices;
    public Transform leftKnob, rightKnob;
    public Camera camera;

    public static GameScene Build() {
        // Invariant culture for this thread and any new one keeps number text, such as the 0.00
        // colour format in the show report, using a dot on every machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        var s = new GameScene();
        // One colour serves as the camera background, Main's blackUnlit material and Main's
        // standard background.
        Color standard = new Color(0.15f, 0.15f, 0.2f);

        s.camera = Obj("Main Camera").AddComponent<Camera>();
        s.camera.tag = "MainCamera";
        s.camera.orthographic = true;
        // Looking straight down from y = 11, an orthographic size of 20 shows 40 world units top
        // to bottom; on a 720-pixel-high screen that is about 0.056 units a pixel.
        s.camera.orthographicSize = 20;
        s.camera.backgroundColor = standard;
        s.camera.transform.position = new Vector3(0, 11, 0);
        s.camera.transform.eulerAngles = new Vector3(90, 0, 0);
        s.camera.gameObject.AddComponent<Blur>().enabled = false;

        GameObject ground = Obj("Ground");
        Renderer groundRenderer = Paint(ground, new Color(0.8f, 0.8f, 0.75f));
        var groundBox = ground.AddComponent<BoxCollider>();
        // A box 1 unit high centred at y = -0.5 puts the ground's top face at y = 0.
        groundBox.center = new Vector3(0, -0.5f, 0);
        groundBox.size = new Vector3(400, 1, 400);

        // Prefabs
        GameObject circle = Prefab(Paint(Obj("Circle"), Color.white).gameObject);
        GameObject spawnArea = Prefab(Paint(Obj("SpawnArea"), Color.white).gameObject);
        GameObject deathEffect = Obj("DeathEffect");
        // The particle system on this template is what the player's Controller gets as its death
        // effect further down.
        deathEffect.AddComponent<ParticleSystem>().startLifetime = 1;
        Prefab(deathEffect);

        GameObject bullet = Obj("Bullet");
        bullet.AddComponent<TrailRenderer>().time = 0.1f;
        var bulletCollider = bullet.AddComponent<SphereCollider>();
        bulletCollider.radius = 0.1f;
        bulletCollider.isTrigger = true;
        bullet.AddComponent<Projectile>().collisionMask = 1 << PlayerLayer | 1 << ObstacleLayer;
        Prefab(bullet);

        GameObject throwable = Obj("ThrowableStone");
        Paint(throwable, Color.gray);
        throwable.AddComponent<TrailRenderer>().time = 0.2f;
        throwable.AddComponent<SoundVisualizer>().circlePrefab = circle.transform;
        var throwableStone = throwable.AddComponent<ThrowableStone>();
        // Its mask holds only the obstacle bit, where the bullet's also holds the player bit.
        throwableStone.collisionMask = 1 << ObstacleLayer;
        throwableStone.hearRange = 10;
        Prefab(throwable);

        GameObject obstacle = Obj("Obstacle");
        // Obstacles carry the layer that the grid's unwalkableMask and the map's obstacleLayerMask
        // test, and the show map draws objects on it as walls.
        obstacle.layer = ObstacleLayer;
        obstacle.AddComponent<BoxCollider>().size = Vector3.one;
        Paint(obstacle, Color.black);
        Prefab(obstacle);

        GameObject door = Prefab(Paint(Obj("Door"), Color.gray).gameObject);

        GameObject specialItem = Obj("SpecialItem");
        specialItem.tag = "SpecialItem";
        Paint(specialItem, Color.yellow);
        var specialBox = specialItem.AddComponent<BoxCollider>();
        specialBox.size = Vector3.one * 1.5f;
        specialBox.isTrigger = true;
        specialItem.AddComponent<SpecialItem>();
        Prefab(specialItem);

        GameObject stoneObj = Obj("Stone");
        stoneObj.layer = StoneLayer;
        Paint(stoneObj, Color.gray);
        stoneObj.AddComponent<SphereCollider>().radius = 0.8f;
        var stone = stoneObj.AddComponent<Stone>();
        stone.circle = Paint(Obj("Circle", stoneObj.transform), Color.white).transform;
        stone.minPlayerDis = 6;
        stone.stoneLayerMask = 1 << StoneLayer;
        Prefab(stoneObj);

        // The map generator is itself a template, holding references to the obstacle, door,
        // special item and stone templates.
        var map = Obj("Map").AddComponent<MapGenerator2>();
        map.obstaclePrefab = obstacle.transform;
        map.doorPrefab = door.transform;
        map.specialItem = specialItem.transform;
        map.stone = stoneObj.transform;
        map.tilePercentSize = 0.9f;
        map.obstacleLayerMask = 1 << ObstacleLayer;
        Prefab(map.gameObject);

        GameObject unitArrow = Obj("UnitArrow");
        unitArrow.AddComponent<TrailRenderer>().time = 1;
        Prefab(unitArrow);

        GameObject enemyObj = Obj("Enemy");
        enemyObj.tag = "Enemy";
        enemyObj.layer = EnemyLayer;
        var capsule = enemyObj.AddComponent<CapsuleCollider>();
        capsule.radius = 0.5f;
        capsule.height = 2;
        var unit = enemyObj.AddComponent<Unit>();
        unit.arrow = unitArrow.transform;
        unit.arrowLength = 3;
        unit.arrowSpeed = 8;
        unit.trailTime = 1;
        var gun = enemyObj.AddComponent<GunController>();
        gun.msBetweenShots = 500;
        gun.muzzleVelocity = 20;
        // This view looks for the player and is blocked by obstacles; FieldOfView only scans when
        // an Enemy sits on the same object, which the next lines add.
        var enemyView = enemyObj.AddComponent<FieldOfView>();
        enemyView.viewRadius = 10;
        enemyView.viewAngle = 90;
        enemyView.targetMask = 1 << PlayerLayer;
        enemyView.obstacleMask = 1 << ObstacleLayer;
        var enemy = enemyObj.AddComponent<Enemy>();
        enemy.anim = enemyObj.AddComponent<Animator>();
        enemy.waitTime = 3;
        Prefab(enemyObj);

        // Scene objects
        GameObject mainObj = Obj("Main");
        mainObj.tag = "Main";
        mainObj.AddComponent<PoolManager>();
        s.main = mainObj.AddComponent<Main>();
        s.playGameServices = mainObj.AddComponent<PlayGameServices>();

        // PathRequestManager looks up PathFinding on its own object in Awake, so the grid and both
        // pathfinding components share this one object.
        GameObject a = Obj("A");
        s.grid = a.AddComponent<Grid>();
        // A node radius of 1.5 gives nodes 3 units apart, matching the map maker's tileSize below.
        s.grid.nodeRadius = 1.5f;
        s.grid.unwalkableMask = 1 << ObstacleLayer;
        a.AddComponent<PathRequestManager>();
        a.AddComponent<PathFinding>();

        s.spawner = Obj("Spawner").AddComponent<Spawner>();
        // The spawner is given the Enemy component of the enemy template.
        s.spawner.enemy = enemy;
        s.spawner.enemyAmount = 3;
        s.spawner.locationRange = 6;
        s.spawner.enemyRange = 1.6f;
        s.spawner.waitTime = 3;

        s.mapMaker = Obj("MapMaker").AddComponent<MapMaker>();
        MapMaker mm = s.mapMaker;
        mm.map = map;
        mm.spawner = s.spawner;
        mm.A = a.transform;
        mm.mapSizeX = new Vector2(8, 12);
        mm.mapSizeY = new Vector2(8, 12);
        mm.obstaclePercent = 0.3f;
        mm.tileSize = 3;
        mm.chanceToSpecialRoom = 0.5f;
        mm.arrow = Obj("Arrow").transform;
        mm.stoneAmount = 4;
        mm.spawnAreaPrefab = spawnArea.transform;
        mm.ground = ground.transform;

        // Player
        s.player = Obj("Player");
        s.player.tag = "Player";
        s.player.layer = PlayerLayer;
        s.player.AddComponent<Rigidbody>();
        var playerCapsule = s.player.AddComponent<CapsuleCollider>();
        playerCapsule.radius = 0.5f;
        playerCapsule.height = 2;
        Controller c = s.controller = s.player.AddComponent<Controller>();
        PlayerAbilities pa = s.playerAbilities = s.player.AddComponent<PlayerAbilities>();
        // The player's own FieldOfView never scans, since no Enemy is on the player.
        s.player.AddComponent<FieldOfView>();
        GameObject model = Obj("Model", s.player.transform);
        c.player = model.transform;
        c.anim = model.AddComponent<Animator>();
        c.lookRot = Obj("LookRot", s.player.transform).transform;
        Transform aimTarget = Obj("AimTarget", c.lookRot).transform;
        // The aim target sits 5 units along LookRot's forward axis, so turning LookRot swings it
        // around the player; the IK both looks and aims at it.
        aimTarget.localPosition = new Vector3(0, 0, 5);
        c.aimIK = model.AddComponent<AimIK>();
        c.aimIK.lookObj = aimTarget;
        c.aimIK.aimPos = aimTarget;
        c.aimIK.aimLerp = 1;
        c.soundVisualizer = Obj("SoundVisualizer", s.player.transform).AddComponent<SoundVisualizer>();
        c.soundVisualizer.circlePrefab = circle.transform;
        c.soundVisualizer.mapMaker = mm;
        pa.dots = Paint(Obj("Dots", s.player.transform), Color.white).transform;
        // The death effect is the template's own particle system, fetched from it rather than
        // copied.
        c.deathEffect = deathEffect.GetComponent<ParticleSystem>();
        pa.adjHearRange = 8;
        pa.throwableStone = throwable.transform;

        // Game canvas
        s.gameCanvas = Obj("GameCanvas");
        s.gameCanvas.tag = "MainCanvas";
        Transform gc = s.gameCanvas.transform;
        // Canvas children get a RectTransform; the two knobs are the transforms the stick and aim
        // commands move, and the Controller holds the same ones.
        GameObject leftStick = Obj("LeftJoystick", gc, true), rightStick = Obj("RightJoystick", gc, true);
        s.leftKnob = Obj("Knob", leftStick.transform, true).transform;
        s.rightKnob = Obj("Knob", rightStick.transform, true).transform;
        pa.joystickLeft = leftStick.transform;
        pa.joystickRight = rightStick.transform;
        c.leftJoystick = s.leftKnob;
        c.rightJoystick = s.rightKnob;
        Text inGameScore = Label("InGameScore", gc, "0");
        pa.buttons = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            pa.buttons[i] = Obj("SpecialButton" + i, gc, true);
            // Each special button starts with a fully transparent image.
            pa.buttons[i].AddComponent<Image>().color = Color.clear;
        }
        pa.stoneCountBoard = Label("StoneCount", gc, "0");
        GameObject stoneImage = Obj("StoneImage", gc, true);
        stoneImage.AddComponent<Image>();
        pa.stoneImage = (RectTransform)stoneImage.transform;
        pa.specials = new[] {
            Special("future sight", 0.3f), Special("special pick", 0.2f), Special("armor", 0.3f), Special("mute", 0.2f)
        };

        // Menu canvas
        CanvasMainMenu menu = s.canvasMainMenu = Obj("MenuCanvas").AddComponent<CanvasMainMenu>();
        Transform mc = menu.transform;
        // Sprites here carry only a name, so the show report can tell which icon the play button
        // holds.
        menu.playButtonIcon = Icon("play");
        menu.pauseButtonIcon = Icon("pause");
        menu.restartButtonIcon = Icon("restart");
        menu.normalButton = Icon("normal");
        menu.pressedButton = Icon("pressed");
        menu.playImage = Obj("PlayButton", mc, true).AddComponent<Image>();
        menu.playImage.sprite = menu.playButtonIcon;
        menu.arcademodeBox = Obj("ArcadeModeBox", mc, true);
        menu.storymodeBox = Obj("StoryModeBox", mc, true);
        menu.descriptionBox = Label("Description", mc, "");
        menu.arcademodeDescription = "Walk each level from the entrance to the exit unseen by the guards. "
            + "Tap stones near you to pick them up; drag from the stone icon to throw one as a distraction.";
        menu.highscoreText = Label("Highscore", mc, "0");
        Text inMenuScore = Label("Score", mc, "0");
        menu.settingsMenu = Obj("SettingsMenu", mc, true);
        Transform settings = menu.settingsMenu.transform;
        menu.buttonOn = Obj("DualOn", settings, true);
        menu.buttonOff = Obj("DualOff", settings, true);
        menu.buttonAuto = Obj("DualAuto", settings, true);
        // Only the three dual-mode buttons get an Image.
        foreach (GameObject b in new[] { menu.buttonOn, menu.buttonOff, menu.buttonAuto }) b.AddComponent<Image>();
        menu.removeAdsButton = Obj("RemoveAds", settings, true);
        menu.scoreShower = Obj("ScoreShower", mc, true);
        // The buttons group holds the save button plus three bare named objects, which appear only
        // in the hierarchy.
        Transform buttons = Obj("Buttons", mc, true).transform;
        menu.saveButton = Obj("SaveButton", buttons, true);
        foreach (string name in new[] { "SettingsButton", "LeaderboardButton", "QuitButton" }) Obj(name, buttons, true);
        menu.specialPick = Obj("SpecialPick", mc, true);
        // The menu's second joystick is the right stick object, the parent of the aim knob.
        menu.secondJoyStick = rightStick;
        menu.playerAbilities = pa;
        menu.mapMaker = mm;

        Main m = s.main;
        m.ground = groundRenderer;
        m.bulletPrefab = bullet;
        m.blackUnlit = new Material { color = standard };
        m.inGameScoreBoard = inGameScore;
        m.inMenuScoreBoard = inMenuScore;
        m.canvasMainMenu = menu;
        m.playerAbilities = pa;
        m.grid = s.grid;
        m.mapMaker = mm;
        m.spawner = s.spawner;
        m.chanceForAds = 0.25f;
        m.standardBackgroundColor = standard;
        m.playerSeenBackgroundColor = new Color(0.8f, 0.2f, 0.2f);
        m.playerAlertBackgroundColor = new Color(0.9f, 0.6f, 0.1f);
        m.colorCombinations = new[] {
            new Main.ColorCombination(new Color(0.2f, 0.2f, 0.3f), new Color(0.85f, 0.85f, 0.8f)),
            new Main.ColorCombination(new Color(0.3f, 0.15f, 0.1f), new Color(0.9f, 0.8f, 0.6f)),
            new Main.ColorCombination(new Color(0.1f, 0.3f, 0.2f), new Color(0.75f, 0.9f, 0.8f)),
        };

        Engine.Load();
        return s;
    }

    /// <summary>
    /// With rect set, the RectTransform is added before parenting; a null parent leaves the object
    /// at the root.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool rect = false) {
        var go = new GameObject(name);
        if (rect) go.AddComponent<RectTransform>();
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    static GameObject Prefab(GameObject go) => Engine.MakePrefab(go);

    static Renderer Paint(GameObject go, Color color) {
        var r = go.AddComponent<Renderer>();
        // Every painted object gets its own new material in the given colour.
        r.material = new Material { color = color };
        return r;
    }

    static Text Label(string name, Transform parent, string text) {
        var t = Obj(name, parent, true).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Sprite Icon(string name) => new Sprite { name = name };

    /// <summary>
    /// Each special gets an icon sprite named after it and an 80 by 80 vector; the other arguments
    /// are the same for all four.
    /// </summary>
    static PlayerAbilities.Special Special(string name, float chance) =>
        new PlayerAbilities.Special(false, chance, name, Icon(name), null, new Vector2(80, 80));
}
