/*
 * Tests UI widgets and helpers without a server, stepping engine time directly. The fades and
 * moves are checked against elapsed time and their end events, the button animator against pointer
 * events, and the briefing slides for wrap-around. The property listeners, the pointer wrapper and
 * BuyVehicleDlg's pick gating are also covered. Make creates a named GameObject with one
 * component.
 */
using LevelObjects;
using MMO.Common;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Utils.UiAnim;
using Xunit;

namespace Tests
{
    /// <summary>
    /// UI widgets and the UI branches that need no server, run through the engine stand-in.
    /// </summary>
    public class UiTests
    {
        public UiTests()
        {
            // xUnit creates a new instance for each test, so every test starts from a reset
            // engine.
            EngineHost.Reset();
        }

        static T Make<T>(string strName) where T : Component
        {
            return new GameObject(strName).AddComponent<T>();
        }

        [Fact]
        public void AnimFade_FadesOverItsTimeAndCallsEnd()
        {
            var fade = Make<AnimFade>("fade");
            int iEnds = 0;
            fade.m_onEnd = new UnityEvent();
            fade.m_onEnd.AddListener(() => iEnds++);
            var group = fade.GetComponent<CanvasGroup>();

            fade.Play();
            // Play starts from alpha 0. Halfway through one second it is 0.5, and the end event
            // fires only once the fade is complete.
            Assert.Equal(0f, group.alpha);
            EngineHost.Step(0.5f);
            Assert.Equal(0.5f, group.alpha, 3);
            Assert.Equal(0, iEnds);
            EngineHost.Step(0.6f);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(1, iEnds);

            // Reversed with ping-pong: fades out, then in again, the end event after each half.
            fade.m_reverse = true;
            fade.m_pinpong = true;
            fade.Play();
            EngineHost.Step(1.1f);
            Assert.Equal(0f, group.alpha);
            EngineHost.Step(1.1f);
            Assert.Equal(1f, group.alpha);
            // Three end events: one from the first play and one for each half of the ping-pong.
            Assert.Equal(3, iEnds);
        }

        [Fact]
        public void AnimPos_MovesToTargetAndCallsEnd()
        {
            var target = Make<RectTransform>("target");
            target.position = new Vector3(10, 0, 0);
            var anim = Make<AnimPos>("pos");
            bool bEnded = false;
            anim.m_target = target;
            anim.m_onEnd = new UnityEvent();
            anim.m_onEnd.AddListener(() => bEnded = true);

            anim.Play();
            EngineHost.Step(0.5f);
            // Halfway through, the object has moved halfway to the target: 5 of 10.
            Assert.Equal(5f, anim.transform.position.x, 3);
            EngineHost.Step(0.6f);
            Assert.Equal(10f, anim.transform.position.x, 3);
            Assert.True(bEnded);

            // Disabled half way back: it jumps to the end of the current direction, the start.
            anim.m_reverse = true;
            anim.Play();
            EngineHost.Step(0.5f);
            anim.gameObject.SetActive(false);
            Assert.Equal(0f, anim.transform.position.x, 3);
        }

        [Fact]
        public void ButtonContentAnimator_SinksContentWhilePressed()
        {
            // The Factory with the click clip is created first, so the button finds the clip when
            // it is added.
            var factory = Make<Factory>("factory");
            factory.m_audioButton = AudioClip.Create("click", 100, 1, 100, false);
            var anim = Make<ButtonContentAnimator>("btn");
            anim.transition = Selectable.Transition.SpriteSwap;
            var content = Make<RectTransform>("content");
            content.SetParent(anim.transform, false);
            Assert.Same(factory.m_audioButton, anim.GetComponent<AudioSource>().clip);

            var ev = new PointerEventData();
            anim.OnPointerDown(ev);
            // While pressed, the content sinks 9 units. Leaving restores it, entering while still
            // pressed sinks it again, and releasing restores it.
            Assert.Equal(-9f, content.localPosition.y);
            anim.OnPointerExit(ev);
            Assert.Equal(0f, content.localPosition.y);
            anim.OnPointerEnter(ev);
            Assert.Equal(-9f, content.localPosition.y);
            anim.OnPointerUp(ev);
            Assert.Equal(0f, content.localPosition.y);
        }

        [Fact]
        public void BrifingScreen_WrapsBothWays()
        {
            var screen = Make<BrifingScreen>("brifing");
            screen.m_arSlides = new Transform[] { new GameObject("s0").transform, new GameObject("s1").transform, new GameObject("s2").transform };

            screen.OnPressPrev();
            // Prev from the first slide wraps to the last, and next from there wraps back to the
            // first.
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(screen.m_arSlides, s => s.gameObject.activeSelf));
            screen.OnPressNext();
            Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(screen.m_arSlides, s => s.gameObject.activeSelf));
        }

        [Fact]
        public void PropValue_CallsListenersOnEverySet()
        {
            var prop = new PropValue<int>();
            prop.Value = 4;
            var seen = new System.Collections.Generic.List<int>();
            prop.AddListener(v => seen.Add(v), true);
            prop.Value = 4;
            prop.Value = 5;
            // Passing true calls the listener at once with the current 4. Setting the same 4 again
            // still notifies, so every set counts.
            Assert.Equal(new[] { 4, 4, 5 }, seen);
        }

        [Fact]
        public void WPtr_GivesTheTargetAndCastsIt()
        {
            var target = new System.ArgumentException("x");
            var ptr = new WPtr<System.Exception>(target);
            Assert.Same(target, ptr.Obj);
            Assert.Same(target, ptr.Cast<System.ArgumentException>().Obj);
        }

        [Fact]
        public void BuyVehicleDlg_IgnoresPicksUntilGrantedAndMixed()
        {
            // An RcClient exists but is not connected, so no buy answer ever arrives.
            Make<Reseption.RcClient>("rc");
            var go = new GameObject("dlg");
            // Kept inactive while its fields are assigned, so the dialog has them when it enables.
            go.SetActive(false);
            var dlg = go.AddComponent<BuyVehicleDlg>();
            dlg.m_buyBtn = Make<Button>("buy");
            dlg.m_playBtn = new GameObject("play").transform;
            dlg.m_boxAnimator = Make<Animator>("box");
            dlg.m_thimble = new Transform[] { new GameObject("t1").transform, new GameObject("t2").transform };
            go.SetActive(true);

            // Not connected: no answer comes, so mixing never ends and a pick is ignored.
            dlg.OnStartBuy();
            EngineHost.Step(2.5f);
            EngineHost.Step(0.1f);
            dlg.OnSelect(1);
            Assert.Equal(0, dlg.m_boxAnimator.GetInteger("select"));

            // A refusal puts the dialog back to its start.
            var refused = new MMO.Client.Unity.Operations.TryBuyVehicle.Handler() { Response = new MMO.Common.Operations.TryBuyVehicle.Response() };
            // NOT_ENOUGH_MONEY puts the buy button back.
            dlg.OpBuyVehicleResult(refused, EOpRet.NOT_ENOUGH_MONEY);
            Assert.True(dlg.m_buyBtn.gameObject.activeSelf);

            // Granted: a pick before the two seconds of mixing are over is still ignored.
            dlg.OnStartBuy();
            var granted = new MMO.Client.Unity.Operations.TryBuyVehicle.Handler() { Response = new MMO.Common.Operations.TryBuyVehicle.Response() { m_bSuccess = true, m_vehicleId = 2 } };
            dlg.OpBuyVehicleResult(granted, EOpRet.SUCCESS);
            EngineHost.Step(1f);
            dlg.OnSelect(1);
            Assert.Equal(0, dlg.m_boxAnimator.GetInteger("select"));
            // After 1 + 1.1 seconds the two seconds of mixing are over. The two short steps let
            // the dialog see that, so the pick of thimble 2 sets "select" to 2.
            EngineHost.Step(1.1f);
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            dlg.OnSelect(2);
            Assert.Equal(2, dlg.m_boxAnimator.GetInteger("select"));
        }
    }
}
