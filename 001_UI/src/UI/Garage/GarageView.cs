using UnityEngine;

namespace UI.Garage
{
    /// <summary>
    /// The garage page of the main menu. SelectCharacterScreen opens the page first, then asks it
    /// to show a vehicle, which becomes the previewed and selected one.
    /// </summary>
    public class GarageView : MonoBehaviour
    {
        public SelectCharacterScreen m_root;

        public void ShowVehicle(int iVehicleId)
        {
            m_root.ChangePreviewTank(iVehicleId);
        }
    }
}
