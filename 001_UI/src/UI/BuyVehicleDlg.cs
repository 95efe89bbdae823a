/*
 * Runs a vehicle draw presented as a thimble game. Pressing buy sends a purchase request and
 * starts the box's mix animation. The mix coroutine waits at least two seconds, then polls each
 * frame until the server result marks success, and only then lets the player pick a thimble.
 * Picking spawns an effect at that thimble and, shortly after, the drawn vehicle's view under the
 * matching pivot, which Update keeps turning. OnEnable resets everything, and a refused purchase
 * reuses it to return to the start.
 */
using Common;
using LevelObjects;
using MMO.Common;
using MMO.Common.Operations.TryBuyVehicle;
using MMO.Common.PacketInfo;
using MMO.Client.Unity;
using MMO.Common.NetData;
using MMO.Client.Basic;
using MMO.Client.Unity.Operations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Assertions;

namespace UI
{
    public class BuyVehicleDlg : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Button m_buyBtn;
        public Transform m_playBtn;
        public Animator m_boxAnimator;
        public Transform[] m_pivots;
        public Transform[] m_thimble;
        public Transform m_selectionEffect;

        /// <summary>
        /// The states move START → MIXED (buy pressed) → MIXED_SUCCESS (server granted) →
        /// WAIT_SELECT (mix animation done) → SELECTED (thimble picked). OnSelect acts only in
        /// WAIT_SELECT.
        /// </summary>
        EState m_state = EState.START;

        TankView m_view;
        int m_vehicleId;

        Transform m_effect;

        public enum EState
        {
            START,
            MIXED,
            MIXED_SUCCESS,
            WAIT_SELECT,
            SELECTED,
        }

        public void OnStartBuy()
        {
            m_buyBtn.gameObject.SetActive(false);
            m_playBtn.gameObject.SetActive(false);
            m_state = EState.MIXED;

            // The request goes out before the mix animation starts. Its answer may arrive before
            // or after the two-second minimum, and MixAnimation handles either order through
            // m_state.
            Reseption.RcClient.Instance.Rc.TryBuyVehicle(-1, string.Empty, string.Empty, string.Empty, OpBuyVehicleResult);
            m_boxAnimator.SetTrigger("mix");
             StartCoroutine(MixAnimation());
        }

        public void OnSelect(int iId)
        {
            // Presses made before the draw result is in, or after a pick was already made, are
            // ignored, so each draw allows one pick.
            if (m_state != EState.WAIT_SELECT)
            {
                return;
            }

            m_state = EState.SELECTED;
            m_boxAnimator.SetInteger("select", iId);
            StartCoroutine(AnimateSelection(iId));
        }

        IEnumerator AnimateSelection(int iId)
        {
            // iId is 1-based: selection 1 uses m_thimble[0] and m_pivots[0]. The animator's
            // "select" value 0 is the unselected value that OnEnable sets.
            Transform thimble = m_thimble[iId - 1];
            if (null != m_selectionEffect)
            {
                m_effect = Instantiate(m_selectionEffect, thimble.position, thimble.rotation);
                m_effect.localScale = new Vector3(6, 6, 6);
                m_effect.parent = this.transform;
                // The effect is scheduled for destruction with a delay argument of 40. OnEnable
                // destroys it at once if the dialog is reset first.
                EntryPoint.AppEntry.DestroyGameObject(m_effect.gameObject, 40);
            }

            yield return new WaitForSeconds(0.1f);

            Transform parent = m_pivots[iId - 1]; 
            // m_vehicleId is set by OpBuyVehicleResult before WAIT_SELECT can be reached, so the
            // drawn vehicle appears whichever thimble was picked.
            m_view = Factory.Instance.InstanceTankView(m_vehicleId, parent);
            m_view.transform.localScale = Vector3.one;
            m_view.EnableParticles(false);

            yield return new WaitForSeconds(1f);
            m_playBtn.gameObject.SetActive(true);
        }

        IEnumerator MixAnimation()
        {
            yield return new WaitForSeconds(2.0f);

            // Polls once per frame. A refused purchase stops this coroutine through
            // StopAllCoroutines, so the loop does not wait on a result that never comes.
            while (true)
            {
                yield return null;
                if (m_state == EState.MIXED_SUCCESS)
                {
                    m_boxAnimator.SetTrigger("idle");
                    yield return null;

                    // The state moves on only one frame after the idle trigger, so OnSelect cannot
                    // act in the same frame the box returns to idle.
                    m_state = EState.WAIT_SELECT;
                    break;
                }
            }
        }

        /// <summary>
        /// A granted purchase names the drawn vehicle and lets the mixing end; a refused one (too
        /// little money, nothing left to draw) puts the dialog back to its opening state.
        /// </summary>
        public void OpBuyVehicleResult(IOperationHandler handler, EOpRet retCode)
        {
            TryBuyVehicle.Handler op = handler as TryBuyVehicle.Handler;
            if (retCode == EOpRet.SUCCESS && op.Response.m_bSuccess)
            {
                m_vehicleId = op.Response.m_vehicleId;
                m_state = EState.MIXED_SUCCESS;
            }
            else
            {
                // Ends MixAnimation and any selection coroutine before the reset, so neither can
                // move the state or spawn a view afterwards.
                StopAllCoroutines();
                OnEnable();
            }
        }


        void OnEnable()
        {
            m_state = EState.START;
            m_boxAnimator.ResetTrigger("idle");
            m_boxAnimator.ResetTrigger("mix");

            m_boxAnimator.SetTrigger("idle");
            m_boxAnimator.SetInteger("select", 0);

            m_playBtn.gameObject.SetActive(false);
            m_buyBtn.gameObject.SetActive(true);

            // The effect and the vehicle view are destroyed so that the next draw starts from
            // empty pivots.
            if (null != m_effect)
            {
                EntryPoint.AppEntry.DestroyGameObject(m_effect.gameObject, 0);
            }
            m_effect = null;

            if (null != m_view)
            {
                EntryPoint.AppEntry.DestroyGameObject(m_view.gameObject, 0);
            }
            m_view = null;
        }


        void Update()
        {
            if (null != m_view)
            {
                // Turns the shown vehicle 40 degrees per second about its local Y axis; at 60
                // frames per second, each frame adds about 0.67 degrees.
                m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0, 40.0f * Time.deltaTime, 0);
            }
        }
    }
}
