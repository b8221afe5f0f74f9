// The host's part: the game's scenes and prefabs built in code, as Unity would load them from its scene files.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Build indices handed to SceneManager.LoadSceneAsync; the tests launch Preload by default and
    /// Stage for the play-test start.
    /// </summary>
    public const int Preload = 0, MainMenu = 1, Stage = 2;

    /// <summary>
    /// Pairs each scene index with the builder Engine is given for it.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Preload, BuildPreload);
        // The MainMenu scene holds only a camera: the MainMenu route and every other panel are
        // built by BuildPreload, and the launch test finds that route after loading Preload.
        Engine.RegisterScene(MainMenu, () => BuildCamera());
        Engine.RegisterScene(Stage, BuildStage);
    }

    #region Scenes
    /// <summary>
    /// Builds the preload scene: its camera, the managers with the stage prefabs, and one canvas
    /// whose routes are the game's screens, each wired to its panel's handlers. Routes are
    /// registered in the order built, and MainMenu is the only one marked initial.
    /// </summary>
    private static void BuildPreload()
    {
        BuildCamera();
        StageManager stageManager = BuildManagers(true);

        UIManager ui = Make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
        UICanvas canvas = Make("UICanvas", ui.transform, typeof(Canvas), typeof(CanvasScaler), typeof(UICanvas)).GetComponent<UICanvas>();

        Transform menu = AddRoute(canvas, "MainMenu", true);
        Route menuRoute = menu.GetComponent<Route>();
        AddButton(menu, "Play", stageManager.NewGame);
        // Settings opens as a modal through the MainMenu route captured here, not through the
        // settings panel.
        AddButton(menu, "Settings", () => menuRoute.GoToRouteModal("Settings"));

        Transform loading = AddRoute(canvas, "Loading", false, typeof(PanelAnimation));
        AddText(loading, "LoadingText", "Loading");
        PanelAnimation animation = loading.GetComponent<PanelAnimation>();
        // Loading fades in from alpha 0 on show (from = true) and back to 0 on hide, each over 0.3
        // s, with ignoreTimescale set on both; the menu tests expect alpha 0.56 at 0.1 s and 1 at
        // 0.4 s.
        animation.showSettings = new AnimationSettings { ignoreTimescale = true };
        animation.showSettings.animations.Add(new AnimationSetting { type = AnimationSettingType.Fade, from = true, relative = false, value = 0f, duration = 0.3f });
        animation.hideSettings = new AnimationSettings { ignoreTimescale = true };
        animation.hideSettings.animations.Add(new AnimationSetting { type = AnimationSettingType.Fade, relative = false, value = 0f, duration = 0.3f });

        Transform play = AddRoute(canvas, "Play", false, typeof(PlayPanel));
        PlayPanel playPanel = play.GetComponent<PlayPanel>();
        // The score text sits under its own Score object inside the play route, not directly under
        // the route.
        playPanel.scoreText = AddText(Make("Score", play, typeof(RectTransform)).transform, "ScoreText", "");
        AddButton(play, "Settings", playPanel.OnSettingsButton);

        Transform ready = AddRoute(canvas, "Ready", false, typeof(ReadyPanel));
        AddText(ready, "ReadyText", "Tap to start");

        Transform death = AddRoute(canvas, "Death", false, typeof(DeathPanel));
        DeathPanel deathPanel = death.GetComponent<DeathPanel>();
        deathPanel.currentScoreText = AddText(death, "DeathScore", "");
        deathPanel.highscoreText = AddText(death, "DeathHighscore", "");
        // The continues-left text and the Continue button share the ContinueGroup object held as
        // continueObject; the Game over label's own object is held as gameOverObject.
        deathPanel.continueObject = Make("ContinueGroup", death);
        deathPanel.continueNumberText = AddText(deathPanel.continueObject.transform, "ContinuesLeft", "");
        AddButton(deathPanel.continueObject.transform, "Continue", deathPanel.OnContinue);
        deathPanel.gameOverObject = AddText(death, "GameOver", "Game over").gameObject;
        AddButton(death, "Restart", deathPanel.OnRestart);
        AddButton(death, "Exit", deathPanel.OnExitButton);
        AddButton(death, "Leaderboard", deathPanel.OnLeaderboard);
        AddButton(death, "Settings", deathPanel.OnSettings);

        Transform settings = AddRoute(canvas, "Settings", false, typeof(SettingsPanel));
        SettingsPanel settingsPanel = settings.GetComponent<SettingsPanel>();
        settingsPanel.currentScoreText = AddText(settings, "SettingsScore", "");
        settingsPanel.highscoreText = AddText(settings, "SettingsHighscore", "");
        // Continue and Back call the same handler and the panel keeps both references; the tests
        // see Continue only when paused in play and Back only when opened from the menu.
        settingsPanel.continueButton = AddButton(settings, "Continue", settingsPanel.OnContinueButton);
        settingsPanel.backButton = AddButton(settings, "Back", settingsPanel.OnContinueButton);
        AddButton(settings, "Exit", settingsPanel.OnExitButton);
        AddButton(settings, "Leaderboard", settingsPanel.OnLeaderboard);
        AddButton(settings, "Privacy", settingsPanel.OnPrivacy);
        AddButton(settings, "Terms", settingsPanel.OnTos);

        // StageCleared gets a Route and no panel component, so it carries only its text.
        Transform cleared = AddRoute(canvas, "StageCleared", false);
        AddText(cleared, "ClearedText", "Stage cleared");
    }

    /// <summary>
    /// Builds the play-test scene: a camera with two post-process volumes, the bullet and pickup
    /// managers with their prefabs, a player, and managers whose StageManager has isOnPreload
    /// false. Launching it directly puts the player in play with no route, as the menu tests check.
    /// </summary>
    private static void BuildStage()
    {
        GameObject camera = BuildCamera();
        PostProcessManager post = camera.AddComponent<PostProcessManager>();
        // Both volumes are children of the camera; the tests read m_shakeVolume's weight to watch
        // the shake decay.
        post.m_overrideVolume = Make("OverrideVolume", camera.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
        post.m_shakeVolume = Make("ShakeVolume", camera.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();

        BulletsManager bullets = Make("BulletsManager", null, typeof(BulletsManager)).GetComponent<BulletsManager>();
        bullets.poolHolder = Make("Pool", bullets.transform).transform;
        GameObject bullet = Body("Bullet", null, 0.2f, typeof(TrailRenderer), typeof(Bullet));
        bullet.SetActive(false);
        bullets.bulletShot = Engine.MakePrefab(bullet);

        PickupManager pickups = Make("PickupManager", null, typeof(PickupManager)).GetComponent<PickupManager>();
        GameObject powerUp = Body("PowerUp", null, 0.5f, typeof(SpriteRenderer), typeof(Pickup));
        powerUp.layer = LayerMask.NameToLayer("Pickups");
        pickups.powerUp = Engine.MakePrefab(powerUp);

        GameObject player = Body("Player", null, 0.5f, typeof(SpriteRenderer), typeof(PlayerMovement), typeof(PlayerGraphics));
        // With the camera at the origin and orthographicSize 12 the view spans y from -12 to 12,
        // so y = -8 puts the player 4 units above the bottom edge; the tests expect (0, -8) before
        // any drag.
        player.transform.position = new Vector3(0f, -8f, 0f);
        player.layer = LayerMask.NameToLayer("Player");

        // isOnPreload false: this StageManager receives no stage prefabs and no UI is built in
        // this scene.
        BuildManagers(false);
    }

    private static GameObject BuildCamera()
    {
        // Placed at z = -10 so objects at z = 0 lie in front of it; orthographicSize 12 gives a
        // view 24 units high.
        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(CameraManager));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.GetComponent<Camera>().orthographicSize = 12f;
        return camera;
    }

    /// <summary>
    /// Sets the 2D collision matrix and builds the data, sound and stage managers; only
    /// BuildPreload uses the returned StageManager, to wire the Play button.
    /// </summary>
    private static StageManager BuildManagers(bool isOnPreload)
    {
        string[] layers = { "Player", "Enemies", "PlayerBullets", "EnemyBullets", "Pickups" };
        // Only these four layer pairs collide, and each name is tried in both orders. Worked:
        // Player with Enemies finds Enemies/Player, so meet is true and the collision is kept;
        // Player with PlayerBullets matches neither order and is ignored, as is every same-layer
        // pair such as Enemies with Enemies. Layers outside this list keep their settings.
        var meets = new HashSet<string> { "PlayerBullets/Enemies", "EnemyBullets/Player", "Enemies/Player", "Pickups/Player" };
        foreach (string a in layers)
        {
            foreach (string b in layers)
            {
                bool meet = meets.Contains(a + "/" + b) || meets.Contains(b + "/" + a);
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(a), LayerMask.NameToLayer(b), !meet);
            }
        }

        DataManager data = Make("DataManager", null, typeof(DataManager)).GetComponent<DataManager>();
        data.DEBUG_MODE = true;
        // The death-effect prefab is an empty object named Explosion; the score prefab carries
        // TextMeshPro and FlickerText.
        data.defaultDeathEffectPrefab = Engine.MakePrefab(new GameObject("Explosion"));
        data.enemyScoreObject = Engine.MakePrefab(new GameObject("ScoreText", typeof(TextMeshPro), typeof(FlickerText)));

        SoundManager sound = Make("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
        AudioMixer mixer = new AudioMixer("MainMenu", "Standard", "FingerUp");
        sound.MasterGroup = new AudioMixerGroup(mixer);
        sound.SFXMixerGroup = new AudioMixerGroup(mixer);
        sound.MusicMixerGroup = new AudioMixerGroup(mixer);
        // Theme is a 90 s clip with music = true, so it alone loops and plays on application
        // start; the launch test finds it playing on the menu.
        sound.sounds.Add(Sound(SoundType.Music, "Theme", "Theme", 90f, true));
        foreach (string id in new[] { "Engage", "Continue", "UIBeep", "EnemyShoot", "Explosion", "EnemyHit" })
        {
            // Each of these six ids gets a 0.5 s clip of the same name.
            sound.sounds.Add(Sound(SoundType.SFX, id, id, 0.5f, false));
        }
        // A second holder with id Explosion and clip Explosion2; the sound test's pattern accepts
        // either clip when Explosion is played.
        sound.sounds.Add(Sound(SoundType.SFX, "Explosion", "Explosion2", 0.5f, false));

        StageManager stage = Make("StageManager", null, typeof(StageManager)).GetComponent<StageManager>();
        stage.isOnPreload = isOnPreload;
        stage.doNotRepeatCount = 1;
        // Only the preload's StageManager gets the stage prefabs, in the order A, B, C.
        if (isOnPreload)
        {
            stage.stageObjects.Add(BuildStageA());
            stage.stageObjects.Add(BuildStageB());
            stage.stageObjects.Add(BuildStageC());
        }
        return stage;
    }
    #endregion

    #region Stages
    /// <summary>
    /// Stage A: WaveA1 with three shooting enemies, WaveA2 with a swaying follower and a bomber,
    /// and a phase wave parented to the stage but not added to waveList.
    /// </summary>
    private static GameObject BuildStageA()
    {
        Stage stage = NewStage("StageA");

        Transform first = NewTimedWave(stage, "WaveA1");
        // AddEnemy's defaults (speed 3, pickupChance 0) are overridden after the call: this Mover
        // gets pickupChance 1, and the Rocketeer below gets speed 2.
        EnemySettings mover = AddEnemy(first, "Mover", -3f, 14f, EnemyType.Move, 2).m_settings;
        Shoots(mover, BulletType.Shot, 1f);
        mover.shootDirection = Vector2.left;
        mover.pickupChance = 1f;
        EnemySettings turret = AddEnemy(first, "Turret", 3f, 16f, EnemyType.Turret, 3).m_settings;
        // The Turret starts at (3, 16) with targetPosition (3, 6).
        turret.targetPosition = new Vector2(3f, 6f);
        Shoots(turret, BulletType.Shot, 0.5f);
        EnemySettings rocketeer = AddEnemy(first, "Rocketeer", 5f, 18f, EnemyType.Move, 2).m_settings;
        Shoots(rocketeer, BulletType.Rocket, 0.5f);
        rocketeer.speed = 2f;

        Transform second = NewTimedWave(stage, "WaveA2");
        // EnemyExtraMovement comes in through the extra types, so it sits on the enemy's own
        // object; its sine sway is switched on below with amplitude 0.02.
        Enemy follower = AddEnemy(second, "Follower", 0f, 14f, EnemyType.Follow, 2, typeof(EnemyExtraMovement));
        follower.m_settings.playerDistance = new Vector2(0f, -10f);
        follower.m_settings.hasLastStand = true;
        // This follower's last stand is BulletExplosion with 8 bullets; the Bomber below uses
        // ClearScreen.
        follower.m_settings.lastStand = LastStandType.BulletExplosion;
        follower.m_settings.lastStandBulletAmount = 8;
        EnemyExtraMovement sway = follower.GetComponent<EnemyExtraMovement>();
        sway.horizontalSinMovement = true;
        sway.horizontalAmplitude = 0.02f;
        EnemySettings bomber = AddEnemy(second, "Bomber", -2f, 16f, EnemyType.Move, 1).m_settings;
        bomber.hasLastStand = true;
        bomber.lastStand = LastStandType.ClearScreen;

        // Each phase holds one enemy at y = 13: PhaseOne at x = -1 after a 6 s delay, PhaseTwo at
        // x = 1 after 1 s, both lasting 2 s. The phase test expects PhaseOne 6 s after the stage
        // appears and PhaseTwo 3 s after PhaseOne, that is PhaseOne's 2 s plus PhaseTwo's 1 s.
        Wave phases = Make("PhaseWave", stage.transform, typeof(Wave)).GetComponent<Wave>();
        phases.wavePhases.Add(NewPhase(phases.transform, "PhaseOne", 6f, -1f));
        phases.wavePhases.Add(NewPhase(phases.transform, "PhaseTwo", 1f, 1f));
        return Engine.MakePrefab(stage.gameObject);
    }

    /// <summary>
    /// Stage B: one timed wave, then a boss whose BossWave holds two turret groups, BossWave1 with
    /// two turrets and BossWave2 with one, next to the two waveHeights 5 and 3.
    /// </summary>
    private static GameObject BuildStageB()
    {
        Stage stage = NewStage("StageB");
        AddEnemy(NewTimedWave(stage, "WaveB1"), "Mover", 2f, 14f, EnemyType.Move, 1);

        GameObject boss = Make("Boss", null, typeof(Boss));
        boss.GetComponent<Boss>().duration = 2f;
        BossWave bossWave = Make("BossWave", boss.transform, typeof(BossWave)).GetComponent<BossWave>();
        bossWave.waveHeights.AddRange(new[] { 5f, 3f });
        Transform first = Make("BossWave1", bossWave.transform).transform;
        AddTurret(first, "TurretL", -2f, -1f);
        AddTurret(first, "TurretR", 2f, -1f);
        Transform second = Make("BossWave2", bossWave.transform).transform;
        AddTurret(second, "TurretC", 1.5f, -2f);
        // Both turret groups start inactive inside the boss prefab.
        first.gameObject.SetActive(false);
        second.gameObject.SetActive(false);

        stage.hasBoss = true;
        // The boss is built at the root and becomes a prefab of its own, the only entry of
        // bossWaveList.
        stage.bossWaveList = new List<GameObject> { Engine.MakePrefab(boss) };
        return Engine.MakePrefab(stage.gameObject);
    }

    private static GameObject BuildStageC()
    {
        Stage stage = NewStage("StageC");
        Transform wave = NewTimedWave(stage, "WaveC1");
        AddEnemy(wave, "Mover", -1f, 14f, EnemyType.Move, 1);
        AddEnemy(wave, "Mover", 1f, 16f, EnemyType.Move, 1);
        return Engine.MakePrefab(stage.gameObject);
    }

    /// <summary>
    /// The StageObject tag is how the phase test detects that a stage has been spawned.
    /// </summary>
    private static Stage NewStage(string name)
    {
        GameObject stage = Make(name, null, typeof(Stage));
        stage.tag = "StageObject";
        return stage.GetComponent<Stage>();
    }

    /// <summary>
    /// Wave prefabs join waveList in call order; the returned transform is the wave object the
    /// caller then fills with enemies.
    /// </summary>
    private static Transform NewTimedWave(Stage stage, string name)
    {
        GameObject wave = Make(name, null, typeof(TimedWave));
        wave.GetComponent<TimedWave>().endDelay = 1f;
        stage.waveList.Add(Engine.MakePrefab(wave));
        return wave.transform;
    }

    /// <summary>
    /// Adds one enemy named after the phase at height 13 to the wave object and lists it as the
    /// phase's only object; duration is fixed at 2 s.
    /// </summary>
    private static WavePhase NewPhase(Transform wave, string name, float startDelay, float x)
    {
        WavePhase phase = new WavePhase { startDelay = startDelay, duration = 2f };
        phase.phaseObjects.Add(AddEnemy(wave, name, x, 13f, EnemyType.Move, 1).gameObject);
        return phase;
    }

    /// <summary>
    /// Component order, worked for the Follower: extra is [EnemyExtraMovement], the first Prepend
    /// gives [Enemy, EnemyExtraMovement], the second [SpriteRenderer, Enemy, EnemyExtraMovement],
    /// and Body puts Rigidbody2D and CircleCollider2D in front. Every enemy gets radius 0.6, the
    /// Enemies layer, and settings with speed 3 and pickupChance 0 that callers may override.
    /// </summary>
    private static Enemy AddEnemy(Transform parent, string name, float x, float y, EnemyType type, int health, params Type[] extra)
    {
        GameObject go = Body(name, parent, 0.6f, extra.Prepend(typeof(Enemy)).Prepend(typeof(SpriteRenderer)).ToArray());
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.layer = LayerMask.NameToLayer("Enemies");
        Enemy enemy = go.GetComponent<Enemy>();
        enemy.m_settings = new EnemySettings { type = type, health = health, speed = 3f, pickupChance = 0f };
        return enemy;
    }

    private static void AddTurret(Transform wave, string name, float x, float y)
    {
        // Boss turrets have 2 health, fire one Shot per second and are worth 200 points.
        EnemySettings turret = AddEnemy(wave, name, x, y, EnemyType.BossTurret, 2).m_settings;
        Shoots(turret, BulletType.Shot, 1f);
        turret.scoreAmount = 200;
    }

    /// <summary>
    /// Damage 1, bullet speed 4 and rocket turn speed 2 are the same for every shooter, with
    /// rocketTurnSpeed set even for Shot; only type and rate vary.
    /// </summary>
    private static void Shoots(EnemySettings enemy, BulletType type, float shotsPerSecond)
    {
        enemy.bulletType = type;
        enemy.shotsPerSecond = shotsPerSecond;
        enemy.bulletDamage = 1;
        enemy.bulletSpeed = 4f;
        enemy.rocketTurnSpeed = 2f;
    }
    #endregion

    #region UI
    /// <summary>
    /// The route's name is its object's name, which UIManager.GetRouteByName and the tests' route
    /// lines use; Route is the first component, any panel types follow, and the canvas lists routes
    /// in build order.
    /// </summary>
    private static Transform AddRoute(UICanvas canvas, string name, bool isInitial, params Type[] panel)
    {
        GameObject go = Make(name, canvas.transform, panel.Prepend(typeof(Route)).ToArray());
        Route route = go.GetComponent<Route>();
        route.routeName = name;
        route.isInitialRoute = isInitial;
        canvas.routes.Add(new UIRoute { routeObject = go });
        return go.transform;
    }

    private static TextMeshProUGUI AddText(Transform parent, string name, string text)
    {
        TextMeshProUGUI label = Make(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The button's object name is its label: the tests click it by that name and list it on their
    /// buttons line. The object, not the Button, is returned.
    /// </summary>
    private static GameObject AddButton(Transform parent, string name, UnityAction action)
    {
        GameObject go = Make(name, parent, typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(action);
        return go;
    }

    private static SoundHolder Sound(SoundType type, string id, string clip, float seconds, bool music)
    {
        SoundHolder sound = new SoundHolder { type = type, id = id, autoPlayOnApplicationStart = music };
        // Samples = seconds × 44100 at 44.1 kHz mono: the 90 s Theme gets 3,969,000 and each 0.5 s
        // effect 22,050.
        sound.clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);
        // The music flag drives both looping and playing on application start.
        sound.settings = new SoundHolder.SoundSettings { looping = music };
        return sound;
    }
    #endregion

    #region Helpers
    private static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // Components are added in the given order; a null parent leaves the object at the root.
        GameObject go = new GameObject(name, components);
        go.transform.parent = parent;
        return go;
    }

    private static GameObject Body(string name, Transform parent, float radius, params Type[] components)
    {
        // Every body gets Rigidbody2D, then CircleCollider2D, ahead of its other components, and
        // the radius is set after creation.
        GameObject go = Make(name, parent, components.Prepend(typeof(CircleCollider2D)).Prepend(typeof(Rigidbody2D)).ToArray());
        go.GetComponent<CircleCollider2D>().radius = radius;
        return go;
    }
    #endregion
}
