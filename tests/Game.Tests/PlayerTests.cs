/*
 * Player, camera and pet scene tests, together with the SceneTest base that both test classes
 * share. The tests drive PlayerControl directly through speed, jump requests, attacks, throws,
 * slides, bounces, flight, hurt and resurrect, then advance the host and assert on the transform,
 * HP, GameState.state, PlayPanel widgets, audio and CameraControl. Test parallelization is turned
 * off because the tests share static state such as GameState.state, PlayerControl.self,
 * Camera.main and the PlayerStat record. Frame counts in the assertions assume a 0.02-second step,
 * as the 25 × 20 × 0.02 slide check shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene on a fresh host.
public abstract class SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor resets the host before each
    /// one.
    /// </summary>
    protected SceneTest()
    {
        Host.Reset();
    }

    protected static PlayerStat Stat { get { return TmpRecordMgr.Instance.playerStat; } }

    /// <summary>
    /// Counts the live Transforms with exactly this name, so clones are matched by their "(Clone)"
    /// suffix.
    /// </summary>
    protected static int Count(string name)
    {
        return Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == name);
    }

    protected static void TurnTrigger(float x)
    {
        // Places a turn volume 0.5 × 4 × 1 on the turn-trigger layer, centred one unit above the
        // given x.
        Level.Box(Level.Make("turn", new Vector3(x, 0f, 0f), null, Layer.TurnTriggerIndex), new Vector3(0f, 1f, 0f), new Vector3(0.5f, 4f, 1f), true);
    }

    protected static int Played(AudioSource audio, AudioClip clip)
    {
        // Counts how many PlayOneShot calls on this source used the clip, which lets a test check
        // that a sound played once and was not repeated.
        return audio.oneShots.Count(c => c == clip);
    }
}

public class PlayerTests : SceneTest
{
    [Fact]
    public void LevelStartCreatesTheSavedRoleWithItsPetAndStartsTheRun()
    {
        // The saved role level, current pet and pet level must be written before the scene loads,
        // because LoadScene reads them when it spawns the role and the pet.
        GameRecordUtil.SetInt("RoleLevel2", 4);
        GameRecordUtil.SetInt("CurPet", 1);
        GameRecordUtil.SetInt("PetLevel1", 2);
        Level.Base(2);
        Level.Boss<Boss01>(new Vector3(60f, 0f, 0f));
        Monster monster = Level.Monster(new Vector3(20f, 0f, 0f));
        Host.LoadScene();
        PlayerControl player = PlayerControl.self;
        Assert.Equal("Role2(Clone)", player.name);
        Assert.Equal(5, player.HP);
        Assert.Equal(eGameState.init, GameState.state);
        // Straight after loading, the camera sits at the player's position plus (0, 3, -30).
        Assert.Equal(player.transform.position + new Vector3(0f, 3f, -30f), Camera.main.transform.position);
        Assert.Equal(player.petPosition.transform, GameObject.Find("pet1 level2(Clone)").transform.parent);

        Host.Frames(1);
        // OnInitOver ends the init state; the running UI and the boss HP label of 3 are expected
        // immediately, while the five hearts and the score label update one frame later.
        player.OnInitOver();
        Assert.Equal(eGameState.running, GameState.state);
        Assert.True(Level.gameRunning.activeSelf);
        Assert.True(PlayPanel.self.throwButton.activeSelf);
        Assert.Equal("3", BossPanel.self.hpLabel.text);
        Host.Frames(1);
        Assert.Equal(5, PlayPanel.self.hearts.Count(h => h.activeSelf));
        monster.OnHit();
        Host.Frames(1);
        Assert.Equal(Stat.Score.ToString(), PlayPanel.self.scoreLabel.text);
    }

    [Fact]
    public void RunMovesAndTurnsThePlayerAndTheCameraFollowsPastItsDeadZone()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        player.speed = 1f;
        // At a speed of 1 the player should cover about 10 units in 50 frames and face 90 degrees,
        // with the camera held 1 unit behind it.
        Host.Frames(50);
        Assert.InRange(player.transform.position.x, 9.5f, 10.1f);
        Assert.Equal(90f, player.transform.eulerAngles.y, 1);
        Assert.Equal(player.transform.position.x - 1f, Camera.main.transform.position.x, 3);

        player.speed = -1f;
        // Reversing for 100 frames takes the player from about 10 to about -10, turns it to 270
        // degrees and moves the camera to 1 unit ahead of it, on the other side.
        Host.Frames(100);
        Assert.InRange(player.transform.position.x, -10.1f, -9f);
        Assert.Equal(270f, player.transform.eulerAngles.y, 0);
        Assert.Equal(player.transform.position.x + 1f, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void JumpLiftsThenDoubleJumpsThenIgnoresAThirdRequestAndLands()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        Host.Frames(1);
        // Setting wantedJumpTime asks for a jump; the first request lifts the player above 2.
        player.wantedJumpTime = 1f;
        Host.Frames(10);
        float first = player.transform.position.y;
        Assert.True(first > 2f);
        Assert.False(player.isGrounded);

        player.wantedJumpTime = 1f;
        Host.Frames(10);
        // The second request gives the double jump, and the third one must be ignored: each jump
        // sound plays only once.
        player.wantedJumpTime = 1f;
        Host.Frames(10);
        Assert.Equal(1, Played(player.audio, player.jumpSound));
        Assert.Equal(1, Played(player.audio, player.secondJumpSound));
        Assert.True(player.transform.position.y > first + 2f);

        // In 150 frames the player lands back at y 0 and the landing sound plays once.
        Host.Frames(150);
        Assert.True(player.isGrounded);
        Assert.Equal(0f, player.transform.position.y, 3);
        Assert.Equal(1, Played(player.audio, player.fallGroundSound));
    }

    [Fact]
    public void FallingFastOntoABackgroundBodyPushesItDown()
    {
        Level.Base();
        GameObject body = Level.Make("crate", new Vector3(0f, 20f, 0f), null, Layer.backgroundIndex);
        // Gravity is turned off on the crate, so only the player's impact can set it moving down.
        body.AddComponent<Rigidbody>().useGravity = false;
        Level.Box(body, Vector3.zero, Vector3.one * 2f);
        PlayerControl player = Level.Play();
        player.transform.position = new Vector3(0f, 30f, 0f);
        Host.Seconds(1f);
        Assert.True(body.rigidbody.velocity.y < -0.1f);
    }

    [Fact]
    public void AttackShowsTheEffectHitsATouchedMonsterAndStopsItsSound()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(4f, 0f, 0f));
        // A force of 0 keeps the monster still at x 4, where the running player will reach it.
        monster.force = 0f;
        PlayerControl player = Level.Play();
        int score = Stat.Score;
        player.ApplyAttack();
        Host.Frames(1);
        Assert.True(player.attackEffect.activeSelf);
        Assert.Equal(player.bearAttackSound, player.audio.clip);
        Assert.True(player.audio.isPlaying);

        player.speed = 1f;
        // Running into the monster while the attack is active kills it for 10 points.
        Host.Frames(30);
        Assert.False(monster.trigger.enabled);
        Assert.Equal(score + 10, Stat.Score);

        Host.Frames(100);
        Assert.False(player.attackEffect.activeSelf);
        Assert.False(player.audio.isPlaying);
        // Once the attack ends its effect hides, the attack sound stops and the player has lost no
        // HP from the contact.
        Assert.Equal(player.HP, player.GetMaxHp());
    }

    [Fact]
    public void FallingOntoAMonsterStompsItAndBouncesWithAStepEffect()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(3f, 0f, 0f), 2);
        monster.force = 0f;
        PlayerControl player = Level.Play();
        // Dropped from y 8 straight onto the monster at x 3, the player should bounce back above
        // 2.2, spawn one step effect and hurt the monster without losing HP.
        player.transform.position = new Vector3(3f, 8f, 0f);
        Host.Frames(40);
        Assert.True(player.isBounce);
        Assert.True(player.transform.position.y > 2.2f);
        Assert.Equal(1, Count("step effect(Clone)"));
        Assert.True(monster.GetComponentInChildren<Animator>().GetBool(Animator.StringToHash("IsHurt")));
        Assert.Equal(player.GetMaxHp(), player.HP);
    }

    [Fact]
    public void ThrowLaunchesANutTheWayThePlayerFacesThatHurtsAMonsterAndWithoutNutsOpensThePayPanel()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(3f, 0f, 0f), 2);
        monster.force = 0f;
        PlayerControl player = Level.Play();
        Stat.NutCount = 2;
        // ApplyThrow and HandleThrow both run here, and together they cost one nut and update the
        // nut label.
        player.ApplyThrow();
        player.HandleThrow();
        Assert.Equal(1, Stat.NutCount);
        Assert.Equal("1", PlayPanel.self.nutLabel.text);
        Host.Frames(10);
        // Within 10 frames the nut has hit the monster 3 units ahead and is gone, and unlike a
        // stomp the throw does not bounce the player.
        Assert.Null(GameObject.Find("nut(Clone)"));
        Assert.True(monster.GetComponentInChildren<Animator>().GetBool(Animator.StringToHash("IsHurt")));
        Assert.False(player.isBounce);

        player.speed = -1f;
        // Two frames at a negative speed turn the player to face left before it stops, so the next
        // nut flies left and spawns 1 unit to the player's left.
        Host.Frames(2);
        player.speed = 0f;
        Host.Frames(5);
        player.ApplyThrow();
        player.HandleThrow();
        GameObject nut = GameObject.Find("nut(Clone)");
        Assert.True(nut.rigidbody.velocity.x < 0f);
        Assert.Equal(player.transform.position.x - 1f, nut.transform.position.x, 3);

        // With no nuts left, ApplyThrow opens the pay panel and pauses the game through a
        // timeScale of 0.
        player.ApplyThrow();
        Assert.True(Level.payPanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void SlideFollowsTheSplineOrRunsAtTheSlideSpeed()
    {
        Level.Base();
        GameObject path = Level.Make("slide", Vector3.zero);
        SplineController spline = path.AddComponent<SplineController>();
        spline.nodes = new[] { Level.Make("a", new Vector3(0f, 4f, 0f)).transform, Level.Make("b", new Vector3(6f, 2f, 0f)).transform, Level.Make("c", new Vector3(12f, 5f, 0f)).transform };
        spline.duration = 2f;
        PlayerControl player = Level.Play();
        // The spline's duration is 2 seconds and the player should stand exactly on the middle
        // node (6, 2, 0) after 51 frames.
        player.start_slide(spline, 2f);
        Host.Frames(51);
        Assert.Equal(new Vector3(6f, 2f, 0f), player.transform.position);

        Host.Frames(100);
        // Without a spline the slide is a straight run, which the assertion below expects to move
        // 20 units per second: 25 frames × 20 × 0.02 = 10 units.
        player.start_slide(null, 4f);
        float x = player.transform.position.x;
        Host.Frames(25);
        Assert.Equal(25 * 20f * 0.02f, player.transform.position.x - x, 3);
    }

    [Fact]
    public void BounceLaunchesThePlayerAndAFixedBounceSetsTheRunDirection()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        // A fixed bounce whose direction points left sets the run speed to -1 at once.
        player.OnBounce(20f, new Vector3(-1f, 1f, 0f), true);
        Assert.Equal(-1f, player.speed);
        Host.Frames(10);
        Assert.True(player.transform.position.y > 2f);
        Assert.True(player.transform.position.x < -1f);
        // A bounce without that flag must leave the run direction as it is.
        player.OnBounce(40f);
        Assert.Equal(-1f, player.speed);
    }

    [Fact]
    public void FlightRisesWhilePressedTurnsTheSkinHidesThrowAndFlightOverUndoesIt()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        float cameraY = Camera.main.transform.position.y;
        player.FlightEnable();
        // Holding the flight button for 50 frames should lift the player to about y 10, show the
        // flight object, turn the skin to 90 degrees, hide the throw button and raise the camera
        // by more than 5.
        player.flight.isFlightPressed = true;
        Host.Frames(50);
        Assert.InRange(player.transform.position.y, 9.5f, 10.1f);
        Assert.True(player.flight.fligtObject.activeSelf);
        Assert.Equal(90f, player.roleSkin.transform.localEulerAngles.y, 1);
        Assert.False(PlayPanel.self.throwButton.activeSelf);
        Assert.True(Camera.main.transform.position.y > cameraY + 5f);

        player.FlightOver();
        // FlightOver and one frame undo each of those changes.
        Host.Frames(1);
        Assert.False(player.flight.fligtObject.activeSelf);
        Assert.Equal(0f, player.roleSkin.transform.localEulerAngles.y, 1);
        Assert.True(PlayPanel.self.throwButton.activeSelf);
    }

    [Fact]
    public void HurtCostsOneHpWithInvincibilityAndFlashingThenTheLastHpKills()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        // The second hurt lands inside the invincibility from the first, so only one HP is lost: 3
        // becomes 2.
        player.OnHurt();
        player.OnHurt();
        Assert.Equal(2, player.HP);
        Assert.Equal(2, PlayPanel.self.hearts.Count(h => h.activeSelf));
        // During invincibility the skin is expected to be hidden in at least one of the next 50
        // frames.
        bool flashed = false;
        for (int i = 0; i < 50; i++)
        {
            Host.Frame();
            flashed |= !player.roleSkin.activeSelf;
        }
        Assert.True(flashed);

        // Healing 5 is capped at the maximum of 3.
        player.OnHeal(5);
        Assert.Equal(3, player.HP);
        Host.Frames(1);
        Assert.Equal(3, PlayPanel.self.hearts.Count(h => h.activeSelf));
        // Gaps of 60 and 110 frames let invincibility lapse, so each of the three later hurts
        // costs one HP, going 3, 2, 1, 0, and the last one kills.
        Host.Frames(60);
        player.OnHurt();
        Host.Frames(110);
        player.OnHurt();
        Host.Frames(110);
        player.OnHurt();
        Assert.Equal(0, player.HP);
        Assert.Equal(eGameState.dead, GameState.state);
        Vector3 camera = Camera.main.transform.position;
        // Once the player is dead, the camera must stay put even when the player moves.
        player.transform.position = new Vector3(20f, 0f, 0f);
        Host.Frames(10);
        Assert.Equal(camera, Camera.main.transform.position);
    }

    [Fact]
    public void AnObstacleOnTheHeadOfAGroundedPlayerKillsIt()
    {
        Level.Base();
        Level.Play();
        // The crusher spans y 2 to 4, resting on the head of the grounded player, so a single
        // frame should be enough to kill it.
        Level.Box(Level.Make("crusher", new Vector3(0f, 2f, 0f), null, Layer.obstacleIndex), new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 2f));
        Host.Frames(1);
        Assert.Equal(eGameState.dead, GameState.state);
    }

    [Fact]
    public void ResurrectPutsThePlayerAtTheEnteredPointWithFullHpAndResetsItsMonsters()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(30f, 0f, 0f));
        Monster gone = Level.Monster(new Vector3(34f, 0f, 0f));
        monster.force = gone.force = 0f;
        gone.deadFadeTime = 1f;
        ResurrectPoint point = Level.Respawn(new Vector3(5f, 0f, 0f), gone, monster);
        Level.Make("tutorial", Vector3.zero).AddComponent<TutorialTrigger>();
        PlayerControl player = Level.Play();
        int relives = TmpRecordMgr.Instance.ReliveCount;
        player.speed = 1f;
        // Running right for 60 frames carries the player through the point at x 5, which makes it
        // the current resurrect point.
        Host.Frames(60);
        player.speed = 0f;
        Assert.Equal(point, ResurrectPoint.current);
        monster.OnHit();
        gone.OnHit();
        // The 1.1-second wait outlasts the one-second fade of the monster called gone, and the
        // hurt that follows sets the invincibility timer that Resurrect has to override.
        Host.Seconds(1.1f);
        player.OnHurt();
        player.Resurrect();
        Host.Frames(1);
        Assert.Equal(new Vector3(5f, 0f, 0f), player.transform.position);
        Assert.Equal(player.GetMaxHp(), player.HP);
        // Resurrect grants 5 seconds of invincibility, and one 0.02-second frame has already
        // passed when the timer is read.
        Assert.Equal(5f - 0.02f, player.invincibleStopTime, 3);
        Assert.Equal(eGameState.init, GameState.state);
        Assert.True(monster.trigger.enabled);
        Assert.Equal(relives + 1, TmpRecordMgr.Instance.ReliveCount);
        // Resurrect must also restore the point's monsters, add one to the relive count and remove
        // the tutorial object.
        Assert.Null(GameObject.Find("tutorial"));
    }

    [Fact]
    public void MagnetCallsCoinsWithinTheRadiusUntilItsTimeRunsOut()
    {
        Level.Base();
        MagnetProbe near = Coin(5f), far = Coin(20f);
        PlayerControl player = Level.Play();
        player.MangetStart();
        Host.Frames(10);
        // Inside the radius the coin 5 units away gets one OnMagnet call per frame, 10 in 10
        // frames, while the coin at 20 units gets none.
        Assert.Equal(10, near.calls);
        Assert.Equal(0, far.calls);
        Host.Seconds(10f);
        // After 10 seconds the magnet has run out and the call count stops growing.
        int calls = near.calls;
        Host.Frames(10);
        Assert.Equal(calls, near.calls);
    }

    static MagnetProbe Coin(float x)
    {
        // A trigger box on the coin layer is what the magnet looks for, and the probe counts the
        // calls.
        GameObject coin = Level.Make("coin", new Vector3(x, 1f, 0f), null, Layer.coinIndex);
        Level.Box(coin, Vector3.zero, Vector3.one, true);
        return coin.AddComponent<MagnetProbe>();
    }

    [Fact]
    public void AMovingPlatformCarriesThePlayer()
    {
        Level.Base();
        GameObject platform = Level.Make("platform", Vector3.zero);
        PlayerControl player = Level.Play();
        // While parented to the platform the player follows it: ten steps of 0.5 move it to x 5.
        player.OnParent(platform.transform);
        for (int i = 0; i < 10; i++)
        {
            platform.transform.position += new Vector3(0.5f, 0f, 0f);
            Host.Frame();
        }
        Assert.Equal(5f, player.transform.position.x, 3);
    }

    [Fact]
    public void PetControlMovesThePetTowardItsPlace()
    {
        GameRecordUtil.SetInt("CurPet", 1);
        GameRecordUtil.SetInt("PetLevel1", 3);
        Level.Base();
        PlayerControl player = Level.Play();
        Transform pet = GameObject.Find("pet1 level3(Clone)").transform;
        // The pet spawns on the pet position, and one petControl call moves it to z 22 × 0.02 =
        // 0.44.
        Assert.Equal(player.petPosition.transform.position, pet.position);
        player.petControl();
        Assert.Equal(22f * 0.02f, pet.position.z, 4);
    }

    [Fact]
    public void EffectVolumeReachesThePlayersAudioWhileItIsEnabled()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        GameRecordUtil.EffectVolumn = 0.3f;
        // A change to the effect volume reaches the player's audio only while the component is
        // enabled; re-enabling it applies the value saved in the meantime.
        Assert.Equal(0.3f, player.audio.volume);
        player.enabled = false;
        GameRecordUtil.EffectVolumn = 0.7f;
        Assert.Equal(0.3f, player.audio.volume);
        player.enabled = true;
        Assert.Equal(0.7f, player.audio.volume);
    }

    [Fact]
    public void CameraFollowsAnotherTargetReturnsAtCappedSpeedAndTurnsPostEffectsOff()
    {
        Level.Base();
        PlayerControl player = Level.Play();
        CameraControl camera = CameraControl.self;
        GameObject other = Level.Make("other", new Vector3(20f, 10f, 0f));
        // After 100 frames following another target at (20, 10), the camera should match its x and
        // sit between 1.5 and 3 units above it.
        camera.ChangeTarget(other);
        Host.Frames(100);
        Assert.Equal(20f, camera.transform.position.x);
        Assert.InRange(camera.transform.position.y, 11.5f, 13f);

        // The play panel is hidden before the camera returns to the player, so the test can check
        // that the camera switches it back on.
        PlayPanel.self.gameObject.SetActive(false);
        camera.backToPlayer = true;
        camera.ChangeTarget(player.gameObject);
        Vector3 from = camera.transform.position;
        Host.Frames(1);
        // The return to the player is capped at 0.8 units per frame.
        Assert.Equal(0.8f, (camera.transform.position - from).magnitude, 3);
        Host.Frames(100);
        // When the camera arrives, backToPlayer clears and the play panel is active again.
        Assert.False(camera.backToPlayer);
        Assert.True(PlayPanel.self.gameObject.activeSelf);

        camera.vignet.enabled = true;
        // Re-enabling the camera control turns the vignette off.
        camera.enabled = false;
        camera.enabled = true;
        Assert.False(camera.vignet.enabled);
        // Activating the win position leaves no main camera, so Camera.main returns null.
        Level.winPosition.SetActive(true);
        Assert.Null(Camera.main);
    }
}

public class MagnetProbe : MonoBehaviour
{
    /// <summary>
    /// Counts the OnMagnet messages this coin has received; each message adds one.
    /// </summary>
    public int calls;

    void OnMagnet()
    {
        calls++;
    }
}
