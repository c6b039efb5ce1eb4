/*
 * Scene tests for monster behaviour: patrol turns, chasing, stomp damage and kill scoring, the
 * dead body's fade and coin drop, head-hit bounces, reset and the debug keys, plus the crow's
 * hide-and-return cycle and the frog's idle clips. Each test builds its level through Level,
 * starts it with Level.Play, then advances the host by frames or seconds before asserting on
 * positions, flags and PlayerStat counters. Counters are read before an action and compared after,
 * so the checks hold whatever values earlier setup left behind.
 */
using UnityEngine;
using Xunit;

public class MonsterTests : SceneTest
{
    [Fact]
    public void APatrolTurnsAtATurnTriggerAndAChaserHeadsForThePlayerInSight()
    {
        Level.Base();
        Monster walker = Level.Monster(new Vector3(10f, 0f, 0f));
        // The turn volume at x 12 lies just ahead of the walker at x 10, so the walker should
        // reach it within 50 frames and head back the other way.
        TurnTrigger(12f);
        Monster chaser = Level.Monster(new Vector3(-8f, 0f, 0f));
        chaser.doChase = true;
        chaser.watchRadius = 4f;
        Level.Play();
        Host.Frames(50);
        Assert.Equal(-1, walker.direction);
        // The walker must have turned before passing about 11.3, and it must still be right of its
        // start.
        Assert.InRange(walker.transform.position.x, 10f, 11.3f);
        // The chaser's watch radius is 4, so it is expected to stay at x -8 while the player is
        // out of that range.
        Assert.Equal(-8f, chaser.transform.position.x, 3);

        // At x -5 the player is 3 units from the chaser, inside its radius of 4, so the chaser
        // should close in by one unit, from -8 to -7, over 25 frames.
        PlayerControl.self.transform.position = new Vector3(-5f, 0f, 0f);
        Host.Frames(25);
        Assert.Equal(-7f, chaser.transform.position.x, 2);
    }

    [Fact]
    public void StepsHurtThenKillAndTheKillIsCounted()
    {
        Level.Base();
        // The second argument of 2 lets the monster take one stomp and survive it.
        Monster monster = Level.Monster(new Vector3(10f, 0f, 0f), 2);
        PlayerControl player = Level.Play();
        int score = Stat.Score, enemies = Stat.Enemy, souls = Stat.Soul, combo = player.comboCount;
        // The first stomp only hurts: the trigger stays on, the player bounces and the score is
        // unchanged.
        monster.trigger.SendMessage("OnStepHit");
        Assert.True(monster.trigger.enabled);
        Assert.True(player.isBounce);
        Assert.Equal(score, Stat.Score);
        monster.OnTurn();
        // After the turn and 5.1 seconds the monster is expected to walk left at 2 units per
        // second.
        Host.Seconds(5.1f);
        Assert.Equal(-2f, monster.rigidbody.velocity.x, 3);

        // The second stomp kills: the trigger goes off, the body turns kinematic, and the score
        // rises by 10 while the enemy, soul and combo counts each rise by one.
        monster.trigger.SendMessage("OnStepHit");
        Assert.False(monster.trigger.enabled);
        Assert.True(monster.rigidbody.isKinematic);
        Assert.Equal(score + 10, Stat.Score);
        Assert.Equal(enemies + 1, Stat.Enemy);
        Assert.Equal(souls + 1, Stat.Soul);
        Assert.Equal(combo + 1, player.comboCount);
        // This kill should play the combo sound at index 2 exactly once.
        Assert.Equal(1, Played(monster.audio, ConfigManager.Instance.GetConfig<PlayerConfig>("Player").comboSounds[2]));

        // A hit on a monster that is already dead must not add score a second time.
        monster.trigger.SendMessage("OnHit");
        Assert.Equal(score + 10, Stat.Score);
    }

    [Fact]
    public void TheDeadBodyHidesDropsOneBigCoinAndGoesAfterItsFade()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(10f, 0f, 0f));
        monster.dropBigCoin = true;
        // A force of 0 keeps the monster in place, so the coin's position can be checked against
        // the spawn point.
        monster.force = 0f;
        Level.Play();
        monster.OnHit();
        // Two seconds after the hit, the monster's own model is hidden, its effect shows, and one
        // big coin sits 2 units above it at (10, 2, 0).
        Host.Seconds(2f);
        Assert.False(monster.monster.activeSelf);
        Assert.True(monster.effect.activeSelf);
        Assert.Equal(1, Count("big coin(Clone)"));
        Assert.Equal(new Vector3(10f, 2f, 0f), GameObject.Find("big coin(Clone)").transform.position);
        // After 8.1 more seconds, 10.1 in all, the object is destroyed, and Unity's overloaded ==
        // then makes it compare equal to null.
        Host.Seconds(8.1f);
        Assert.True(monster == null);
    }

    [Fact]
    public void AHeadHitBouncesTheMonsterAndMissionCompleteHidesIt()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(10f, 0f, 0f));
        Level.Play();
        monster.trigger.SendMessage("OnHeadHit");
        // A head hit sets the monster's vertical velocity to exactly 30, and within 7 seconds it
        // is expected to land back at y 0.
        Assert.Equal(30f, monster.rigidbody.velocity.y);
        Host.Seconds(7f);
        Assert.Equal(0f, monster.transform.position.y, 3);
        // Setting the mission-complete state should hide the monster within one frame.
        GameState.state = eGameState.mission_complete;
        Host.Frames(1);
        Assert.False(monster.gameObject.activeSelf);
    }

    [Fact]
    public void ResetBringsTheMonsterBackAndTheDebugKeysDriveIt()
    {
        Level.Base();
        Monster monster = Level.Monster(new Vector3(10f, 0f, 0f), 2);
        // The debug component needs debug set to true before it reacts to the H, T, D and R keys.
        monster.gameObject.AddComponent<MonsterDebug>().debug = true;
        Animator animator = monster.GetComponentInChildren<Animator>();
        Level.Play();
        // Stomping once hurts the monster with 2 HP, and pressing H then disables its trigger.
        monster.trigger.SendMessage("OnStepHit");
        Host.PressKey(KeyCode.H);
        Host.Frames(1);
        Assert.False(monster.trigger.enabled);
        Host.Seconds(1f);

        monster.transform.position = new Vector3(40f, 5f, 0f);
        // ResetState must move the monster back to its spawn point from anywhere, here (40, 5, 0),
        // and restore its trigger, its model, a hidden effect and cleared hurt flags.
        monster.ResetState();
        Assert.Equal(new Vector3(10f, 0f, 0f), monster.transform.position);
        Assert.True(monster.trigger.enabled);
        Assert.True(monster.monster.activeSelf);
        Assert.False(monster.effect.activeSelf);
        Assert.False(animator.GetBool(Animator.StringToHash("IsHitLeft")));
        Assert.False(animator.GetBool(Animator.StringToHash("IsHurt")));
        Host.Frames(10);
        // Ten frames after the reset it walks right again, past x 10.2.
        Assert.True(monster.transform.position.x > 10.2f);
        monster.trigger.SendMessage("OnStepHit");
        // The stomp after the reset leaves the trigger enabled, so the reset has restored the
        // monster's hit points too.
        Assert.True(monster.trigger.enabled);

        // Each key is followed by one frame so the debug script can read it: T turns the monster,
        // D kills it for 10 points and R puts the animator back in the Walk state.
        Host.PressKey(KeyCode.T);
        Host.Frames(1);
        Assert.Equal(-1, monster.direction);
        int score = Stat.Score;
        Host.PressKey(KeyCode.D);
        Host.Frames(1);
        Assert.Equal(score + 10, Stat.Score);
        Host.PressKey(KeyCode.R);
        Host.Frames(1);
        Assert.Equal(Animator.StringToHash("Base Layer.Walk"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
    }

    [Fact]
    public void TheCrowHidesFromThePlayerAndComesBackAfterItsWait()
    {
        Level.Base();
        GameObject go = Level.Make("crow", new Vector3(10f, 0f, 0f));
        go.AddComponent<AudioSource>();
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in new[] { "idle_fly_in_01", "tap_react_01", "idle_look_01", "idle_ruffle_01" })
        {
            animation.AddClip(clip, 1f);
        }
        Crow crow = go.AddComponent<Crow>();
        crow.body = Level.Make("body", Vector3.zero, go);
        // Two trigger boxes frame the crow: a near zone 4 wide and a far zone 10 wide, each linked
        // back to the crow.
        GameObject near = Level.Make("in", Vector3.zero, go), far = Level.Make("out", Vector3.zero, go);
        Level.Box(near, Vector3.zero, new Vector3(4f, 4f, 4f), true);
        Level.Box(far, Vector3.zero, new Vector3(10f, 4f, 4f), true);
        near.AddComponent<CrowIn>().co = crow;
        far.AddComponent<CrowOut>().co = crow;
        PlayerControl player = Level.Play();
        Host.Frames(10);
        Assert.True(animation.isPlaying);

        // The extra frame before the 150-frame wait gives the near zone one step to register the
        // player before the hide is checked.
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Frames(1);
        Host.Frames(150);
        Assert.False(crow.body.activeSelf);

        player.transform.position = new Vector3(-20f, 0f, 0f);
        Host.Frames(50);
        // A 50-frame absence is too short, so the crow should still be hidden after the player
        // returns.
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Frames(110);
        Assert.False(crow.body.activeSelf);

        player.transform.position = new Vector3(-20f, 0f, 0f);
        // The body reappears only between 149 and 151 frames after the player leaves, and it then
        // plays the fly-in clip.
        Host.Frames(149);
        Assert.False(crow.body.activeSelf);
        Host.Frames(2);
        Assert.True(crow.body.activeSelf);
        Assert.True(animation.IsPlaying("idle_fly_in_01"));
    }

    [Fact]
    public void TheFrogPlaysItsIdleAnimationsOneAfterAnother()
    {
        Level.Base();
        GameObject go = Level.Make("frog", new Vector3(10f, 0f, 0f));
        Animation animation = go.AddComponent<Animation>();
        string[] clips = { "croak_01", "hop_01", "idle_01" };
        foreach (string clip in clips)
        {
            animation.AddClip(clip, 0.5f);
        }
        go.AddComponent<Forg>();
        Level.Play();
        bool[] seen = new bool[3];
        // 1000 frames give the idle cycle time to play each of its three 0.5-second clips at least
        // once; the seen flags record any frame in which a clip was playing.
        for (int i = 0; i < 1000; i++)
        {
            Host.Frame();
            for (int c = 0; c < 3; c++)
            {
                seen[c] |= animation.IsPlaying(clips[c]);
            }
        }
        Assert.Equal(new[] { true, true, true }, seen);
    }
}
