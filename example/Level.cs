/*
 * Assembles a playable level from code alone. Make creates, places and parents objects; Box,
 * Capsule and Animator attach configured components; Prefab turns template objects into assets
 * through Host. Base must run first: it saves the role id, registers the role and config assets
 * under the paths InitPlayer and ConfigManager pass to Resources.Load, and fills the static fields
 * that Program reads later. Monster, Respawn and Boss then add scene objects, and Play loads the
 * scene and ends the entrance.
 */
using UnityEngine;

/// <summary>
/// Builds a level scene in code, as the Unity editor would have saved it: the UI, the camera, the
/// role and config assets, ground, monsters, a respawn point and a boss. Missing art is an empty
/// GameObject.
/// </summary>
public static class Level
{
    /// <summary>
    /// Base fills these, and each call to it overwrites them; Program reads gameRunning, payPanel
    /// and winPosition to report what is active.
    /// </summary>
    public static GameObject gameRunning, bossUI, payPanel, mainCamera, winPosition, monsterManager;

    /// <summary>
    /// With no parent the object is a root, so position is a world position; layer is a layer
    /// index, 0 by default, and active false makes the object start inactive.
    /// </summary>
    public static GameObject Make(string name, Vector3 position, GameObject parent = null, int layer = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// center and size are in the object's local space; a trigger box reports overlaps to
    /// OnTriggerEnter handlers instead of blocking.
    /// </summary>
    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static CapsuleCollider Capsule(GameObject go, float radius, float height)
    {
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        // Raises the centre by half the height so the bottom sits on the origin: radius 0.5 and
        // height 2 span y 0 to 2.
        capsule.center = new Vector3(0f, height / 2f, 0f);
        capsule.radius = radius;
        capsule.height = height;
        return capsule;
    }

    public static Animator Animator(GameObject go, params string[] states)
    {
        Animator animator = go.AddComponent<Animator>();
        foreach (string state in states)
        {
            // Every state lasts one second, and a name ending in Dead gets the tag Dead, so Base
            // Layer.GuangtouDead and Base Layer.Dead share that tag; the first name given becomes
            // the current state.
            animator.AddState(state, 1f, state.EndsWith("Dead") ? "Dead" : "");
        }
        return animator;
    }

    public static GameObject Prefab(string name, bool withBody = false)
    {
        GameObject go = Make(name, Vector3.zero);
        // withBody adds a Rigidbody and a trigger box of side 0.5 centred on the origin; Role asks
        // for it only for the thrown nut.
        if (withBody)
        {
            go.AddComponent<Rigidbody>();
            Box(go, Vector3.zero, Vector3.one * 0.5f, true);
        }
        return Host.MakePrefab(go);
    }

    static MonoBehaviour PostEffect(GameObject go)
    {
        // A bare MonoBehaviour fills each camera's vignet and bloom slot.
        return go.AddComponent<MonoBehaviour>();
    }

    /// <summary>
    /// The parts every level has: the saved role and its asset, the configs, the UI root with its
    /// panels, the main camera, the ground, "MonsterManager" and "Game Complete".
    /// </summary>
    public static void Base(int roleId = 1)
    {
        // RoleID must match the asset key below, because InitPlayer loads 'Role/' plus the saved
        // RoleID.
        GameRecordUtil.SetInt("RoleID", roleId);
        Host.AddAsset("Role/" + roleId, Host.MakePrefab(Role(roleId)));

        // Configs go under Config/Player and Config/MonsterConfig, the keys that
        // ConfigManager.GetConfig builds from 'Config/' plus the name.
        GameObject config = Make("Player", Vector3.zero);
        config.AddComponent<PlayerConfig>().comboSounds = new[] { new AudioClip("combo1"), new AudioClip("combo2"), new AudioClip("combo3") };
        Host.AddAsset("Config/Player", Host.MakePrefab(config));
        GameObject monsterConfig = Make("MonsterConfig", Vector3.zero);
        monsterConfig.AddComponent<MonsterConfig>().bigCoin = Prefab("big coin");
        Host.AddAsset("Config/MonsterConfig", Host.MakePrefab(monsterConfig));

        // The panels are direct children of UI Root because UIManager looks them up by name with
        // FindChild; all three start inactive.
        GameObject root = Make("UI Root", Vector3.zero);
        root.AddComponent<UIManager>();
        gameRunning = Make("game_running", Vector3.zero, root, 0, false);
        PlayPanel panel = gameRunning.AddComponent<PlayPanel>();
        panel.attackEffect = Make("attack effect", Vector3.zero, gameRunning);
        panel.throwButton = Make("throw", Vector3.zero, gameRunning, 0, false);
        // throwButton is also the third entry, so initBtnEnable shows it together with jump and
        // attack.
        panel.buttons = new[] { Make("jump", Vector3.zero, gameRunning, 0, false), Make("attack", Vector3.zero, gameRunning, 0, false), panel.throwButton };
        panel.nutLabel = Make("nut", Vector3.zero, gameRunning).AddComponent<UILabel>();
        panel.scoreLabel = Make("score", Vector3.zero, gameRunning).AddComponent<UILabel>();
        // Six hearts: UpdateBlood shows heart i while i is below hp, so hp 3 shows hearts 0 to 2,
        // and any hp above 6 still shows six.
        panel.hearts = new GameObject[6];
        for (int i = 0; i < panel.hearts.Length; i++)
        {
            panel.hearts[i] = Make("heart" + i, Vector3.zero, gameRunning);
        }
        panel.bossMarker = Make("boss marker", Vector3.zero, gameRunning, 0, false);
        bossUI = Make("boss_UI", Vector3.zero, root, 0, false);
        // boss_UI starts hidden; BossPanel.UpdateHP writes the boss's HP into this label, which
        // Program prints.
        bossUI.AddComponent<BossPanel>().hpLabel = Make("hp", Vector3.zero, bossUI).AddComponent<UILabel>();
        payPanel = Make("nut_pay_panel", Vector3.zero, root, 0, false);

        mainCamera = Make("Main Camera", new Vector3(0f, 3f, -30f));
        // The tag lets Camera.main find this camera; Program checks Camera.main after the win.
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        CameraControl camera = mainCamera.AddComponent<CameraControl>();
        camera.adjustments = new Vector3(0f, 3f, -30f);
        camera.maxMoveDistance = 40f;
        camera.limitY = 2f;
        camera.xDamping = 5f;
        camera.yDamping = 5f;
        camera.fixInnerW = 1f;
        camera.vignet = PostEffect(mainCamera);
        camera.bloom = PostEffect(mainCamera);

        // A centre 25 below the origin and a height of 50 put the ground's top face at y 0,
        // spanning x from -200 to 200.
        Box(Make("Ground", Vector3.zero), new Vector3(0f, -25f, 0f), new Vector3(400f, 50f, 10f));
        monsterManager = Make("MonsterManager", Vector3.zero);
        Make("spawn 1", new Vector3(60f, 1f, 0f), monsterManager);
        Make("spawn 2", new Vector3(70f, 1f, 0f), monsterManager);
        // The win camera sits under an object at x 150 and starts inactive; Program reports
        // winPosition.activeSelf at the end.
        GameObject complete = Make("Game Complete", new Vector3(150f, 0f, 0f));
        winPosition = Make("Position", Vector3.zero, complete, 0, false);
        winPosition.AddComponent<Camera>();
        WinCamera win = winPosition.AddComponent<WinCamera>();
        win.vignet = PostEffect(winPosition);
        win.bloom = PostEffect(winPosition);
    }

    static GameObject Role(int roleId)
    {
        GameObject role = Make("Role" + roleId, Vector3.zero, null, Layer.playerIndex);
        Capsule(role, 0.5f, 2f);
        // The Rigidbody's own gravity is off; PlayerControl carries a gravity value of -60
        // instead.
        role.AddComponent<Rigidbody>().useGravity = false;
        role.AddComponent<AudioSource>();
        // The throw state is in a layer named throw; the two transitions below let DoThrow jump to
        // it and Init return to Idle.
        Animator(role, "Base Layer.Idle", "Base Layer.Attack", "Base Layer.Jump", "Base Layer.Double Jump", "Base Layer.jump_air",
            "Base Layer.GuangtouDead", "Base Layer.Flight", "throw.throw", "Base Layer.XiongdaDead");
        role.GetComponent<Animator>().AddTransition("DoThrow", "throw.throw");
        role.GetComponent<Animator>().AddTransition("Init", "Base Layer.Idle");
        PlayerControl player = role.AddComponent<PlayerControl>();
        player.force = 10f;
        player.slideForce = 20f;
        player.jumpForce = 25f;
        player.gravity = -60f;
        player.flight = new Flight { fligtObject = Make("flight", Vector3.zero, role), flightForce = 10f, flightGravity = -10f };
        player.attackEffect = Make("attack effect", Vector3.zero, role);
        player.throwInterval = 0.3f;
        // The nut prefab gets its body and trigger from Prefab, plus ThrowNut, which acts only on
        // colliders on the monster trigger layer.
        player.throwPrefab = Prefab("nut", true);
        player.throwPrefab.AddComponent<ThrowNut>();
        player.throwShift = new Vector3(1f, 1f, 0f);
        player.throwDirection = new Vector3(1f, 0.5f, 0f);
        player.throwForce = 20f;
        player.roleSkin = Make("skin", Vector3.zero, role);
        player.bodys = new[] { player.roleSkin };
        player.stepEffect = Prefab("step effect");
        player.fallGroundEmitter = Make("smoke", Vector3.zero, role).AddComponent<ParticleEmitter>();
        player.attackEmitter = Make("sparks", Vector3.zero, role).AddComponent<ParticleEmitter>();
        player.petPosition = Make("pet position", new Vector3(-2f, 3f, 0f), role);
        player.petFbx = new[] { new PetStruct { level1 = Prefab("pet1 level1"), level2 = Prefab("pet1 level2"), level3 = Prefab("pet1 level3") } };
        player.jumpSound = new AudioClip("jump");
        player.secondJumpSound = new AudioClip("second jump");
        player.fallGroundSound = new AudioClip("fall ground");
        player.manAttackSound = new AudioClip("man attack");
        player.bearAttackSound = new AudioClip("bear attack");
        player.bearHurtSound = new AudioClip("hurt");
        player.bearDeadSound = new AudioClip("dead");
        player.throwSound = new AudioClip("throw");
        player.winSound = new AudioClip("win");
        player.resurrectSound = new AudioClip("resurrect");
        player.enterSound = new AudioClip("enter");
        return role;
    }

    /// <summary>
    /// A walking monster with its hit trigger, attack trigger, body and an animator whose Walk,
    /// Hurt and Dead states follow its parameters.
    /// </summary>
    public static Monster Monster(Vector3 position, int maxHP = 1)
    {
        // The root is on the monster layer and its children below are on the trigger and attack
        // layers, so ThrowNut hits only the trigger child.
        GameObject go = Make("Monster", position, null, Layer.monsterIndex);
        go.AddComponent<Rigidbody>();
        Capsule(go, 0.5f, 2f);
        go.AddComponent<AudioSource>();
        Monster monster = go.AddComponent<Monster>();
        monster.maxHP = maxHP;
        monster.force = 100f;
        monster.doTurn = true;
        monster.monster = Make("body", Vector3.zero, go);
        Animator animator = Animator(monster.monster, "Base Layer.Walk", "Base Layer.Hurt", "Base Layer.Dead");
        animator.AddTransition("IsHurt", "Base Layer.Hurt");
        // Setting IsHurt true enters Hurt and setting it false returns to Walk; IsDead, IsHitLeft
        // and IsHitRight each lead to Dead.
        animator.AddTransition("IsHurt", "Base Layer.Walk", false);
        foreach (string hit in new[] { "IsDead", "IsHitLeft", "IsHitRight" })
        {
            animator.AddTransition(hit, "Base Layer.Dead");
        }
        GameObject trigger = Make("trigger", Vector3.zero, go, Layer.MonsterTriggerIndex);
        // A box 1.2 by 2.2 centred at y 1 wraps the 1 by 2 capsule with 0.1 to spare on each side.
        monster.trigger = Box(trigger, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2.2f, 1f), true);
        // MonsterTrigger keeps a reference to the monster so the trigger child can reach it.
        trigger.AddComponent<MonsterTrigger>().monster = monster;
        monster.triggerAttack = Box(Make("attack", Vector3.zero, go, Layer.MonsterAttackIndex), new Vector3(0f, 1f, 0f), new Vector3(1.1f, 1f, 1f), true);
        monster.effect = Make("dead effect", Vector3.zero, go, 0, false);
        monster.effectPivotTrans = Make("effect pivot", new Vector3(0f, 1f, 0f), go).transform;
        return monster;
    }

    public static ResurrectPoint Respawn(Vector3 position, params Monster[] monsters)
    {
        GameObject go = Make("ResurrectPoint", position);
        // A trigger box 1 by 2 by 1 standing on the point's origin.
        Box(go, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), true);
        ResurrectPoint point = go.AddComponent<ResurrectPoint>();
        point.monsters = monsters;
        // An empty array, not null, because ResurrectPoint.Start loops over resetObjects.
        point.resetObjects = new GameObject[0];
        return point;
    }

    /// <summary>
    /// A boss of type T with its hit trigger, body, invincible flag, weapon and minions.
    /// </summary>
    public static T Boss<T>(Vector3 position) where T : BossBase, new()
    {
        GameObject go = Make("Boss", position, null, Layer.monsterIndex);
        go.AddComponent<Rigidbody>();
        Capsule(go, 1f, 4f);
        go.AddComponent<AudioSource>();
        T boss = go.AddComponent<T>();
        boss.force = 100f;
        // Three HP, matching the three attacks that Program's boss loop allows.
        boss.att = new BossAttribute { maxHP = 3, attackFadeTime = 1f, invincibleFadeTime = 2f };
        boss.hurtFlashLastTime = 1f;
        boss.flashInterval = 0.1f;
        boss.generateInterval = 5f;
        boss.generateLimited = 2;
        boss.deadFadeTime = 5f;
        boss.monster = Make("model", Vector3.zero, go);
        boss.body = Make("mesh", Vector3.zero, boss.monster);
        // The animator sits on the model, the mesh's parent; Attack enters Attack, AttackOver
        // returns to Walk and IsDead leads to Dead.
        Animator animator = Animator(boss.monster, "Base Layer.Walk", "Base Layer.Attack", "Base Layer.Dead");
        animator.AddTransition("Attack", "Base Layer.Attack");
        animator.AddTransition("AttackOver", "Base Layer.Walk");
        animator.AddTransition("IsDead", "Base Layer.Dead");
        GameObject trigger = Make("trigger", Vector3.zero, go, Layer.MonsterTriggerIndex);
        // A box 2.4 by 4.2 centred at y 2 wraps the capsule of radius 1 and height 4, with 0.2 to
        // spare on each side and 0.1 above and below.
        boss.trigger = Box(trigger, new Vector3(0f, 2f, 0f), new Vector3(2.4f, 4.2f, 1f), true);
        // BossTrigger receives the root GameObject rather than the component.
        trigger.AddComponent<BossTrigger>().boss = go;
        boss.invincibleFlag = Make("invincible flag", new Vector3(0f, 5f, 0f), go);
        // The weapon sits 2 units along +x on the attack layer, with its own trigger box.
        GameObject weapon = Make("weapon", new Vector3(2f, 1f, 0f), go, Layer.MonsterAttackIndex);
        Box(weapon, Vector3.zero, new Vector3(2f, 1f, 1f), true);
        weapon.AddComponent<Boss01Weapon>();
        // The minion is a full Monster of 1 HP built at the origin, and its GameObject becomes the
        // boss's only minion prefab.
        Monster minion = Monster(Vector3.zero);
        boss.monsters = new[] { Host.MakePrefab(minion.gameObject) };
        return boss;
    }

    /// <summary>
    /// Loads the scene and plays the entrance to its end; returns the player.
    /// </summary>
    public static PlayerControl Play()
    {
        Host.LoadScene();
        // One frame passes between loading and OnInitOver, as in Program.Main.
        Host.Frames(1);
        PlayerControl.self.OnInitOver();
        return PlayerControl.self;
    }
}
