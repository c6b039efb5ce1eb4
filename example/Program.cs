/*
 * Drives one scripted run with no input. Main builds the level through Level and loads it. It then
 * alternates between setting PlayerControl fields or calling its action methods and advancing
 * frames through Host, printing the state after each step. Each step starts where the previous one
 * left the player, so reordering steps changes what the waits and RunTo calls reach.
 */
using System;
using UnityEngine;

/// <summary>
/// The start: does the host's part. It builds a level, loads it, plays the entrance's end and then
/// drives the player through the calls a player's controls make, printing what the game computes.
/// </summary>
public static class Program
{
    /// <summary>
    /// Taken from PlayerControl.self once the scene loads; Print and RunTo read it.
    /// </summary>
    static PlayerControl player;

    static void Print(string step)
    {
        PlayerStat stat = TmpRecordMgr.Instance.playerStat;
        Console.WriteLine("{0,-40} state {1,-16} HP {2}  position {3}  score {4}  enemies {5}  nuts {6}",
            step, GameState.state, player.HP, player.transform.position, stat.Score, stat.Enemy, stat.NutCount);
    }

    static void RunTo(float x)
    {
        // Sign gives +1 or -1 toward x. The loop stops within 0.25 units of x or after 3000
        // frames, whichever comes first, and then the player is halted.
        player.speed = Mathf.Sign(x - player.transform.position.x);
        for (int i = 0; i < 3000 && Mathf.Abs(x - player.transform.position.x) > 0.25f; i++)
        {
            Host.Frame();
        }
        player.speed = 0f;
    }

    public static void Main()
    {
        // Saved before Base so that role 1 starts at level 2; GetRoleLevel would otherwise give 1.
        GameRecordUtil.SetInt("RoleLevel1", 2);
        Level.Base(1);
        Monster walker = Level.Monster(new Vector3(14f, 0f, 0f));
        walker.direction = -1;
        Monster sleeper = Level.Monster(new Vector3(30f, 0f, 0f), 2);
        // A monster with force 0 and 2 HP, held by the respawn point at x 22 so that a respawn
        // resets it.
        sleeper.force = 0f;
        Level.Respawn(new Vector3(22f, 0f, 0f), sleeper);
        Boss01 boss = Level.Boss<Boss01>(new Vector3(80f, 0f, 0f));
        boss.doAttack = true;
        boss.direction = -1;

        Host.LoadScene();
        player = PlayerControl.self;
        Print("level loaded");
        Host.Frames(1);
        player.OnInitOver();
        Print("entrance over, panel " + (Level.gameRunning.activeSelf ? "game_running" : "none"));

        RunTo(6f);
        Print("ran right, camera x " + Camera.main.transform.position.x.ToString("F1"));

        player.wantedJumpTime = 1f;
        Host.Frames(10);
        Print("jumped");
        player.wantedJumpTime = 1f;
        Host.Frames(10);
        Print("double jumped");
        Host.Frames(80);
        Print("landed");

        // Waits until the walker is no more than 2.5 units ahead.
        while (walker.transform.position.x - player.transform.position.x > 2.5f)
        {
            Host.Frame();
        }
        player.ApplyAttack();
        Host.Frames(60);
        Print("attacked the walking monster");

        RunTo(22f);
        Host.Frames(100);
        Print("passed the respawn point");

        RunTo(27.5f);
        player.wantedJumpTime = 1f;
        player.speed = 1f;
        Host.Frames(18);
        player.speed = 0f;
        Host.Frames(120);
        Print("stomped the sleeping monster twice");

        TmpRecordMgr.Instance.playerStat.NutCount = 1;
        player.ApplyThrow();
        player.HandleThrow();
        Host.Frames(5);
        Print("threw a nut");
        player.ApplyThrow();
        Print("no nuts: pay panel " + (Level.payPanel.activeSelf ? "shown" : "hidden") + ", time scale " + Time.timeScale);
        // Restores the panel and the time scale reported above so that later frames run at normal
        // speed.
        Level.payPanel.SetActive(false);
        Time.timeScale = 1f;

        player.OnHurt();
        Print("hurt");
        Host.Frames(150);
        player.Resurrect();
        Host.Frames(1);
        player.OnInitOver();
        Print("respawned");

        RunTo(70f);
        Print("reached the boss, boss HP " + BossPanel.self.hpLabel.text);
        // At most three rounds, one per boss HP, ending early once the state leaves running.
        for (int hit = 0; hit < 3 && GameState.state == eGameState.running; hit++)
        {
            RunTo(boss.transform.position.x - 12f);
            while (boss.transform.position.x - player.transform.position.x > 3f)
            {
                Host.Frame();
            }
            player.ApplyAttack();
            player.speed = 1f;
            Host.Frames(20);
            player.speed = 0f;
            Print("attacked the boss, boss HP " + BossPanel.self.hpLabel.text);
        }
        Host.Frames(300);
        Print("won, win camera " + (Level.winPosition.activeSelf ? "on" : "off") + ", main camera " + (Camera.main == null ? "off" : "on"));
    }
}
