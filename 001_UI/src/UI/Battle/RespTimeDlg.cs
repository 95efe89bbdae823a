using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle
{
    /// <summary>
    /// Respawn countdown: shows the whole seconds left on m_time, one step a second, and hides
    /// itself when it reaches zero. BattleUi activates it before calling ShowTimer.
    /// </summary>
    public class RespTimeDlg : MonoBehaviour
    {
        public Text m_time;

        public void ShowTimer(int iSeconds)
        {
            StopAllCoroutines();
            StartCoroutine(CountDown(iSeconds));
        }

        IEnumerator CountDown(int iSeconds)
        {
            for (int i = iSeconds; i > 0; i--)
            {
                m_time.text = i.ToString();
                yield return new WaitForSeconds(1);
            }
            gameObject.SetActive(false);
        }
    }
}
