/*
 * Closes the coin purchase dialog when any in-app purchase operation completes, by listening to
 * the IAP completion event only while the dialog is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class BuyCoinsDlg : MonoBehaviour
	{
	        private Utils.IAP                     m_inapp;


	        public void OnPressExit()
	        {
	            gameObject.SetActive(false);
	        }


	        private void OnEnable()
	        {
	            m_inapp = Utils.IAP.Instance;
	            Utils.IAP.Instance.onOperationComplete += OnIAPComplite;
	        }

	        void OnIAPComplite(MMO.Common.IOperationHandler handler)
	        {
	            // The handler argument is not inspected, so every completed operation closes the
	            // dialog, whatever its outcome.
	            OnPressExit();
	        }

	        void OnDisable()
	        {
	            Utils.IAP.Instance.onOperationComplete -= OnIAPComplite;
	        }

	}
}
