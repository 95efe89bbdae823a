/*
 * Exercises scene components by building them inactive, setting their fields, activating them and
 * then advancing time with fixed engine steps while reading back particles, audio sources, render
 * settings and transforms. The menu tests instead boot the example host from a fresh state, call
 * screen handlers by name and run whole frames until scene or group state settles. State that
 * outlives a test, such as the ambient ground colour and the local storage slots and colour, is
 * saved first and restored in finally blocks. The group tests feed server events either straight
 * to a Group or through the host's reception side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Weapon;
using Example;
using LevelObjects;
using MMO.Client.Unity.Reseption;
using MMO.Common.NetData;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Utils.Particles;
using Utils.UiAnim;
using Xunit;

/// <summary>
/// Effects and small widgets through the engine stand-in; the main menu's jobs and the group rules
/// on the menu screen through the example host.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// A component on a new object that wakes once the caller has set its fields and activates it.
    /// </summary>
    static T Make<T>(out GameObject go) where T : Component
    {
        go = new GameObject(typeof(T).Name);
        // Deactivating before AddComponent holds back the component's wake-up, so it reads the
        // fields the caller sets rather than their defaults.
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static void Run(float fSeconds, float fDt = 0.05f)
    {
        // The 0.001 margin absorbs float drift in f, so Run(0.9f, 0.1f) takes nine steps and not a
        // stray tenth.
        for (float f = 0; f < fSeconds - 0.001f; f += fDt)
        {
            EngineHost.Step(fDt);
        }
    }

    static AudioClip Clip(string strName, float fLength)
    {
        // At 1000 samples per second the sample count equals milliseconds, so a length of 0.5
        // gives a half-second clip.
        return AudioClip.Create(strName, (int)(fLength * 1000), 1, 1000, false);
    }

    static ParticleSystem.Particle[] Particles(ParticleSystem ps)
    {
        var ar = new ParticleSystem.Particle[8];
        // GetParticles returns how many it copied, and Take trims the eight-slot buffer to that.
        // No test here sets more than three particles.
        return ar.Take(ps.GetParticles(ar)).ToArray();
    }

    static void SetParticles(ParticleSystem ps, params Vector3[] arVelocity)
    {
        // The fixed rotation shows whether a particle was turned, and the long lifetime keeps
        // every particle alive until the test itself lowers the count.
        ps.SetParticles(arVelocity.Select(v => new ParticleSystem.Particle { velocity = v, rotation3D = new Vector3(1, 2, 3), remainingLifetime = 100 }).ToArray(), arVelocity.Length);
    }

    [Fact]
    public void ParticlesFaceTheirVelocityAndDeathsPlayTheNextSound()
    {
        EngineHost.Reset();
        GameObject go;
        var align = Make<AlignToDir>(out go);
        var ps = align.GetComponent<ParticleSystem>();
        // Stopped, the system emits nothing of its own, so only the particles SetParticles writes
        // are present.
        ps.Stop(false);
        align.m_particlesSystem = ps;
        align.m_addYrotation = 10;
        go.SetActive(true);
        // A slow particle keeps its rotation.
        SetParticles(ps, new Vector3(2, 0, 0), Vector3.zero);
        EngineHost.Step(0.05f);
        // A +x velocity faces 90 degrees, and adding m_addYrotation of 10 gives the expected 100.
        Assert.Equal(100f, Particles(ps)[0].rotation3D.y, 2);
        Assert.Equal(new Vector3(1, 2, 3), Particles(ps)[1].rotation3D);
        // A constant velocity over lifetime turns every particle one way.
        var vel = ps.velocityOverLifetime;
        vel.enabled = true;
        // Every particle now heads along -z, 180 degrees, plus 10 makes 190, and the zero-velocity
        // particle turns too.
        vel.z = -1;
        EngineHost.Step(0.05f);
        Assert.All(Particles(ps), p => Assert.Equal(190f, p.rotation3D.y, 2));

        var sound = Make<PlaySoundOnParticleDeath>(out go);
        go.AddComponent<AudioSource>();
        AudioSource[] arAudio = go.GetComponents<AudioSource>();
        // The count of two shows the object already carried one AudioSource before this one was
        // added.
        Assert.Equal(2, arAudio.Length);
        arAudio[0].clip = Clip("a", 0.01f);
        arAudio[1].clip = Clip("b", 0.01f);
        ps = sound.m_particles = go.GetComponent<ParticleSystem>();
        ps.Stop(false);
        go.SetActive(true);
        var played = new List<string>();
        // The drops 3→2, 2→1 and 1→0 are the only deaths, three in all. The 0.01 s clips end
        // within a 0.05 s step, so isPlaying shows only that frame's sound, and the expected order
        // alternates a, b, a.
        foreach (int iCount in new[] { 3, 3, 2, 2, 1, 0 })
        {
            SetParticles(ps, Enumerable.Repeat(Vector3.zero, iCount).ToArray());
            EngineHost.Step(0.05f);
            played.AddRange(arAudio.Where(a => a.isPlaying).Select(a => a.clip.name));
        }
        Assert.Equal(new[] { "a", "b", "a" }, played);
    }

    [Fact]
    public void SoundLooperPlaysRandomClipEachLoopUntilStopped()
    {
        EngineHost.Reset();
        GameObject go;
        var looper = Make<SoundLooper>(out go);
        var source = go.AddComponent<AudioSource>();
        looper.m_loopTime = 1;
        looper.m_randomClips = new[] { Clip("a", 0.5f), Clip("b", 0.5f) };
        go.SetActive(true);
        // Half of the one-second loop has passed and no clip has started yet.
        EngineHost.Step(0.5f);
        Assert.False(source.isPlaying);
        var seen = new HashSet<string>();
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Step(1.01f);
            Assert.True(source.isPlaying);
            seen.Add(source.clip.name);
        }
        // Twenty random picks from two clips are expected to include both.
        Assert.Equal(2, seen.Count);
        looper.Stop();
        // The half-second clips end within each 1.01 s step, so silence after two steps means no
        // new loop began.
        EngineHost.Step(1.01f);
        EngineHost.Step(1.01f);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void LightingAreaFadesGroundColourWhileTheCameraLooksIntoIt()
    {
        EngineHost.Reset();
        Color start = RenderSettings.ambientGroundColor;
        try
        {
            // The MainCamera tag lets the area find this camera as the main one, looking in from
            // (0, 10, -25).
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 10, -25);
            GameObject go;
            var area = Make<LightingArea>(out go);
            area.m_fRadius = 10;
            area.m_color = Color.red;
            area.m_fChangeTime = 1;
            go.SetActive(true);
            Run(1.6f);
            Assert.InRange(RenderSettings.ambientGroundColor.r, 0.2f, 0.8f);
            Run(1f);
            Assert.Equal(Color.red, RenderSettings.ambientGroundColor);
            // The look point leaves the radius: the colour fades back.
            cam.transform.position = new Vector3(30, 10, -25);
            Run(2.5f);
            Assert.Equal(start.r, RenderSettings.ambientGroundColor.r, 4);
        }
        finally
        {
            // RenderSettings is global, so the colour is put back even when an assert fails.
            RenderSettings.ambientGroundColor = start;
        }
    }

    [Fact]
    public void BlinkSweepsAfterItsDelayDragWritesDeltaAndDestroyWaits()
    {
        EngineHost.Reset();
        GameObject go;
        var blink = Make<AnimBlink>(out go);
        blink.m_blink = new GameObject("highlight").transform;
        blink.m_blink.position = new Vector3(5, 0, 0);
        blink.m_delay = 1;
        blink.m_speed = 100;
        blink.m_dist = 50;
        blink.m_playOnStart = true;
        go.SetActive(true);
        Run(0.9f, 0.1f);
        // Still inside the one-second delay, the highlight stays at its start.
        Assert.Equal(5f, blink.m_blink.position.x);
        Run(0.4f, 0.1f);
        // By 1.3 s the sweep is under way, so the highlight has moved somewhere between 10 and 50.
        Assert.InRange(blink.m_blink.position.x, 10f, 50f);
        Run(0.6f, 0.1f);
        Assert.Equal(5f, blink.m_blink.position.x);
        // Disabled mid-sweep it snaps back.
        Run(1.3f, 0.1f);
        Assert.NotEqual(5f, blink.m_blink.position.x);
        go.SetActive(false);
        Assert.Equal(5f, blink.m_blink.position.x);

        var touch = Make<TouchCameraController>(out go);
        touch.m_sens = 2;
        go.SetActive(true);
        touch.OnDrag(new PointerEventData() { delta = new Vector2(3, -1) });
        // The drag delta is scaled by m_sens: (3, -1) × 2 = (6, -2), read from the static Delta.
        Assert.Equal(new Vector2(6, -2), TouchCameraController.Delta);
        touch.OnEndDrag(new PointerEventData());
        Assert.Equal(Vector2.zero, TouchCameraController.Delta);

        EntryPoint.AppEntry.DestroyGameObject(go, 1);
        EngineHost.Step(0.9f);
        // Unity's overloaded == reports a destroyed object as null, so the test compares with null
        // instead of using Assert.NotNull. At 0.9 s the one-second delay has not run out.
        Assert.True(go != null);
        EngineHost.Step(0.2f);
        Assert.True(go == null);
    }

    // ---------- the main menu through the host ----------

    static bool StartFresh()
    {
        // Callers assert the result, so a failed boot stops the test early.
        return Host.Start(StartTests.Fresh());
    }

    static Rc Rc { get { return Reseption.RcClient.Instance.Rc; } }

    static bool Active(Component c)
    {
        // activeSelf reads the page's own flag, whatever its parents' state.
        return c.gameObject.activeSelf;
    }

    [Fact]
    public void MainMenuPagesRateUsAndLostConnectionBringBackVipPreview()
    {
        Assert.True(StartFresh());
        Host.Run(5);
        // The first menu visit stores a count of 1.
        Assert.Equal(1, PlayerPrefs.GetInt("rateus", 0));
        var screen = Host.Get<SelectCharacterScreen>();
        Assert.Equal(LocalStorage.DEF_PRIMARY, screen.ColorizeMaterial.GetColor("_FirstColor"));
        Host.Press("OnOpenGarage");
        Assert.True(Active(screen.m_garagePage) && !Active(screen.m_mainPage));
        Host.Press("OnOpenCastomize");
        Assert.True(Active(screen.m_castomizePage) && !Active(screen.m_garagePage));
        Host.Press("OnPressBack");
        Assert.True(Active(screen.m_mainPage) && !Active(screen.m_castomizePage));
        Host.Press("OnOpenChangeNameDlg");
        Assert.True(Active(screen.m_changeNameDlg));
        Host.Press("OnPressShowSocialBtn");
        Assert.True(Active(screen.m_social));
        Host.Press("OnPressShowSocialBtn");
        Assert.False(Active(screen.m_social));
        Host.Press("OnShowOptionsDlg");
        // The options dialog is instantiated under the screen with Unity's "(Clone)" suffix.
        Assert.NotNull(screen.transform.Find(screen.m_optionsDlgPref.name + "(Clone)"));

        // The eighth visit asks for a rating and restarts the count.
        for (int i = 2; i <= 8; i++)
        {
            Assert.False(Active(Host.Get<SelectCharacterScreen>().m_rateUsDlg));
            Host.Load("SelectCharacter");
            Host.Run(5);
            // Visits two to seven store their number, and the eighth stores -99 and shows the
            // dialog.
            Assert.Equal(i == 8 ? -99 : i, PlayerPrefs.GetInt("rateus", 0));
        }
        Assert.True(Active(Host.Get<SelectCharacterScreen>().m_rateUsDlg));

        // A VIP with own colours and a weapon kept for a slot; the lost connection logs in again.
        LocalStorage storage = LocalStorage.Instance;
        int iSlot = (int)ESlotType.BOTTOM_LEFT;
        int iOldWeapon = storage.m_mechSlots[iSlot];
        Color oldColor = storage.m_primaryColor;
        try
        {
            storage.m_mechSlots[iSlot] = 2;
            storage.m_primaryColor = Color.red;
            // A VIP end a day ahead makes the account a VIP when it logs in again.
            Host.Reception.FindAccount(Rc.AccountId).m_vipEnd = DateTime.UtcNow.AddDays(1);
            Reseption.RcClient.Instance.Disconnect();
            Host.Run(2);
            Assert.Equal("Start", Host.Scene);
            // After a disconnect the client drops back to the Start scene, then gets up to 100
            // frames to reach the main menu.
            Assert.True(Host.RunUntil(() => Host.InMainMenu, 100));
            Host.Run(2);
            screen = Host.Get<SelectCharacterScreen>();
            Assert.Equal(Color.red, screen.ColorizeMaterial.GetColor("_FirstColor"));
            WeaponSlot slot = screen.m_tankPivot.GetComponentInChildren<TankView>().m_weaponSlots.First(s => s.Type == ESlotType.BOTTOM_LEFT);
            // The VIP keeps its red primary colour and weapon 2's view in the bottom-left slot.
            Assert.Equal(Factory.Instance.m_weapons[2].m_viewPref.name + "(Clone)", slot.GetComponentInChildren<WeaponView>().name);
        }
        finally
        {
            // LocalStorage.Instance is shared, so the slot and colour are restored.
            storage.m_mechSlots[iSlot] = iOldWeapon;
            storage.m_primaryColor = oldColor;
        }
    }

    [Fact]
    public void GroupJoinFillsTheFirstFreeSlotAndExitLeavesAGap()
    {
        // The leader takes index 0, b takes 1 and c takes 2.
        Group group = new Group(1, "a");
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 2, m_name = "b" });
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 3, m_name = "c" });
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Exit, m_accId = 2 });
        // Exit leaves a null at index 1 and does not shift c down.
        Assert.Null(group.Members[1]);
        group.ProcessRcEvent(new Rc2Cl_ChangeGroupState() { m_state = (int)EGroupStateCommand.Join, m_accId = 4, m_name = "d" });
        // The new member fills the first free slot, the gap at 1.
        Assert.Equal(4, group.Members[1].accountId);
    }

    [Fact]
    public void GroupReadyToggleLeaderStartAndLoadingOnTheMenu()
    {
        Assert.True(StartFresh());
        // The returned id is expected at index 1, with the local account at 0.
        int iMember = Host.Reception.AddGroupMember(Rc.AccountId);
        Host.Run(2);
        Group.MemberInfo[] arMembers = Rc.Group.Members;
        Assert.Equal(iMember, arMembers[1].accountId);
        Host.Press("OnPressStartReady");
        Host.Run(2);
        Assert.True(arMembers[0].ready);
        // Re-entering the menu clears the ready flag.
        Host.Load("SelectCharacter");
        Host.Run(3);
        Assert.False(arMembers[0].ready);
        Host.Press("OnPressStartReady");
        Host.Run(2);
        // A second press toggles the flag back off.
        Host.Press("OnPressStartReady");
        Host.Run(2);
        Assert.False(arMembers[0].ready);

        // Nobody ready: the leader's Start does nothing; a ready member lets only the leader start.
        Host.Press("OnPressStartBtn");
        Host.Run(3);
        Assert.Equal("SelectCharacter", Host.Scene);
        Host.Reception.SetMemberReady(iMember, true);
        Host.Run(2);
        Assert.True(arMembers[1].ready);
        Group.MemberInfo me = arMembers[0];
        // With the entries swapped, the local account is no longer first and its Start leaves the
        // scene unchanged.
        arMembers[0] = arMembers[1];
        arMembers[1] = me;
        Host.Press("OnPressStartBtn");
        Host.Run(3);
        Assert.Equal("SelectCharacter", Host.Scene);
        // With the original order back and a ready member present, Start loads the Lobby.
        arMembers[1] = arMembers[0];
        arMembers[0] = me;
        Host.Press("OnPressStartBtn");
        Host.Run(2);
        Assert.Equal("Lobby", Host.Scene);
    }
}
