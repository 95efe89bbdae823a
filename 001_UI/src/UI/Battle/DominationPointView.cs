/*
 * Shows one domination point as a HUD marker. Assigning DominationPoint subscribes to the point's
 * progress and team events and applies their current values. The progress fill is coloured
 * friendly, enemy or neutral relative to the local avatar's team. Outside UiMode, LateUpdate
 * projects the point onto the screen, clamps the marker into the central viewport band and turns
 * an arrow toward the point when it lies outside that band.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Core;

namespace UI.Battle
{
    public class DominationPointView : MonoBehaviour
    {
        public Color m_friendColor;
        public Color m_enamyColor;
        public Color m_neutralColor;

        public Transform m_arrow;
        public TextMeshProUGUI m_pointName;

        public Image m_bg;
        public Image m_progress;
        public float m_rad;

        public bool UiMode { get; set; }

        MMO.Server.World.Objects.DominationPoint m_domPoint;
        public MMO.Server.World.Objects.DominationPoint DominationPoint
        {
            get
            {
                return m_domPoint;
            }
            set
            {
                // This setter must run before Start's connect callback and LateUpdate, both of
                // which dereference m_domPoint. It applies the current progress and team
                // immediately, so the view is correct without waiting for an event.
                m_domPoint = value;
                m_domPoint.onChangeCaptureProgress += OnChangeProgress;
                m_domPoint.onChangeTeam += OnChangeTeam;
                OnChangeProgress(m_domPoint.captureProgress);
                OnChangeTeam(m_domPoint.teamId);

                m_pointName.text = m_domPoint.m_name;

            }
        }

        void Start()
        {
            if (UiMode)
                m_arrow.gameObject.SetActive(false);

            // Colouring waits until the local player has connected, because it compares the
            // avatar's team with the point's owner, where team 0 means neutral.
            Game.Instance.WaitPlayerConnected((obj) =>
            {
                if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.teamId)
                    m_progress.color = m_friendColor;
                else 
                if (m_domPoint.teamId == 0)
                    m_progress.color = m_neutralColor;
                else
                    m_progress.color = m_enamyColor;

            });

        }


        void OnChangeProgress(float progress)
        {
            // While the point is neutral, the colour follows the team that is capturing it. Once
            // the point is owned, the owning team decides.
            if (m_domPoint.teamId == 0)
            {
                if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.captureTeam)
                    m_progress.color = m_friendColor;
                else
                    m_progress.color = m_enamyColor;
            }
            else 
            if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.teamId)
                m_progress.color = m_friendColor;
            else
                m_progress.color = m_enamyColor;

            // progress is written straight to fillAmount, which takes a value from 0 to 1.
            m_progress.fillAmount = progress;
        }

        void OnChangeTeam(int team)
        {
            if (team == 0)
            {
                m_bg.color = m_neutralColor;
            }
            else
            {
                // An owned point shows a full bar until the next progress event overwrites the
                // fill.
                m_progress.fillAmount = 1;
            }
        }



        void LateUpdate()
        {
            if( UiMode)
                return;

            var cam = Camera.main;
            if (cam != null)
            {
                // Keeps the marker between 30% and 70% of the viewport on both axes.
                float minScreenPos = 0.3f;
                var viewPos = cam.transform.InverseTransformPoint (DominationPoint.transform.position);
                // Forcing camera-space depth to at least 1 makes points behind the camera project
                // on the side where they lie, instead of mirrored.
                viewPos.z = Mathf.Max (viewPos.z, 1f);
                var viewportPos = cam.WorldToViewportPoint(cam.transform.TransformPoint(viewPos));

                if(viewportPos.x < minScreenPos || viewportPos.x > 1f - minScreenPos 
                    || viewportPos.y < minScreenPos || viewportPos.y > 1f - minScreenPos)
                {
                    m_arrow.gameObject.SetActive(true);
                    

                    // For example, viewport (0.9, 0.5) minus the centre gives direction (1, 0)
                    // after normalising, so the angle is 0° and the arrow points right.
                    Vector3 dirFromCenter = viewportPos - new Vector3(0.5f, 0.5f, 0);
                    dirFromCenter.z = 0;
                    dirFromCenter.Normalize();

                    float angle = Mathf.Atan2(dirFromCenter.y, dirFromCenter.x) * Mathf.Rad2Deg;
                    m_arrow.rotation = Quaternion.AngleAxis(angle, Vector3.forward); 
                }
                else
                    m_arrow.gameObject.SetActive(false);

                 // Clamping pins an off-band point to the band's edge. For example, x 0.9 becomes
                 // 0.7.
                 viewportPos = new Vector3(Mathf.Clamp(viewportPos.x, minScreenPos, 1f - minScreenPos),
                    Mathf.Clamp(viewportPos.y, minScreenPos, 1f - minScreenPos),                                        
                                        viewportPos.z);                    

                transform.position = cam.ViewportToScreenPoint(viewportPos);

            }

        }
    }
}
