/*
 * Scenario tests for the boss enemies. Each one builds a scene with the Level helpers, advances
 * time with Host frames and seconds, and checks the boss panel, the player's HP and position,
 * layers, spawned clones and played sounds. A second class checks PayCost's conversion of a price
 * held in hundredths.
 */
using UnityEngine;
using Xunit;

public class BossTests : SceneTest
{
    [Fact]
    public void HitsCostTheBossHpWithFlashingThenTheWinRunsOnceAndTheBossGoes()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 0f, 0f));
        boss.force = 0f;
        PlayerControl player = Level.Play();
        int enemies = Stat.Enemy;
        Assert.True(Level.bossUI.activeSelf);
        Assert.Equal("3", BossPanel.self.hpLabel.text);
        // After one frame, OnStepHit sent straight to the boss's trigger takes the label from 3 to
        // 2 and sets the player bouncing, with no collision needed.
        Host.Frames(1);
        boss.trigger.SendMessage("OnStepHit");
        Assert.Equal("2", BossPanel.self.hpLabel.text);
        Assert.True(player.isBounce);
        // OnHit on the same trigger leaves the boss label at 2 and leaves the player at HP 2.
        boss.trigger.SendMessage("OnHit");
        Assert.Equal("2", BossPanel.self.hpLabel.text);
        Assert.Equal(2, player.HP);
        // The body must be hidden on at least one of the next 55 frames and shown after the last,
        // so the flashing both happens and ends.
        bool flashed = false;
        for (int i = 0; i < 55; i++)
        {
            Host.Frame();
            flashed |= !boss.body.activeSelf;
        }
        Assert.True(flashed);
        Assert.True(boss.body.activeSelf);

        // One nut is thrown from x 35, five units short of the boss, and ten frames later the
        // label reads 1.
        player.transform.position = new Vector3(35f, 0f, 0f);
        Stat.NutCount = 1;
        player.ApplyThrow();
        player.HandleThrow();
        Host.Frames(10);
        Assert.Equal("1", BossPanel.self.hpLabel.text);
        Host.Seconds(1.1f);
        // OnExplode takes the last point: the label reads 0 and the state becomes
        // mission_complete.
        boss.SendMessage("OnExplode");
        Assert.Equal("0", BossPanel.self.hpLabel.text);
        Assert.Equal(eGameState.mission_complete, GameState.state);
        // One second on, the player stands at the win position, the play panel is hidden, the win
        // object is shown and there is no main camera.
        Host.Seconds(1f);
        Assert.Equal(Level.winPosition.transform.position, player.transform.position);
        Assert.False(PlayPanel.self.gameObject.activeSelf);
        Assert.True(Level.winPosition.activeSelf);
        Assert.Null(Camera.main);
        Host.Seconds(4.2f);
        Assert.Equal(enemies + 1, Stat.Enemy);
        Assert.Equal(1, Played(player.audio, player.winSound));
        // The == compares through Unity's overloaded equality, which reads true for a destroyed
        // object that the test still references.
        Assert.True(boss == null);
        Assert.False(Level.bossUI.activeSelf);
    }

    [Fact]
    public void ABossGoneBeforeTheGameStartShowsNoBossUI()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 0f, 0f));
        // The boss is destroyed after the scene loads but before OnInitOver is called by hand, and
        // the boss UI must stay hidden.
        Host.LoadScene();
        Object.Destroy(boss.gameObject);
        Host.Frames(1);
        PlayerControl.self.OnInitOver();
        Assert.False(Level.bossUI.activeSelf);
    }

    [Fact]
    public void ABossStandingOnAPlatformTakesTheMonsterLayer()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 5f, 0f));
        boss.force = 0f;
        boss.gameObject.layer = Layer.monsterFlashIndex;
        // The 8 by 1 box centred at y 4.5 spans y 4 to 5, so the boss starting at y 5 already
        // stands on its top face; one frame later it moves from monsterFlash to the monster layer.
        Level.Box(Level.Make("platform", new Vector3(40f, 4.5f, 0f), null, Layer.platformIndex), Vector3.zero, new Vector3(8f, 1f, 4f));
        Level.Play();
        Host.Frames(1);
        Assert.Equal(Layer.monsterIndex, boss.gameObject.layer);
    }

    [Fact]
    public void MinionsComeFromTheManagersPointsUpToTheLimit()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 0f, 0f));
        boss.force = 0f;
        boss.jumpForce = 10;
        Level.Play();
        // After 5.1 s there is one clone at x 60 or 70 (within one unit) and above y 1.5. Three
        // seconds later it is at y 0 to three decimals, and 12 more seconds bring a second clone.
        Host.Seconds(5.1f);
        Assert.Equal(1, Count("Monster(Clone)"));
        Transform minion = GameObject.Find("Monster(Clone)").transform;
        Assert.True(Mathf.Abs(minion.position.x - 60f) < 1f || Mathf.Abs(minion.position.x - 70f) < 1f);
        Assert.True(minion.position.y > 1.5f);
        Host.Seconds(3f);
        Assert.Equal(0f, minion.position.y, 3);
        Host.Seconds(12f);
        Assert.Equal(2, Count("Monster(Clone)"));
    }

    static void Wall(float x)
    {
        GameObject wall = Level.Make("wall", new Vector3(x, 0f, 0f));
        wall.tag = "Wall";
        // The 1 by 9 box raised 4.5 spans y 0 to 9 and half a unit either side of x.
        Level.Box(wall, new Vector3(0f, 4.5f, 0f), new Vector3(1f, 9f, 4f));
    }

    static T WalkIntoAWall<T>(int direction) where T : BossBase, new()
    {
        // Host.Reset comes first because one test calls this helper four times. The wall goes
        // three units ahead of the boss, so direction -1 puts it at x 37.
        Host.Reset();
        Level.Base();
        T boss = Level.Boss<T>(new Vector3(40f, 0f, 0f));
        boss.direction = direction;
        Wall(40f + direction * 3f);
        Level.Play();
        Host.Seconds(1f);
        return boss;
    }

    [Fact]
    public void BossesWalkAwayFromAWallOnEitherSide()
    {
        // Each boss type must face the opposite way after one second, whichever side the wall is
        // on.
        Assert.Equal(1, WalkIntoAWall<Boss01>(-1).direction);
        Assert.Equal(-1, WalkIntoAWall<Boss01>(1).direction);
        Assert.Equal(1, WalkIntoAWall<Boss04>(-1).direction);
        Assert.Equal(-1, WalkIntoAWall<Boss04>(1).direction);
    }

    [Fact]
    public void Boss01WalksTurnsAtTurnTriggersAndMayJumpAtJumpTriggers()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 0f, 0f));
        boss.direction = -1;
        boss.jumpForce = 10;
        // Walking left from 40, the boss meets the turn trigger at 37; the Jump-tagged box stands
        // at 45.
        TurnTrigger(37f);
        GameObject jump = Level.Make("jump", new Vector3(45f, 0f, 0f));
        jump.tag = "Jump";
        Level.Box(jump, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), true);
        Level.Play();
        // At 25 frames x must round to 39.0. Within a second the direction is 1, then the boss
        // rises above y 3 and lands back at 0 to three decimals.
        Host.Frames(25);
        Assert.Equal(39f, boss.transform.position.x, 1);
        Host.Seconds(1f);
        Assert.Equal(1, boss.direction);
        Host.Seconds(3f);
        Assert.True(boss.transform.position.y > 3f);
        Host.Seconds(2f);
        Assert.Equal(0f, boss.transform.position.y, 3);
    }

    [Fact]
    public void Boss01AttacksThePlayerInSightWithItsWeaponAndFlagCycleAndSummonsOnItsTimer()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(12f, 0f, 0f));
        boss.force = 0f;
        boss.direction = -1;
        boss.doAttack = true;
        boss.summonClip = new AudioClip("summon");
        GameObject weapon = boss.GetComponentInChildren<Boss01Weapon>().gameObject;
        // With an unrotated, unscaled boss at x 12, this local offset puts the weapon near x 1.
        weapon.transform.localPosition = new Vector3(-11f, 1f, 0f);
        PlayerControl player = Level.Play();
        // At one frame the weapon collider is on and the player has HP 2. At 1.1 s the flag and
        // weapon are off, the flag is back on 2 s later, and after 7 more seconds the summon clip
        // has played twice.
        Host.Frames(1);
        Assert.True(weapon.GetComponent<Collider>().enabled);
        Assert.Equal(2, player.HP);
        Host.Seconds(1.1f);
        Assert.False(boss.invincibleFlag.activeSelf);
        Assert.False(weapon.GetComponent<Collider>().enabled);
        Host.Seconds(2f);
        Assert.True(boss.invincibleFlag.activeSelf);
        Host.Seconds(7f);
        Assert.Equal(2, Played(boss.audio, boss.summonClip));
    }

    [Fact]
    public void Boss01ObserverStartsAnAttackWhenEntered()
    {
        Level.Base();
        Boss01 boss = Level.Boss<Boss01>(new Vector3(40f, 0f, 0f));
        boss.force = 0f;
        GameObject observer = Level.Make("observer", new Vector3(3f, 0f, 0f));
        Level.Box(observer, new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 1f), true);
        observer.AddComponent<Boss01Observer>().boss = boss;
        PlayerControl player = Level.Play();
        Host.Frames(1);
        Assert.False(boss.GetComponentInChildren<Boss01Weapon>().collider.enabled);
        // The weapon collider was off while the player stood elsewhere, and it is on one frame
        // after the player enters the observer's box at x 3.
        player.transform.position = new Vector3(3f, 0f, 0f);
        Host.Frames(1);
        Assert.True(boss.GetComponentInChildren<Boss01Weapon>().collider.enabled);
    }

    [Fact]
    public void Boss02ControlDescendsRocksAndRisesAndBoss02MarksAndSummons()
    {
        Level.Base();
        Boss02 boss = Level.Boss<Boss02>(new Vector3(100f, 0f, 0f));
        boss.force = 0f;
        // The stub animator gets a Summon state and a doSummon transition so that the later state
        // check can reach them.
        boss.GetComponentInChildren<Animator>().AddState("Base Layer.Summon");
        boss.GetComponentInChildren<Animator>().AddTransition("doSummon", "Base Layer.Summon");
        GameObject go = Level.Make("boss 02 control", Vector3.zero);
        Boss02Control control = go.AddComponent<Boss02Control>();
        control.spots = new[] { Level.Make("spot", new Vector3(10f, 0f, 0f)).transform };
        control.upDownSpeed = 10f;
        control.upHeight = 10f;
        control.downStayTime = 1f;
        control.upStayTime = 1f;
        control.rotateFrom = new Vector3(0f, 0f, -10f);
        control.rotateTo = new Vector3(0f, 0f, 10f);
        control.rotateSpeed = 3f;
        Level.Play();
        // With its one spot at (10,0,0), the control sits there after 50 frames, has turned about
        // z by frame 75, is above y 5 at 1.5 s more and below y 10 two seconds after that.
        Host.Frames(50);
        Assert.Equal(new Vector3(10f, 0f, 0f), go.transform.position);
        Host.Frames(25);
        Assert.NotEqual(0f, go.transform.localEulerAngles.z);
        Host.Seconds(1.5f);
        Assert.True(go.transform.position.y > 5f);
        Host.Seconds(2f);
        Assert.True(go.transform.position.y < 10f);

        Host.Seconds(1f);
        Assert.True(PlayPanel.self.bossMarker.activeSelf);
        Assert.Equal(Animator.StringToHash("Base Layer.Summon"), boss.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).nameHash);
        // Moving the player to x 90, ten units from the boss, hides the marker after one frame.
        PlayerControl.self.transform.position = new Vector3(90f, 0f, 0f);
        Host.Frames(1);
        Assert.False(PlayPanel.self.bossMarker.activeSelf);
    }

    [Fact]
    public void Boss04ThrowsAMeteoriteAtWhereThePlayerWasThatHurtsAndExplodes()
    {
        Level.Base();
        Boss04 boss = Level.Boss<Boss04>(new Vector3(17f, 0f, 0f));
        boss.force = 0f;
        boss.direction = -1;
        boss.doAttack = true;
        boss.throwBallDelay = 0.5f;
        GameObject ball = Level.Prefab("meteorite", true);
        ball.rigidbody.isKinematic = true;
        Boss04Meteorite meteorite = ball.AddComponent<Boss04Meteorite>();
        meteorite.speed = 20f;
        meteorite.explodeFx = Level.Prefab("explode");
        boss.ballPrefab = ball;
        PlayerControl player = Level.Play();
        player.transform.position = new Vector3(5f, 0f, 0f);
        Host.Frames(26);
        Assert.Equal(new Vector3(12f, 5f, 0f), GameObject.Find("meteorite(Clone)").transform.position);
        Host.Seconds(0.5f);
        Assert.Null(GameObject.Find("meteorite(Clone)"));
        Assert.Equal(new Vector3(5f, 0f, 0f), GameObject.Find("explode(Clone)").transform.position);
        Assert.Equal(2, player.HP);
    }

    [Fact]
    public void Boss07RisesOnItsPlatformAtASpotOnceAttacksThrowsAndGoesDownUntilARespawn()
    {
        Level.Base();
        GameObject platform = Level.Make("Boss Platform", new Vector3(0f, -60f, 0f));
        GameObject holder = Level.Make("boss", Vector3.zero, platform);
        // The platform and its holder start at y -60 with the boss under the holder and gravity
        // off; the spot at x 10 is listed in the respawn's reset objects.
        Boss07 boss = Level.Boss<Boss07>(new Vector3(0f, -60f, 0f));
        boss.name = "boss 07";
        boss.transform.parent = holder.transform;
        boss.rigidbody.useGravity = false;
        boss.fireBallPrefab = Level.Prefab("fireball", true);
        platform.AddComponent<Boss07Platform>();
        GameObject spot = Level.Make("spot", new Vector3(10f, 0f, 0f));
        Level.Box(spot, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), true);
        spot.AddComponent<Boss07Spot>();
        Level.Respawn(new Vector3(-5f, 0f, 0f)).resetObjects = new[] { spot };
        PlayerControl player = Level.Play();
        player.transform.position = new Vector3(-5f, 0f, 0f);
        Host.Frames(1);
        // The player enters the spot after one frame at x -5. Ten frames later the boss is partway
        // up, and 0.9 s after that it stands at (10,0,0) with its weapon on.
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Frames(10);
        Assert.InRange(boss.transform.position.y, -45f, -1f);
        Host.Seconds(0.9f);
        Assert.Equal(new Vector3(10f, 0f, 0f), boss.transform.position);
        Assert.True(boss.GetComponentInChildren<Boss01Weapon>().collider.enabled);
        Host.Seconds(1f);
        // A second later the fireball moves at x velocity 50, and 3.1 s after that the holder is
        // inactive.
        Assert.Equal(50f, GameObject.Find("fireball(Clone)").rigidbody.velocity.x);
        Host.Seconds(3.1f);
        Assert.False(holder.activeSelf);

        // Leaving and re-entering the spot does not bring the boss back.
        player.transform.position = new Vector3(0f, 0f, 0f);
        Host.Frames(1);
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Seconds(1f);
        Assert.False(holder.activeSelf);

        // Resurrect resets the spot, and re-entering it shows the holder within 0.1 s.
        player.Resurrect();
        Host.Frames(1);
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Seconds(0.1f);
        Assert.True(holder.activeSelf);
    }
}

public class PayCostTests
{
    [Fact]
    public void PricesInHundredthsGiveWholeAndExactYuan()
    {
        // 650 hundredths gives 6 from GetYuan and exactly 6.5 from GetYuanFloat.
        PayCost cost = new PayCost { rmbcost = 650 };
        Assert.Equal(6, cost.GetYuan());
        Assert.Equal(6.5f, cost.GetYuanFloat());
    }
}
